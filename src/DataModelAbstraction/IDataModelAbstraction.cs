using System;
using System.Linq;
using Usuals.EventTools;

namespace DataModelAbstraction
{
    /// <summary>
    /// The index of DICOM objects, as tables. Link tables hold object IDs unless their names say
    /// otherwise.
    /// </summary>
    public interface IDataModelAbstraction : IDisposable
    {
        event EventHandler<AddedEventArgs<IPatientDMA>> PatientsChanged;

        IQueryable<IPatientDMA> Patients { get; }
        IQueryable<IPatientDMA> PatientsRange(int _start, int _count);
        /// <summary>
        /// Patients whose name or person ID holds every word, ignoring case, in the order of the rule.
        /// </summary>
        IQueryable<IPatientDMA> GetPatients(PatientSortRule _sort_rule, IQueryable<string> _words);
        IQueryable<IObjectDMA> GetPatientObjects(long _patient_id);

        IQueryable<IObjectDMA> Objects { get; }
        IQueryable<IPlanDMA> Plans { get; }
        IQueryable<IDoseDMA> Doses { get; }
        IQueryable<IRTImageDMA> RTImages { get; }
        IQueryable<IStructureSetDMA> StructureSets { get; }
        IQueryable<ISeriesDMA> Series { get; }
        IQueryable<IImageDMA> Images { get; }
        IQueryable<IFileDMA> Files { get; }
        IQueryable<IFolderDMA> Folders { get; }
        IQueryable<IPlanStrSetDMA> PlanStrSets { get; }
        IQueryable<PlanStubStrSetDMA> PlanStubStrSets { get; }
        IQueryable<StrSetRefImageDMA> StrSetRefImages { get; }
        IQueryable<StrSetRefStubImageDMA> StrSetRefStubImages { get; }
        IQueryable<StubImageDMA> StubImages { get; }
        IQueryable<DosePlanDMA> DosePlans { get; }
        IQueryable<DoseStubPlanDMA> DoseStubPlans { get; }
        IQueryable<RTImagePlanDMA> RTImagePlans { get; }
        IQueryable<RTImageStubPlanDMA> RTImageStubPlans { get; }
        IQueryable<DoseBeamDMA> DoseBeams { get; }
        IQueryable<RTImageBeamDMA> RTImageBeams { get; }
        IQueryable<IBeamDMA> Beams { get; }
        IQueryable<IApplicationSetupDMA> ApplicationSetups { get; }
    }
}

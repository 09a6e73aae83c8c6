/*
 * Holds the index as plain lists that the caller fills directly, except patients, which go through
 * AddPatient so PatientsChanged fires. Through the interface every table is read as a query over
 * its live list, so rows added later show up in later queries. Patient search chains one filter
 * per word and then sorts; PatientsRange pages the patients in the order they were added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Usuals.EventTools;

namespace DataModelAbstraction
{
    /// <summary>
    /// The index held in memory: the caller fills the tables, adding patients through AddPatient.
    /// One instance may be handed out for every data model request, since Dispose releases nothing.
    /// </summary>
    public class MemoryDataModelAbstraction : IDataModelAbstraction
    {
        /// <summary>
        /// Private so that every addition passes through AddPatient and raises the event.
        /// </summary>
        private readonly List<IPatientDMA> mPatients = new List<IPatientDMA>();

        public event EventHandler<AddedEventArgs<IPatientDMA>> PatientsChanged;

        /// <summary>
        /// Adds the patient and raises PatientsChanged with it.
        /// </summary>
        public void AddPatient(IPatientDMA _patient)
        {
            // The patient is added before the event, so handlers that query Patients already see
            // it.
            mPatients.Add(_patient);
            PatientsChanged?.Invoke(this, new AddedEventArgs<IPatientDMA>(_patient));
        }

        public IQueryable<IPatientDMA> Patients => mPatients.AsQueryable();

        public IQueryable<IPatientDMA> PatientsRange(int _start, int _count)
        {
            // Pages in insertion order, not sorted: with four patients, PatientsRange(2, 3) yields
            // the third and fourth. A start past the end yields nothing.
            return Patients.Skip(_start).Take(_count);
        }

        public IQueryable<IPatientDMA> GetPatients(PatientSortRule _sort_rule, IQueryable<string> _words)
        {
            IEnumerable<IPatientDMA> patients = mPatients;
            if (_words != null)
            {
                // Each word adds one more filter, so a patient must match all words; C# gives
                // every loop pass its own word, so each lambda keeps its own. With the words doe
                // and 0001, patient 1 matches, since Doe^Jane holds doe and its person ID ends in
                // 0001. Null or no words keep every patient.
                foreach (string word in _words)
                {
                    patients = patients.Where(patient => Holds(patient.PatientFullName, word) || Holds(patient.PersonID, word));
                }
            }
            // Any rule other than PersonID sorts by full name; both sorts ignore case and keep
            // equal keys in their prior order.
            if (_sort_rule == PatientSortRule.PersonID)
            {
                patients = patients.OrderBy(patient => patient.PersonID, StringComparer.OrdinalIgnoreCase);
            }
            else
            {
                patients = patients.OrderBy(patient => patient.PatientFullName, StringComparer.OrdinalIgnoreCase);
            }
            // The filters and sort are deferred, so they run against the list each time the result
            // is enumerated.
            return patients.AsQueryable();
        }

        public IQueryable<IObjectDMA> GetPatientObjects(long _patient_id)
        {
            // Objects without a patient ID never match.
            return Objects.Where(obj => obj.PatientID == _patient_id).AsQueryable();
        }

        public void Dispose()
        {
        }

        #region Tables

        /// <summary>
        /// The public lists let the caller add rows; the explicit interface members below wrap the
        /// same lists as queries.
        /// </summary>
        public List<IObjectDMA> Objects { get; } = new List<IObjectDMA>();
        public List<IPlanDMA> Plans { get; } = new List<IPlanDMA>();
        public List<IDoseDMA> Doses { get; } = new List<IDoseDMA>();
        public List<IRTImageDMA> RTImages { get; } = new List<IRTImageDMA>();
        public List<IStructureSetDMA> StructureSets { get; } = new List<IStructureSetDMA>();
        public List<ISeriesDMA> Series { get; } = new List<ISeriesDMA>();
        public List<IImageDMA> Images { get; } = new List<IImageDMA>();
        public List<IFileDMA> Files { get; } = new List<IFileDMA>();
        public List<IFolderDMA> Folders { get; } = new List<IFolderDMA>();
        public List<IPlanStrSetDMA> PlanStrSets { get; } = new List<IPlanStrSetDMA>();
        public List<PlanStubStrSetDMA> PlanStubStrSets { get; } = new List<PlanStubStrSetDMA>();
        public List<StrSetRefImageDMA> StrSetRefImages { get; } = new List<StrSetRefImageDMA>();
        public List<StrSetRefStubImageDMA> StrSetRefStubImages { get; } = new List<StrSetRefStubImageDMA>();
        public List<StubImageDMA> StubImages { get; } = new List<StubImageDMA>();
        public List<DosePlanDMA> DosePlans { get; } = new List<DosePlanDMA>();
        public List<DoseStubPlanDMA> DoseStubPlans { get; } = new List<DoseStubPlanDMA>();
        public List<RTImagePlanDMA> RTImagePlans { get; } = new List<RTImagePlanDMA>();
        public List<RTImageStubPlanDMA> RTImageStubPlans { get; } = new List<RTImageStubPlanDMA>();
        public List<DoseBeamDMA> DoseBeams { get; } = new List<DoseBeamDMA>();
        public List<RTImageBeamDMA> RTImageBeams { get; } = new List<RTImageBeamDMA>();
        public List<IBeamDMA> Beams { get; } = new List<IBeamDMA>();
        public List<IApplicationSetupDMA> ApplicationSetups { get; } = new List<IApplicationSetupDMA>();

        /// <summary>
        /// AsQueryable runs on each read over the current list, so queries see rows added after the
        /// index was handed out.
        /// </summary>
        IQueryable<IObjectDMA> IDataModelAbstraction.Objects => Objects.AsQueryable();
        IQueryable<IPlanDMA> IDataModelAbstraction.Plans => Plans.AsQueryable();
        IQueryable<IDoseDMA> IDataModelAbstraction.Doses => Doses.AsQueryable();
        IQueryable<IRTImageDMA> IDataModelAbstraction.RTImages => RTImages.AsQueryable();
        IQueryable<IStructureSetDMA> IDataModelAbstraction.StructureSets => StructureSets.AsQueryable();
        IQueryable<ISeriesDMA> IDataModelAbstraction.Series => Series.AsQueryable();
        IQueryable<IImageDMA> IDataModelAbstraction.Images => Images.AsQueryable();
        IQueryable<IFileDMA> IDataModelAbstraction.Files => Files.AsQueryable();
        IQueryable<IFolderDMA> IDataModelAbstraction.Folders => Folders.AsQueryable();
        IQueryable<IPlanStrSetDMA> IDataModelAbstraction.PlanStrSets => PlanStrSets.AsQueryable();
        IQueryable<PlanStubStrSetDMA> IDataModelAbstraction.PlanStubStrSets => PlanStubStrSets.AsQueryable();
        IQueryable<StrSetRefImageDMA> IDataModelAbstraction.StrSetRefImages => StrSetRefImages.AsQueryable();
        IQueryable<StrSetRefStubImageDMA> IDataModelAbstraction.StrSetRefStubImages => StrSetRefStubImages.AsQueryable();
        IQueryable<StubImageDMA> IDataModelAbstraction.StubImages => StubImages.AsQueryable();
        IQueryable<DosePlanDMA> IDataModelAbstraction.DosePlans => DosePlans.AsQueryable();
        IQueryable<DoseStubPlanDMA> IDataModelAbstraction.DoseStubPlans => DoseStubPlans.AsQueryable();
        IQueryable<RTImagePlanDMA> IDataModelAbstraction.RTImagePlans => RTImagePlans.AsQueryable();
        IQueryable<RTImageStubPlanDMA> IDataModelAbstraction.RTImageStubPlans => RTImageStubPlans.AsQueryable();
        IQueryable<DoseBeamDMA> IDataModelAbstraction.DoseBeams => DoseBeams.AsQueryable();
        IQueryable<RTImageBeamDMA> IDataModelAbstraction.RTImageBeams => RTImageBeams.AsQueryable();
        IQueryable<IBeamDMA> IDataModelAbstraction.Beams => Beams.AsQueryable();
        IQueryable<IApplicationSetupDMA> IDataModelAbstraction.ApplicationSetups => ApplicationSetups.AsQueryable();

        #endregion

        private static bool Holds(string _text, string _word)
        {
            // Null text never matches; an empty word matches any non-null text, since IndexOf
            // finds it at position 0.
            return _text != null && _text.IndexOf(_word, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}

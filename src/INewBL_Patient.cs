/*
 * Patient-level operations over the data model. They list patients and load a patient's doses,
 * plans, RT images, series and structure sets. They also derive plan counts, dates and plan
 * openability. Many methods return a task and also accept an optional callback for the same
 * result. The void methods take a required callback instead of returning anything.
 */
using DataModelAbstraction;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Usuals.EventTools;

namespace NewBL
{
    public interface INewBL_Patient
    {
        event EventHandler<AddedEventArgs<IPatientDMA>> PatientAdded;
        IQueryable<IPatientDMA> Patients();
        Task<IEnumerable<Dose>> GetDosesAsync(long _patientID, Action<IEnumerable<Dose>> _add_doses = null);
        /// <summary>
        /// Void and callback-only: the count, like the newest plan date below, is available only
        /// once the callback runs.
        /// </summary>
        void GetPlanCountAsync(long _patientID, Action<int> _set_count);
        Task< IEnumerable<Plan>> GetPlansAsync(long _patientID, Action<IEnumerable<Plan>> _add_plans = null);
        Task<IEnumerable<Plan>> GetCompletePlansAsync(long _patientID);
        Task<IEnumerable<Plan>> GetStubPlansAsync(long _patientID);
        Task<IEnumerable<RTImage>> GetRTImagesAsync(long _patientID, Action<IEnumerable<RTImage>> _add_rtimages = null);
        Task<IEnumerable<Series>> GetSeriesAsync(long _patientID, Action<IEnumerable<Series>> _add_series = null);
        Task<IEnumerable<StructureSet>> GetStructureSetsAsync(long _patientID, Action<IEnumerable<StructureSet>> _add_structureset = null);
        void GetPatientNewestPlanDateTimeAsync(long _patientID, Action<DateTime?> _set_datetime);
        Task<long?> GetSinglePlanAsync(long _patientID);
        Task<long?> GetObjectPatientIDAsync(long _objectID);
        Task<CanOpenPatientPlanState> CanOpenPatientPlanStateAsync(long _patientID, Action<CanOpenPatientPlanState> _set_value);
        string GetPatientIdentitfication(long _patientID);
        void DataModelChanged();
        Task<DateTime?> GetPatientBornDateAsync(long _patientID, Action<DateTime?> _set_value);
    }
}

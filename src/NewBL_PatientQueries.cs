/*
 * Provides patient queries over a data model the caller supplies. The listing methods pass
 * straight through to it, and GetObjectPatientID looks up the patient of a single object.
 */
using System.Linq;
using BL;
using Log;
using DataModelAbstraction;
using Usuals;

namespace NewBL
{
    public class NewBL_PatientQueries : INewBL_PatientQueries
    {
        public IQueryable<IPatientDMA> Patients(IDataModelAbstraction _data_model)
        {
            return _data_model.Patients;
        }


        public IQueryable<IPatientDMA> PatientsRange(IDataModelAbstraction _data_model, int _start, int _count)
        {
            return _data_model.PatientsRange(_start, _count);	
        }


        public IQueryable<IPatientDMA> GetPatients(IDataModelAbstraction _data_model, PatientSortRule _sort_rule, IQueryable<string> _filtered_words)
        {
            return _data_model.GetPatients(_sort_rule, _filtered_words);
        }


        /// <summary>
        /// Returns null when no object has this id or its PatientID is null. Any and then First
        /// query twice, and a repeated id would use the first row.
        /// </summary>
        public long? GetObjectPatientID(long _objectID, IDataModelAbstraction _data_model)
        {
            long? result = null;
            IQueryable<long?> patientIDs =
                _data_model.Objects.Where(obj => obj.ID == _objectID).Select(obj => obj.PatientID);

            if (patientIDs.Any())
            {
                result = patientIDs.First();
            }

            return result;
        }
    }
}

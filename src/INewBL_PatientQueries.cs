/*
 * Patient queries that each take the data model explicitly: all patients, a page given by start
 * and count, patients sorted and filtered by words, and the owning patient of an object.
 */
using DataModelAbstraction;
using System.Linq;

namespace NewBL
{
    public interface INewBL_PatientQueries
    {
        IQueryable<IPatientDMA> Patients(IDataModelAbstraction _data_model);
        IQueryable<IPatientDMA> PatientsRange(IDataModelAbstraction _data_model, int _start, int _count);
        IQueryable<IPatientDMA> GetPatients(IDataModelAbstraction _data_model, PatientSortRule _sort_rule, IQueryable<string> _filtered_words);
        long? GetObjectPatientID(long _objectID, IDataModelAbstraction _data_model);
    }
}

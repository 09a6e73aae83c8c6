/*
 * Supplies patients from a data model: all of them, their count, or a page given by start index
 * and count.
 */
using DataModelAbstraction;
using System.Linq;

namespace NewBL
{
    public interface IPatientDataProvider
    {
        IQueryable<IPatientDMA> Patients(IDataModelAbstraction _data_model);
        int PatientsCount(IDataModelAbstraction _data_model);
        IQueryable<IPatientDMA> PatientsRange(IDataModelAbstraction _data_model, int _start, int _count);
    }
}

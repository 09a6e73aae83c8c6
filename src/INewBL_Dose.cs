/*
 * Maps dose IDs of the given IdType to dose object IDs asynchronously.
 */
using DataModelAbstraction;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NewBL
{
    public interface INewBL_Dose
    {
        Task<IEnumerable<long>> GetDoseObjectIDsAsync(IEnumerable<long> _dose_ids, IdType _id_type);
    }
}

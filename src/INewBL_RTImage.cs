/*
 * Maps RT image IDs of the given IdType to RT image object IDs.
 */
using DataModelAbstraction;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NewBL
{
    public interface INewBL_RTImage
    {
        Task<IEnumerable<long>> GetRTImageObjectIDsAsync(IEnumerable<long> _rtimage_ids, IdType _id_type);
    }
}

/*
 * Maps structure set IDs of the given IdType to structure set object IDs.
 */
using DataModelAbstraction;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NewBL
{
    public interface INewBL_StructureSet
    {
        Task<IEnumerable<long>> GetStructureSetObjectIDsAsync(IEnumerable<long> _structureset_ids, IdType _id_type);
    }
}

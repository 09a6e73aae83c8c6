/*
 * Data-model queries for the file paths of object IDs and for the relative paths under a root that
 * contain a sub-path.
 */
using DataModelAbstraction;
using DM;
using System.Collections.Generic;
using System.Linq;

namespace NewBL
{
    public interface INewBL_ObjectQueries
    {
        IQueryable<FilePath> GetFilePaths(IEnumerable<long> _object_ids, IDataModelAbstraction _data_model);
        IQueryable<string> GetAllRelativePathsContainingSubPath(string _root, string _relative_part, IDataModelAbstraction _data_model);
    }
}

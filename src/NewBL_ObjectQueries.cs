/*
 * Answers path lookups over the Files and Folders of a data model that the caller supplies and
 * never has created or disposed here. GetFilePaths pairs each object with one file and that file's
 * root folder. GetAllRelativePathsContainingSubPath finds a root folder by exact path and returns
 * the relative paths of files under it that start with a given part.
 */
using System.Linq;
using System.Collections.Generic;
using DataModelAbstraction;
using DM;

namespace NewBL
{
    public class NewBL_ObjectQueries : INewBL_ObjectQueries
    {
        /// <summary>
        /// Keeps the first file of each object id's group. After AsEnumerable switches to in-memory
        /// LINQ, that file is joined on RootFolderID with Folders, which are then enumerated in
        /// memory as well. Each match builds a FilePath from the folder path and the file path.
        /// Files whose root folder is not found drop out, and the returned IQueryable wraps
        /// in-memory results rather than a database query.
        /// </summary>
        public IQueryable<FilePath> GetFilePaths(IEnumerable<long> _object_ids, IDataModelAbstraction _data_model)
        {
            IEnumerable<FilePath> object_paths =
                _data_model.Files.Join<IFileDMA, long, long, IFileDMA>(
                    _object_ids,
                    file => file.ObjectId.Value,
                    object_id => object_id,
                    (file, object_id) => file)
                .GroupBy(f => f.ObjectId)
                .Select(f => f.FirstOrDefault()).AsEnumerable().Join<IFileDMA, IFolderDMA, long?, FilePath>(

                        _data_model.Folders,
                        (IFileDMA file) => { return file.RootFolderID; },
                        (IFolderDMA folder) => { return folder.ID; },
                        (IFileDMA file, IFolderDMA folder) => { return new FilePath(folder.Path, file.Path); });

            return object_paths.AsQueryable<FilePath>();
        }


        /// <summary>
        /// Returns null when no folder has exactly the root path; otherwise it returns a deferred
        /// query.
        /// </summary>
        public IQueryable<string> GetAllRelativePathsContainingSubPath(string _root, string _relative_part, IDataModelAbstraction _data_model)
        {
            IQueryable<string> result = null;

            long? root_folder_id = GetFolderID(_root, _data_model);
            if (root_folder_id.HasValue)
            {
                result = GetAllRelativePathsContainingSubPath(_relative_part, root_folder_id.Value, _data_model);
            }

            return result;
        }


        /// <summary>
        /// IndexOf == 0 means the file's relative path starts with _path_part; for example, "a/b"
        /// matches "a/b/c" but not "x/a/b". Files without a root folder are excluded.
        /// </summary>
        private IQueryable<string> GetAllRelativePathsContainingSubPath(string _path_part, long _root_folder_id, IDataModelAbstraction _data_model)
        {
            return _data_model.Files
                              .Where(file => file.RootFolderID.HasValue
                                             && file.RootFolderID.Value == _root_folder_id
                                             && file.Path.IndexOf(_path_part) == 0)
                              .Select(file => file.Path);
        }


        private long? GetFolderID(string _path, IDataModelAbstraction _data_model)
        {
            IQueryable<long> folderIDs =
                _data_model.Folders
                           .Where(folder => folder.Path == _path)
                           .Select(folder => folder.ID);

            // If several folders share the path, the first one returned is used.
            if (folderIDs.Any())
            {
                return folderIDs.FirstOrDefault();
            }

            return null;
        }
    }
}

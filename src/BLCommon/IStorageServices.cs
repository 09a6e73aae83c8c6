namespace BLCommon
{
    /// <summary>
    /// File-system work for the export.
    /// </summary>
    public interface IStorageServices
    {
        /// <summary>
        /// False when no usable folder name can be made from _name.
        /// </summary>
        bool GetValidFolderName(string _name, out string _valid_name);
        bool Exists(string _path);
        string GetFileName(string _path);
        string GetFileNameWithoutExtension(string _path);
        string GetExtension(string _path);
        /// <summary>
        /// _destination holds a {0} slot before the extension for a suffix that keeps existing
        /// files; false when the copy fails.
        /// </summary>
        bool Copy(string _source, string _destination);
    }
}

namespace DataModelAbstraction
{
    /// <summary>
    /// A file of an object, relative to its root folder.
    /// </summary>
    public interface IFileDMA
    {
        long? ObjectId { get; }
        long? RootFolderID { get; }
        string Path { get; }
    }

    public class FileDMA : IFileDMA
    {
        public long? ObjectId { get; set; }
        public long? RootFolderID { get; set; }
        public string Path { get; set; }
    }
}

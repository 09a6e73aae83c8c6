namespace DataModelAbstraction
{
    /// <summary>
    /// A root folder; its path ends with the separator.
    /// </summary>
    public interface IFolderDMA
    {
        long ID { get; }
        string Path { get; }
    }

    public class FolderDMA : IFolderDMA
    {
        public long ID { get; set; }
        public string Path { get; set; }
    }
}

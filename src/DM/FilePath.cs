namespace DM
{
    /// <summary>
    /// A file as a root folder path, ending with its separator, and a path relative to it.
    /// </summary>
    public class FilePath
    {
        public FilePath(string _root, string _relative)
        {
            Root = _root;
            Relative = _relative;
        }

        public string Root { get; }

        public string Relative { get; }
    }
}

using System;

namespace DataModelAbstraction
{
    /// <summary>
    /// An image of a series, by its object.
    /// </summary>
    public interface IImageDMA
    {
        long ObjectID { get; }
        DateTime? CreationDateTime { get; }
    }

    public class ImageDMA : IImageDMA
    {
        public long ObjectID { get; set; }
        public DateTime? CreationDateTime { get; set; }
    }
}

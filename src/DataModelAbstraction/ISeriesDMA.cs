using System;

namespace DataModelAbstraction
{
    /// <summary>
    /// An image series; its images are the objects whose SeriesID is its ID.
    /// </summary>
    public interface ISeriesDMA
    {
        long ID { get; }
        string SeriesInstanceUID { get; }
        long? SeriesNumber { get; }
        string Description { get; }
        string Name { get; }
        DateTime? SeriesDateTime { get; }
    }
}

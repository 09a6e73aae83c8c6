namespace DataModelAbstraction
{
    /// <summary>
    /// One DICOM object; images point at their series through SeriesID.
    /// </summary>
    public interface IObjectDMA
    {
        long ID { get; }
        long? PatientID { get; }
        long? SeriesID { get; }
        string Modality { get; }
    }

    public class ObjectDMA : IObjectDMA
    {
        public long ID { get; set; }
        public long? PatientID { get; set; }
        public long? SeriesID { get; set; }
        public string Modality { get; set; }
    }
}

namespace DataModelAbstraction
{
    /// <summary>
    /// A referenced image that is not loaded, known by its SOP instance UID.
    /// </summary>
    public class StubImageDMA
    {
        public long ID { get; set; }
        public string SOPInstanceUID { get; set; }
    }
}

namespace DataModelAbstraction
{
    /// <summary>
    /// Links a structure set object to a referenced image that is not loaded.
    /// </summary>
    public class StrSetRefStubImageDMA
    {
        public long StructureSetID { get; set; }
        public long StubImageID { get; set; }
    }
}

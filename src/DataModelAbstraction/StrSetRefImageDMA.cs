namespace DataModelAbstraction
{
    /// <summary>
    /// Links a structure set object to a loaded image object it references.
    /// </summary>
    public class StrSetRefImageDMA
    {
        public long StructureSetID { get; set; }
        public long ImageID { get; set; }
    }
}

namespace DataModelAbstraction
{
    /// <summary>
    /// Links a plan object to a structure set that is not loaded (a stub).
    /// </summary>
    public class PlanStubStrSetDMA
    {
        public long PlanID { get; set; }
        public long StubStructureSetID { get; set; }
    }
}

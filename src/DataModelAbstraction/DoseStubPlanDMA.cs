namespace DataModelAbstraction
{
    /// <summary>
    /// Links a stored stub plan ID to a dose object.
    /// </summary>
    public class DoseStubPlanDMA
    {
        public long StubPlanID { get; set; }
        public long DoseID { get; set; }
    }
}

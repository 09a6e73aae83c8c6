namespace DataModelAbstraction
{
    /// <summary>
    /// Links a stored stub plan ID to an RT image object.
    /// </summary>
    public class RTImageStubPlanDMA
    {
        public long StubPlanID { get; set; }
        public long RTImageID { get; set; }
    }
}

namespace DataModelAbstraction
{
    /// <summary>
    /// Links a plan object to a dose object.
    /// </summary>
    public class DosePlanDMA
    {
        public long PlanID { get; set; }
        public long DoseID { get; set; }
    }
}

namespace DataModelAbstraction
{
    /// <summary>
    /// Links a plan object to an RT image object.
    /// </summary>
    public class RTImagePlanDMA
    {
        public long PlanID { get; set; }
        public long RTImageID { get; set; }
    }
}

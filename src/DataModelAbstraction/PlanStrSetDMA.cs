namespace DataModelAbstraction
{
    /// <summary>
    /// Links a plan object to a structure set object.
    /// </summary>
    public interface IPlanStrSetDMA
    {
        long PlanID { get; }
        long StructureSetID { get; }
    }

    public class PlanStrSetDMA : IPlanStrSetDMA
    {
        public long PlanID { get; set; }
        public long StructureSetID { get; set; }
    }
}

namespace DataModelAbstraction
{
    /// <summary>
    /// An application setup of the plan object PlanObjectID.
    /// </summary>
    public interface IApplicationSetupDMA
    {
        long ID { get; }
        long PlanObjectID { get; }
        int? ApplicationSetupNumber { get; }
        string ApplicationSetupName { get; }
        string ApplicationSetupType { get; }
    }
}

namespace DataModelAbstraction
{
    /// <summary>
    /// A beam of the plan object PlanObjectID.
    /// </summary>
    public interface IBeamDMA
    {
        long ID { get; }
        long PlanObjectID { get; }
        int? Number { get; }
        string Name { get; }
        string Description { get; }
        int BeamTechniqueType { get; }
        int DicomBeamType { get; }
        int RadiationType { get; }
    }
}

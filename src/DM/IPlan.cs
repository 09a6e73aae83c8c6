namespace DM
{
    public interface IPlan : IDataCommon
    {
        /// <summary>
        /// Null when the plan's structure set is not loaded.
        /// </summary>
        IStructureSet StructureSet { get; }
    }
}

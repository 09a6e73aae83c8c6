using System;

namespace DataModelAbstraction
{
    /// <summary>
    /// A structure set and its object.
    /// </summary>
    public interface IStructureSetDMA
    {
        long ID { get; }
        long ObjectID { get; }
        DateTime? CreationDateTime { get; }
        DateTime? StructureSetCreationDateTime { get; }
        string Description { get; }
        string Name { get; }
    }
}

/*
 * The row shape of an RT image in the index, with its label, type and isocenter.
 */
using System;

namespace DataModelAbstraction
{
    /// <summary>
    /// An RT image and its object.
    /// </summary>
    public interface IRTImageDMA
    {
        long ID { get; }
        /// <summary>
        /// Link rows such as RTImagePlans hold this object ID.
        /// </summary>
        long ObjectID { get; }
        string RTImageDescription { get; }
        string RTImageLabel { get; }
        string RTImageType { get; }
        DateTime? CreationDateTime { get; }
        double? IsocenterPositionX { get; }
        double? IsocenterPositionY { get; }
        double? IsocenterPositionZ { get; }
    }
}

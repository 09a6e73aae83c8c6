/*
 * The row shape of a dose grid in the index, with its object, position, orientation, size, spacing
 * and scaling.
 */
using System;

namespace DataModelAbstraction
{
    /// <summary>
    /// A dose grid and its object.
    /// </summary>
    public interface IDoseDMA
    {
        long ID { get; }
        /// <summary>
        /// Link rows such as DosePlans hold this object ID, not ID: dose 20 is linked as 15.
        /// </summary>
        long ObjectID { get; }
        long? FORID { get; }
        string DoseType { get; }
        string DoseComment { get; }
        int DoseSummationType { get; }
        DateTime? CreationDateTime { get; }
        double? PositionX { get; }
        double? PositionY { get; }
        double? PositionZ { get; }
        double? OrientationColumnX { get; }
        double? OrientationColumnY { get; }
        double? OrientationColumnZ { get; }
        int? Columns { get; }
        int? Rows { get; }
        int? NumberOfFrames { get; }
        double? PixelSpacingRow { get; }
        double? PixelSpacingColumn { get; }
        double? DoseGridScaling { get; }
        int Units { get; }
    }
}

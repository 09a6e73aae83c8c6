/*
 * Plain data holder for one dose record: grid position, orientation, size, pixel spacing, scaling
 * and units, plus IDs and descriptive text.
 */
using System;

namespace NewBL
{
	public class Dose : DataModelAbstraction.IDoseDMA
	{
		public Dose()
		{ }

		public long ID { get; set; }
		public long ObjectID { get; set; }
        public long? FORID { get; set; }
        public string DoseType { get; set; }
		public string DoseComment { get; set; }
		public int DoseSummationType { get; set; }
		public DateTime? CreationDateTime { get; set; }
		/// <summary>
		/// Nullable values let a missing position, orientation or grid size be told apart from a
		/// real zero.
		/// </summary>
		public double? PositionX { get; set; }
		public double? PositionY { get; set; }
		public double? PositionZ { get; set; }
		public double? OrientationColumnX { get; set; }
		public double? OrientationColumnY { get; set; }
		public double? OrientationColumnZ { get; set; }
		public int? Columns { get; set; }
		public int? Rows { get; set; }
		public int? NumberOfFrames { get; set; }
		public double? PixelSpacingRow { get; set; }
		public double? PixelSpacingColumn { get; set; }
		public double? DoseGridScaling { get; set; }
		public int Units { get; set; }
	}
}

/*
 * Plain data holder for one beam record: IDs, an optional number, text fields, integer type codes,
 * and flags for dose and RT image.
 */
namespace NewBL 
{
	public class Beam : DataModelAbstraction.IBeamDMA
	{
		public Beam()
		{
		}

		public long ID { get; set; }
		public long PlanObjectID { get; set; }
		public int? Number { get; set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public int BeamTechniqueType { get; set; }
		public int DicomBeamType { get; set; }
		public int RadiationType { get; set; }
		public bool HasDose { get; set; }
		public bool HasRTImage { get; set; }

	}
}

namespace DataModelAbstraction
{
    /// <summary>
    /// Links a beam to a dose object.
    /// </summary>
    public class DoseBeamDMA
    {
        public long BeamID { get; set; }
        public long DoseID { get; set; }
    }
}

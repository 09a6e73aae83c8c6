namespace DataModelAbstraction
{
    /// <summary>
    /// Marks a beam that has an RT image.
    /// </summary>
    public class RTImageBeamDMA
    {
        public long BeamID { get; set; }
    }
}

namespace DM
{
    /// <summary>
    /// Common type of the objects held by a data model, such as plans, series and ROIs.
    /// </summary>
    public interface IDataCommon
    {
    }
}

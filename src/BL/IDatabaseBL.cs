namespace BL
{
    /// <summary>
    /// The database layer that a populator reads from; this library calls none of its members.
    /// </summary>
    public interface IDatabaseBL
    {
    }
}

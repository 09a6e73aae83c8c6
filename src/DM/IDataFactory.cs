/*
 * Creates the data model for a given ID.
 */
namespace DM
{
    public interface IDataFactory
    {
        IDataModel CreateDataModel(long _id);
    }
}

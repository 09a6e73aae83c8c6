/*
 * Source of a loading error; Database is its only value.
 */
namespace BLCommon
{
    public enum ErrorSource
    {
        Database,
    }
}

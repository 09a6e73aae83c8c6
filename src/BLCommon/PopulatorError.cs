/*
 * Loading error kinds; NO_DATA_OBJECTS is the only value.
 */
namespace BLCommon
{
    public enum PopulatorError
    {
        NO_DATA_OBJECTS,
    }
}

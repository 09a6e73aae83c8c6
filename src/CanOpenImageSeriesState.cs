/*
 * Whether an image series can be opened or has no images.
 */
namespace NewBL
{
    public enum CanOpenImageSeriesState
    {
        SERIES_TO_OPEN,
        SERIES_NO_IMAGES,
    }
}

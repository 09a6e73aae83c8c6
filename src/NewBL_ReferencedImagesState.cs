/*
 * Loading status of the images that a plan references.
 */
namespace NewBL
{
    public enum NewBL_ReferencedImagesState
    {
        NOT_REFERENCED_IMAGES,
        ANY_REFERENCED_IMAGE_LOADED,
        NOT_ALL_REFERENCED_IMAGES_LOADED,
        ALL_REFERENCED_IMAGES_LOADED,
    }
}

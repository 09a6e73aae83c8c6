/*
 * Chooses whether the IDs given or returned are original or artificial.
 */
namespace NewBL
{
    public enum IdType
    {
        OriginalId,
        ArtificialId,
    }
}

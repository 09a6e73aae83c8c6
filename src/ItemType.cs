/*
 * Kinds of item that IItemIdentification pairs with an ID.
 */
namespace NewBL
{
    public enum ItemType
    {
        Undefined,
        Unknown, // Bad type of item
        Dose,
        Plan,
        PlanGroup,
        StubPlanGroup,
        RTImage,
        SeriesGroup,
        StructureSet,
        Image,
    }
}

/*
 * Whether a single plan can be opened, or what it lacks.
 */
namespace NewBL
{
    public enum NewBL_CanOpenPlanState
    {
        PLAN_NOT_AVAILABLE,
        PLAN_TO_OPEN,
        PLAN_MISSING_STRUCTURESET,
        PLAN_MISSING_IMAGES,
    }
}

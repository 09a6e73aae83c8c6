/*
 * Plan openability for a patient; adds MORE_PLANS_AVAILABLE to NewBL_CanOpenPlanState.
 */
namespace NewBL
{
    public enum CanOpenPatientPlanState
    {
        PLAN_NOT_AVAILABLE,
        PLAN_TO_OPEN,
        PLAN_MISSING_STRUCTURESET,
        PLAN_MISSING_IMAGES,
        MORE_PLANS_AVAILABLE,
    }
}

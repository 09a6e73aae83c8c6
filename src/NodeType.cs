/*
 * Node kinds handled by INewBL_Node: the all-data groups, patient and plan.
 */
namespace NewBL
{
    public enum NodeType
    {
        Undefined,
        AllData,
        AllDataDose,
        AllDataPlan,
        AllDataRTImage,
        AllDataSeries,
        AllDataStructureSet,
        Patient,
        Plan,
    }
}

/*
 * Empty interfaces for the plan and dose statistics layers, and a factory that creates a DVH
 * updater for a ROI of a plan.
 */
using DM;

namespace BL
{
    public interface IPlanDBL
    {
    }

    public interface IDoseStatisticsBL
    {
    }

    public interface IDoseStatisticsClassFactory
    {
        void CreateDVHUpdater(IDataCommon _roi, IPlan _plan, IDataModel _data_model, IDataFactory _data_factory, IPlanDBL _plan_bl,
            IRoiCalculationServices _roi_calculation_services, IDoseStatisticsBL _dose_statistics_bl);
    }
}

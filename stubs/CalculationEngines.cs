// Stand-in for the larger program's ROI and dose-statistics calculation engines. It calculates
// nothing; it keeps the ROIs it was asked to create updaters for.
using System.Collections.Generic;
using DM;

namespace BL
{
    public class CalculationEngines : IStructuresetDBL, IRoiCalculationManager, IRoiCalculationServices, IBLRoiClassFactory,
        IDoseStatisticsClassFactory, IPlanDBL, IDoseStatisticsBL
    {
        public List<IDataCommon> RoiUpdaters { get; } = new List<IDataCommon>();

        public List<IDataCommon> DVHUpdaters { get; } = new List<IDataCommon>();

        public IRoiCalculationManager RoiCalculationManager => this;

        public IRoiCalculationServices GetRoiCalculationServices(IDataCommon _roi)
        {
            return this;
        }

        public void CreateRoiUpdater(IDataCommon _roi, IRoiCalculationServices _roi_calculation_services)
        {
            RoiUpdaters.Add(_roi);
        }

        public void CreateDVHUpdater(IDataCommon _roi, IPlan _plan, IDataModel _data_model, IDataFactory _data_factory, IPlanDBL _plan_bl,
            IRoiCalculationServices _roi_calculation_services, IDoseStatisticsBL _dose_statistics_bl)
        {
            DVHUpdaters.Add(_roi);
        }
    }
}

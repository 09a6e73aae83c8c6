using DM;

namespace BL
{
    public interface IStructuresetDBL
    {
        IRoiCalculationManager RoiCalculationManager { get; }
    }

    public interface IRoiCalculationManager
    {
        IRoiCalculationServices GetRoiCalculationServices(IDataCommon _roi);
    }

    /// <summary>
    /// The calculations of one ROI, shared by its updaters.
    /// </summary>
    public interface IRoiCalculationServices
    {
    }

    public interface IBLRoiClassFactory
    {
        void CreateRoiUpdater(IDataCommon _roi, IRoiCalculationServices _roi_calculation_services);
    }
}

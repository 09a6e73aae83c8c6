using BLCommon;
using DM;

namespace BL
{
    /// <summary>
    /// The application's framework: it creates data models and their populators and holds the
    /// layers that work on a loaded plan.
    /// </summary>
    public interface IDataFramework
    {
        IDataFactory DataFactory { get; }
        /// <summary>
        /// A new ID on each read.
        /// </summary>
        long GenerateNewID { get; }
        IDataModelPopulator GetDataModelPopulator(IDataModel _data_model);
        void ReleaseDataModelPopulator(IDataModel _data_model);
        IDatabaseBL DatabaseBL { get; }
        ILoadingInformations LoadingInformations { get; }
        IStructuresetDBL StructuresetDBL { get; }
        IPlanDBL PlanDBL { get; }
        IDoseStatisticsBL DoseStatiscticsBL { get; }
        IBLRoiClassFactory BLRoiClassFactory { get; }
        IDoseStatisticsClassFactory BLDoseStatisticsClassFactory { get; }
    }
}

// Stand-in for the application's framework. Built on the caller's function that opens the
// index, it hands out the data factory, one populator per data model, the loading informations
// and the calculation stand-in; the index it opens stands in for the database layer.
using System;
using System.Collections.Generic;
using System.Threading;
using BLCommon;
using DataModelAbstraction;
using DM;

namespace BL
{
    /// <summary>
    /// Populators are cached per data model under a lock, and each new one requires the model to be
    /// a DataModel; after a release, the next request builds a fresh one. IDs come from an atomic
    /// counter, so the first is 1.
    /// </summary>
    public class DataFramework : IDataFramework, IDatabaseBL
    {
        private readonly Func<IDataModelAbstraction> mGetIndex;
        private readonly Dictionary<IDataModel, IDataModelPopulator> mPopulators = new Dictionary<IDataModel, IDataModelPopulator>();
        private readonly CalculationEngines mCalculationEngines = new CalculationEngines();
        private long mLastID;

        public DataFramework(Func<IDataModelAbstraction> _get_index)
        {
            mGetIndex = _get_index;
        }

        public IDataFactory DataFactory { get; } = new DataFactory();

        public long GenerateNewID => Interlocked.Increment(ref mLastID);

        public IDataModelPopulator GetDataModelPopulator(IDataModel _data_model)
        {
            lock (mPopulators)
            {
                if (!mPopulators.TryGetValue(_data_model, out IDataModelPopulator populator))
                {
                    populator = new DataModelPopulator((DataModel)_data_model, mGetIndex);
                    mPopulators.Add(_data_model, populator);
                }
                return populator;
            }
        }

        public void ReleaseDataModelPopulator(IDataModel _data_model)
        {
            lock (mPopulators)
            {
                mPopulators.Remove(_data_model);
            }
        }

        public IDatabaseBL DatabaseBL => this;

        public LoadingInformations LoadingInformations { get; } = new LoadingInformations();

        ILoadingInformations IDataFramework.LoadingInformations => LoadingInformations;

        public IStructuresetDBL StructuresetDBL => mCalculationEngines;

        public IPlanDBL PlanDBL => mCalculationEngines;

        public IDoseStatisticsBL DoseStatiscticsBL => mCalculationEngines;

        public IBLRoiClassFactory BLRoiClassFactory => mCalculationEngines;

        public IDoseStatisticsClassFactory BLDoseStatisticsClassFactory => mCalculationEngines;
    }
}

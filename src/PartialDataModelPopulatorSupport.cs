/*
 * Loads the objects of one plan or one image series into a fresh data model. It announces the plan
 * or first series of that model through OpenableDataInitializationFinished, or null after logging
 * a no-data error. One populator is created on first use, backed by the database or by the
 * existing data model depending on UseDatabase, and is then reused. Each start method attaches a
 * one-shot finish handler and passes the unawaited ID task to the populator. The handler detaches,
 * returns the model's populator to the framework, checks the model and, for a plan, wires ROI and
 * DVH updaters first.
 */
using BL;
using BLCommon;
using DM;
using DataModelAbstraction;
using Usuals.EventTools;
using Log;
using System;
using System.Linq;
using PopulatorError = global::BLCommon.PopulatorError;
using ErrorSource = global::BLCommon.ErrorSource;

namespace NewBL
{
    public class PartialDataModelPopulatorSupport
    {
        /// <summary>
        /// Only stores dependencies; the data model and object queries are used only when
        /// UseDatabase is false.
        /// </summary>
        public PartialDataModelPopulatorSupport(IDataFramework _data_framework, bool _use_database, INewBL_ObjectQueries _object_queries, IDataModelAbstraction _data_model)
        {
            DataFramework = _data_framework;
            UseDatabase = _use_database;
            ObjectQueries = _object_queries;
            DataModel = _data_model;
        }

        /// <summary>
        /// Raised once per completed load with the plan or first series, or with null when the
        /// expected objects are missing.
        /// </summary>
        public event EventHandler<AddedEventArgs<IDataCommon>> OpenableDataInitializationFinished;

        /// <summary>
        /// async void: callers cannot await it, so completion is seen only through
        /// OpenableDataInitializationFinished.
        /// </summary>
        public async void StartPopulatePlanRelatedObjectsAsync(long _planId, INewBL_Plan _new_plan_bl)
        {
            if (PartialDataModelPopulator == null)
                PartialDataModelPopulator = GetPartialDataModelPopulator();

            // Attached before population starts, so a finish raised during
            // StartPopulateObjectsAsync still reaches the handler.
            PartialDataModelPopulator.InitializationFinished += PartialDataModelPopulator_PlanInitializationFinished;

            // Left unawaited and passed on as a task: artificial IDs of the plan group, limited to
            // presentable objects, with no callback.
            var all_plan_related_object_ids = _new_plan_bl.GetObjectIdsOfPlanRelatedObjectsAsync(_planId, IdType.ArtificialId, ItemType.PlanGroup, null, true);

            await PartialDataModelPopulator.StartPopulateObjectsAsync(_planId, all_plan_related_object_ids);
        }

        public async void StartPopulateSeriesObjectsAsync(long _patient_id, long _seriesId, INewBL_Series _new_series_bl)
        {
            if (PartialDataModelPopulator == null)
                PartialDataModelPopulator = GetPartialDataModelPopulator();

            PartialDataModelPopulator.InitializationFinished += PartialDataModelPopulator_SeriesInitializationFinished;
            var all_series_related_object_ids = _new_series_bl.GetObjectIdsOfSeriesObjectsAsync(_patient_id, _seriesId);
            await PartialDataModelPopulator.StartPopulateObjectsAsync(_seriesId, all_series_related_object_ids);
        }

        private void PartialDataModelPopulator_PlanInitializationFinished(object sender, AddedEventArgs<IDataModel> e)
        {
            // Detaches from both the stored populator and the sender, so the handler runs once per
            // start call and a later series load on the shared populator does not reach plan
            // handling.
            PartialDataModelPopulator.InitializationFinished -= this.PartialDataModelPopulator_PlanInitializationFinished;
            // A null sender, or one of another type, ends the handler with no notification at all.
            if (sender is IPartialDataModelPopulator partial_data_model_populator)
            {
                partial_data_model_populator.InitializationFinished -= this.PartialDataModelPopulator_PlanInitializationFinished;
                var data_model = e.ObjectAdded;
                // The model's populator is handed back to the framework before the model is read.
                DataFramework.ReleaseDataModelPopulator(data_model);

                var plans = data_model.GetPlans();
                // Exactly one plan counts as success; zero or several plans lead to the no-data
                // error and a null notification.
                if (plans.Count() == 1)
                {
                    var plan = data_model.GetPlans().FirstOrDefault();
                    // Updaters are wired before listeners are told, so they receive a plan whose
                    // ROIs already have updaters.
                    InitializeCalculationServices(plan, data_model,
                        DataFramework.StructuresetDBL, DataFramework.PlanDBL, DataFramework.DoseStatiscticsBL,
                        DataFramework.BLRoiClassFactory, DataFramework.BLDoseStatisticsClassFactory, DataFramework.DataFactory);
                    NotifyOpenableDataInitializationFinished(plans.First());
                }
                else
                {
                    NotifyNoDataObjectsError();
                }
            }
        }

        /// <summary>
        /// For each ROI of the plan's structure set, gets its calculation services from the
        /// structure-set BL's manager and creates a ROI updater and a DVH updater with them. A null
        /// plan, structure set or ROI list creates nothing.
        /// </summary>
        private void InitializeCalculationServices(IPlan _plan, IDataModel _data_model, IStructuresetDBL _stucture_set_bl,
            IPlanDBL _plan_bl, IDoseStatisticsBL dose_statisctics_bl,
            IBLRoiClassFactory _roi_class_factory, IDoseStatisticsClassFactory _DoseStatistics_class_factory, IDataFactory _dm_class_factory)
        {

            IRoiCalculationManager roi_calculation_manager = _stucture_set_bl.RoiCalculationManager;
            var rois = _plan?.StructureSet?.ROIs;
            if (rois != null)
            {
                foreach (var roi in rois)
                {
                    // The ROI's two updaters share this one services object.
                    IRoiCalculationServices roi_calculation_services = roi_calculation_manager.GetRoiCalculationServices(roi);
                    _roi_class_factory.CreateRoiUpdater(roi, roi_calculation_services);
                    _DoseStatistics_class_factory.CreateDVHUpdater(roi, _plan, _data_model, _dm_class_factory, _plan_bl, roi_calculation_services, dose_statisctics_bl);
                }
            }
        }

        private void PartialDataModelPopulator_SeriesInitializationFinished(object sender, AddedEventArgs<IDataModel> e)
        {
            // Same one-shot detach as in the plan handler.
            PartialDataModelPopulator.InitializationFinished -= this.PartialDataModelPopulator_SeriesInitializationFinished;
            if (sender is IPartialDataModelPopulator partial_data_model_populator)
            {
                partial_data_model_populator.InitializationFinished -= this.PartialDataModelPopulator_SeriesInitializationFinished;
                var data_model = e.ObjectAdded;
                DataFramework.ReleaseDataModelPopulator(data_model);

                var series = data_model.GetSeries();
                // Any positive count succeeds; with two or more series only the first is reported.
                if (series.Count() > 0)
                {
                    NotifyOpenableDataInitializationFinished(series.First());
                }
                else
                {
                    NotifyNoDataObjectsError();
                }
            }
        }

        private IDataFramework DataFramework { get; set; }
        private bool UseDatabase { get; }
        /// <summary>
        /// Null until the first start call, then reused by both plan and series loads.
        /// </summary>
        private IPartialDataModelPopulator PartialDataModelPopulator { get; set; }
        private INewBL_ObjectQueries ObjectQueries { get; }
        private IDataModelAbstraction DataModel { get; }

        /// <summary>
        /// Builds a data model with a newly generated ID, gets the framework's populator for it and
        /// wraps that populator. The wrapper uses the database BL and loading informations when
        /// UseDatabase is true, and DataModel with ObjectQueries otherwise. Returns null when
        /// DataFramework is null.
        /// </summary>
        private IPartialDataModelPopulator GetPartialDataModelPopulator()
        {
            IPartialDataModelPopulator partial_populator = null;
            if (DataFramework != null)
            {
                var data_model = DataFramework.DataFactory.CreateDataModel(DataFramework.GenerateNewID);
                var populator = DataFramework.GetDataModelPopulator(data_model);

                if (UseDatabase)
                {
                    var database_bl = DataFramework.DatabaseBL;
                    var loading_informations = DataFramework.LoadingInformations;
                    partial_populator = new PartialDataModelPopulatorDB(populator, database_bl, loading_informations);
                }
                else
                {
                    partial_populator = new PartialDataModelPopulatorDM(populator, DataModel, ObjectQueries);
                }

            }
            return partial_populator;
        }

        private void NotifyNoDataObjectsError()
        {
            // Logged as NO_DATA_OBJECTS from the Database source whatever UseDatabase is; the null
            // notification that follows still tells listeners that loading ended.
            DataFramework.LoadingInformations.ProcessError(PopulatorError.NO_DATA_OBJECTS, ErrorSource.Database);
            NotifyOpenableDataInitializationFinished(null);
        }

        private void NotifyOpenableDataInitializationFinished(IDataCommon _openable_data)
        {
            OpenableDataInitializationFinished?.Invoke(this, new AddedEventArgs<IDataCommon>(_openable_data));
        }
    }
}

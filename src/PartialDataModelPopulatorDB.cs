/*
 * Loads a partial data model for a plan and reports when it is ready. StartPopulateObjectsAsync
 * first waits for the object ids, then subscribes to the populator's InitializationFinished and
 * starts population from the database with those ids. Subscribing comes before the start, so a
 * finish raised during the start call is not missed. When the populator reports completion, the
 * handler unsubscribes and re-raises this class's InitializationFinished with the populator's
 * DataModel. Each start therefore yields one notification per subscription.
 */
using System;
using BL;
using BLCommon;
using System.Threading.Tasks;
using System.Collections.Generic;
using Usuals.EventTools;
using DM;

namespace NewBL
{
    public class PartialDataModelPopulatorDB : IPartialDataModelPopulator
    {

        #region Properties

        private IDataModelPopulator DataModelPopulator { get; set; }

        private IDatabaseBL DatabaseBL { get; set; }

        private ILoadingInformations LoadingInformations { get; set; }
        #endregion

        #region Events

        public event EventHandler<AddedEventArgs<IDataModel>> InitializationFinished;

        #endregion


        #region Constructors
        public PartialDataModelPopulatorDB(IDataModelPopulator _data_model_populator
                                         , IDatabaseBL         _database_bl
                                         , ILoadingInformations _loading_information)
        {
            DataModelPopulator  = _data_model_populator;
            DatabaseBL          = _database_bl;
            LoadingInformations = _loading_information; 
        }
        #endregion

        public async Task StartPopulateObjectsAsync(long _planId, Task<IEnumerable<long>> _object_ids_task)
        {           
            // The id task is awaited before anything else, so population never starts until the
            // ids are known.
            IEnumerable<long> object_ids = await _object_ids_task;

            if (_object_ids_task != null)
            {
                DataModelPopulator.InitializationFinished += DataModelPopulator_InitializationFinished;

                DataModelPopulator.StartPopulateFromDataBase(null, DatabaseBL, LoadingInformations, object_ids);
            }
        }

        private void DataModelPopulator_InitializationFinished(object sender, AddedEventArgs<DataModelPopulator> e)
        {            
            // Unsubscribing first means a later completion of the same populator is only forwarded
            // after another start subscribes again.
            DataModelPopulator.InitializationFinished -= DataModelPopulator_InitializationFinished;

            IDataModel datamodel = DataModelPopulator.DataModel;

            NotifyPlanInitializationFinished(datamodel);
        }

        private void NotifyPlanInitializationFinished(IDataModel _datamodel)
        {
            // With no subscribers, the finished data model is simply dropped.
            if (InitializationFinished != null)
            {
                InitializationFinished(this, new AddedEventArgs<IDataModel>(_datamodel));
            }
        }
        
    }
}

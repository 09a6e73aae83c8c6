/*
 * Loads a subset of objects into a data model. It waits for a task of object ids, resolves them to
 * file paths through the object queries, and hands the files to a data-model populator. When the
 * populator reports that initialization is done, the resulting IDataModel is passed on through
 * this class's own InitializationFinished event.
 */
using BL;
using DM;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Usuals.EventTools;
using DataModelAbstraction;
using BLCommon;


namespace NewBL
{
    internal class PartialDataModelPopulatorDM : IPartialDataModelPopulator
    {
        public PartialDataModelPopulatorDM(IDataModelPopulator _data_model_populator,
                                           IDataModelAbstraction _data_model,
                                           INewBL_ObjectQueries _object_queries)
        {
            DataModelPopulator = _data_model_populator;
            ObjectQueries = _object_queries;
            DataModel = _data_model;
        }


        public async Task StartPopulateObjectsAsync(long _planId, Task<IEnumerable<long>> _object_ids_task)
        {
            // A null task ends the call with no population and no InitializationFinished event.
            if (_object_ids_task == null)
                return;

            var object_ids = await _object_ids_task;

            var files = GetFiles(object_ids);

            // The handler is attached before PopulateFromFiles starts, so a finish raised during
            // that call is still caught; the handler then detaches itself on its first call.
            DataModelPopulator.InitializationFinished += DataModelPopulator_InitializationFinished;
            DataModelPopulator.PopulateFromFiles(files, null, null, null);
        }


        private void DataModelPopulator_InitializationFinished(object sender, AddedEventArgs<BL.DataModelPopulator> e)
        {
            DataModelPopulator.InitializationFinished -= DataModelPopulator_InitializationFinished;

            var datamodel = DataModelPopulator.DataModel;

            NotifyPlanInitializationFinished(datamodel);
        }


        void NotifyPlanInitializationFinished(IDataModel _datamodel)
        {
            InitializationFinished?.Invoke(this, new AddedEventArgs<DM.IDataModel>(_datamodel));
        }


        public event EventHandler<AddedEventArgs<IDataModel>> InitializationFinished;


        IDataModelPopulator DataModelPopulator
        {
            get;
            set;
        }


        INewBL_ObjectQueries ObjectQueries
        {
            get;
        }


        IDataModelAbstraction DataModel
        {
            get;
        }


        /// <summary>
        /// As an iterator, this defers GetFilePaths until the populator enumerates the result, and
        /// it turns a null result into an empty sequence.
        /// </summary>
        IEnumerable<FilePath> GetFiles(IEnumerable<long> _object_ids)
        {
            var files = ObjectQueries.GetFilePaths(_object_ids, DataModel);
            if (files == null)
                yield break;

            foreach (var file in files)
                yield return file;
        }
    }
}

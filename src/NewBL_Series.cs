/*
 * Runs series lookups on a worker thread; each call opens its own data model from the factory and
 * disposes it afterwards. The lookups themselves are delegated to the injected
 * INewBL_SeriesQueries. Results are materialized inside the using block so they outlive the data
 * model, then handed back through a task result, a callback, or both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataModelAbstraction;

namespace NewBL
{
    public class NewBL_Series : INewBL_Series
    {
        public NewBL_Series(Func<IDataModelAbstraction> _get_new_datamodel, INewBL_SeriesQueries _series_queries)
        {
            GetNewDataModel = _get_new_datamodel;
            SeriesQueries = _series_queries;
        }

        /// <summary>
        /// The state starts as SERIES_NO_IMAGES and is replaced by the query result. The callback
        /// runs after the await, once the data model has been disposed.
        /// </summary>
        public async void CanOpenSeriesStateAsync(long _patient_id, long _seriesID, Action<CanOpenImageSeriesState> _set_value)
        {
            CanOpenImageSeriesState state = CanOpenImageSeriesState.SERIES_NO_IMAGES;
            await Task.Run(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    state = SeriesQueries.GetCanOpenImageSeriesState(_patient_id, _seriesID, data_model);
                }
            });
            _set_value(state);
        }

        /// <summary>
        /// A single distinct value is returned as is, even when it is null. With several values the
        /// first non-null one wins, and with none the result is null.
        /// </summary>
        public async Task<long?> GetSeriesPatientIDAsync(long _series_id)
        {
            IList<long?> patient_ids = null;
            await Task.Run(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    patient_ids = data_model.Objects.Where(obj => obj.SeriesID== _series_id).Select(obj => obj.PatientID).Distinct().ToList();
                }
            });
            long? patient_id = null;  // patient id's could be redundant in database
            if (patient_ids.Count == 1)
            {
                patient_id = patient_ids.First();
            }
            else
            {
                patient_id = patient_ids.Where(item => item.HasValue).FirstOrDefault();
            }
            return patient_id;
        }

        /// <summary>
        /// When a callback is given, it receives the same materialized list that the task returns.
        /// </summary>
        public async Task<IEnumerable<long>> GetObjectIdsOfSeriesObjectsAsync(long _patient_id, long _seriesID,
            Action<IEnumerable<long>> _set_value = null)
        {
            IEnumerable<long> related_object_ids = null;
            await Task.Run(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    related_object_ids = SeriesQueries.GetSeriesObjectsIDs(_patient_id, _seriesID, data_model).ToList();
                }
            });
            if (_set_value != null)
            {
                _set_value(related_object_ids);
            }
            return related_object_ids;
        }

        private INewBL_SeriesQueries SeriesQueries { get; }

        private Func<IDataModelAbstraction> GetNewDataModel { get; }
    }
}

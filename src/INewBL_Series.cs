/*
 * Series operations keyed by patient and series ID: related object IDs, openability through a
 * callback, and the patient ID of a series.
 */
using DataModelAbstraction;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NewBL
{
    public interface INewBL_Series
    {
        Task<IEnumerable<long>> GetObjectIdsOfSeriesObjectsAsync(long _patient_id, long _seriesID, Action<IEnumerable<long>> _set_value = null);
        void CanOpenSeriesStateAsync(long _patient_id, long _seriesID, Action<CanOpenImageSeriesState> _set_value);
        Task<long?> GetSeriesPatientIDAsync(long _series_id);
    }
}

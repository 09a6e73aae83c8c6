/*
 * Image series queries that each take the data model explicitly: modality, images, newest object
 * date-time, image count, openability, object IDs and lookup of a series by ID.
 */
using DataModelAbstraction;
using System;
using System.Linq;

namespace NewBL
{
    public interface INewBL_SeriesQueries
    {
        string GetImageSeriesModality(long _patient_id, ISeriesDMA _series, IDataModelAbstraction _data_model);
        /// <summary>
        /// Unlike the other members here, both the patient and the series ID are nullable.
        /// </summary>
        IQueryable<IImageDMA> GetSeriesImages(long? _patient_id, long? _series_id, IDataModelAbstraction _data_model);
        DateTime? GetImageSeriesObjectsNewestDateTime(long _patient_id, ISeriesDMA _series, IDataModelAbstraction _data_model);
        int GetNumberOfSeriesImages(long _patient_id, ISeriesDMA _series, IDataModelAbstraction _data_model);

        CanOpenImageSeriesState GetCanOpenImageSeriesState(long _patient_id, long _seriesID, IDataModelAbstraction _data_model);
        IQueryable<long> GetSeriesObjectsIDs(long _patient_id, long _series_id, IDataModelAbstraction _data_model);
        ISeriesDMA GetSeries(long _seriesID, IDataModelAbstraction _data_model);
    }
}

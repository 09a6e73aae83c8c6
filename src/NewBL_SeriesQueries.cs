/*
 * Answers image-series questions with LINQ queries on a data model that the caller passes to each
 * method. Images are tied to a patient and series through their object row. GetSeriesImages joins
 * Images to Objects on ObjectID and filters by the object's SeriesID and PatientID, and the
 * modality, newest date, count and openable-state queries all build on that query.
 */
using System.Linq;
using System;
using DataModelAbstraction;


namespace NewBL
{
    public class NewBL_SeriesQueries : INewBL_SeriesQueries
    {
        public NewBL_SeriesQueries() { }


        /// <summary>
        /// Joins the series images back to Objects to read each image's Modality and takes the
        /// first one, returning null when there are no images; nothing orders the query, so which
        /// image supplies the value is not fixed here.
        /// </summary>
        public string GetImageSeriesModality(long _patient_id,
                                             ISeriesDMA _series,
                                             IDataModelAbstraction _data_model)
        {
            return GetSeriesImages(_patient_id, _series.ID, _data_model).Join(_data_model.Objects,
                                                                              image => image.ObjectID,
                                                                              obj => obj.ID,
                                                                              (image, obj) => obj.Modality).FirstOrDefault();
        }


        public DateTime? GetImageSeriesObjectsNewestDateTime(long _patient_id,
                                                             ISeriesDMA _series,
                                                             IDataModelAbstraction _data_model)
        {
            // CreationDateTime is nullable, so Max returns null on an empty sequence instead of
            // throwing.
            return GetSeriesImages(_patient_id, _series.ID, _data_model).Select(image => image.CreationDateTime).Max();
        }


        public int GetNumberOfSeriesImages(long _patient_id, ISeriesDMA _series, IDataModelAbstraction _data_model)
        {
            return GetSeriesImages(_patient_id, _series.ID, _data_model).Count();
        }


        /// <summary>
        /// Returns an unexecuted query, so nothing touches the data model until a caller
        /// enumerates, counts or aggregates it; a missing patient or series id raises
        /// NullReferenceException instead of matching nothing.
        /// </summary>
        public IQueryable<IImageDMA> GetSeriesImages(long? _patient_id, long? _series_id, IDataModelAbstraction _data_model)
        {
            if (!_series_id.HasValue || !_patient_id.HasValue)
                throw new NullReferenceException();

            return _data_model.Images.Join(_data_model.Objects,
                                           image => image.ObjectID,
                                           obj => obj.ID,
                                           (image, obj) => new { image, obj  })
                             .Where(h => h.obj.SeriesID == _series_id.Value && h.obj.PatientID == _patient_id)
                             .Select(h => h.image);
        }


        /// <summary>
        /// Starts from SERIES_NO_IMAGES and switches to SERIES_TO_OPEN only when the series exists
        /// and has at least one image for this patient; Any stops at the first match instead of
        /// counting them all.
        /// </summary>
        public CanOpenImageSeriesState GetCanOpenImageSeriesState(long _patient_id,
                                                                  long _seriesID,
                                                                  IDataModelAbstraction _data_model)
        {
            var ret = CanOpenImageSeriesState.SERIES_NO_IMAGES;

            // GetSeries returns null for an unknown id, which has no images.
            var series = GetSeries(_seriesID, _data_model);

            bool is_image_series = series != null && GetSeriesImages(_patient_id, series.ID, _data_model).Any();

            if (is_image_series)
                ret = CanOpenImageSeriesState.SERIES_TO_OPEN;

            return ret;
        }


        /// <summary>
        /// Unlike GetSeriesImages, this reads Objects alone, so it also returns ids of objects in
        /// the series that have no image row.
        /// </summary>
        public IQueryable<long> GetSeriesObjectsIDs(long _patient_id, long _series_id, IDataModelAbstraction _data_model)
        {
            return _data_model.Objects.Where(obj => obj.SeriesID == _series_id &&
                                                    obj.PatientID == _patient_id)
                                      .Select(obj => obj.ID);
        }


        public ISeriesDMA GetSeries(long _seriesID, IDataModelAbstraction _data_model)
        {
            if (_data_model == null) throw new NullReferenceException();

            return _data_model.Series.Where(series => series.ID == _seriesID).FirstOrDefault();
        }
    }
}

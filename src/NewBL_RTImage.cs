/*
 * Maps RT image IDs to their object IDs on a worker thread, using a fresh data model from the
 * factory given to the constructor and disposing it once the query has run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using DataModelAbstraction;

namespace NewBL
{
    public class NewBL_RTImage : INewBL_RTImage
    {
        public NewBL_RTImage(Func<IDataModelAbstraction> _get_new_datamodel)
        {
            GetNewDataModel = _get_new_datamodel;
        }

        public NewBL_RTImage()
        {
        }

        /// <summary>
        /// ToList runs the join before the using block disposes the data model. Distinct collapses
        /// duplicate IDs in the input, and IDs with no RT image row are dropped.
        /// </summary>
        public async Task<IEnumerable<long>> GetRTImageObjectIDsAsync(IEnumerable<long> _rtimage_ids, IdType _id_type)
        {
            IEnumerable<long> rtimage_object_ids = null;
            await Task.Run(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    rtimage_object_ids = data_model.RTImages.Join(_rtimage_ids
                        , rtimage => rtimage.ID
                        , rtimage_id => rtimage_id
                        , (rtimage, rtimage_id) => rtimage.ObjectID).Distinct().ToList();
                }
            });
            return rtimage_object_ids;
        }

        private Func<IDataModelAbstraction> GetNewDataModel { get; }
    }
}

/*
 * Maps dose IDs to their dose object IDs, using a data model created per call and disposed once
 * the query has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Linq.Expressions;
using DataModelAbstraction;

namespace NewBL {
	public class NewBL_Dose : INewBL_Dose {
		public NewBL_Dose(Func<IDataModelAbstraction> _get_new_datamodel) {
			this.GetNewDataModel = _get_new_datamodel;
		}

        public NewBL_Dose() { }
        private Func<IDataModelAbstraction> GetNewDataModel { get; }

		public async Task<IEnumerable<long>> GetDoseObjectIDsAsync(IEnumerable<long> _dose_ids, IdType _id_type) {
			IEnumerable<long> dose_object_ids = null;
			// Task.Run moves the blocking query off the caller's thread; the awaited result is
			// what gets returned.
			await Task.Run(() => {
				using(IDataModelAbstraction data_model = this.GetNewDataModel()) {
					// The join keeps doses whose ID is in the input, Distinct merges doses sharing
					// an object, and ToList runs the query before the data model is disposed.
					dose_object_ids = data_model.Doses.Join(_dose_ids, dose => dose.ID, dose_id => dose_id,
						((dose, dose_id) => dose.ObjectID)).Distinct().ToList();
				}
			});
			return dose_object_ids;
		}
	}
}

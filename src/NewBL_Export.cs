/*
 * Copies the stored files behind selected items into one folder per patient under an output path,
 * reporting progress as it goes. Export merges the per-patient item identifications and turns each
 * patient's items into object IDs through the plan, series, structure set, dose and RT image
 * services. It resolves those IDs to file paths with a fresh data model, then copies the files
 * with WindowsStorageServices. ExportInProgress is set for the length of Export and cleared in a
 * finally block, raising PropertyChanged on each change. An optional IAction receives the task
 * state, the progress values and the names or paths that failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BLCommon;
using DataModelAbstraction;
using BL;

namespace NewBL {
	public class NewBL_Export : INewBL_Export, INotifyPropertyChanged {

		/// <summary>
		/// Read and written only under mExportInProgressLock, so the flag can be polled from other
		/// threads.
		/// </summary>
		private bool mExportInProgress;
		private object mExportInProgressLock = new object();

		public NewBL_Export(Func<IDataModelAbstraction> _get_new_datamodel, INewBL_Plan _planBL,
			INewBL_Series _seriesBL, INewBL_Patient _patientBL, INewBL_Dose _doseBL, INewBL_RTImage _rtimageBL,
			INewBL_StructureSet _structuresetBL, INewBL_ObjectQueries _object_queries) {
			this.GetNewDataModel = _get_new_datamodel;
			this.DoseBL = _doseBL;
			this.PatientBL = _patientBL;
			this.PlanBL = _planBL;
			this.RTImageBL = _rtimageBL;
			this.SeriesBL = _seriesBL;
			this.StructureSetBL = _structuresetBL;
			this.ObjectQueries = _object_queries;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public bool ExportInProgress {
			get {
				bool retVal = false;
				lock(mExportInProgressLock) {
					retVal = this.mExportInProgress;
				}
				return retVal;
			}

			// PropertyChanged is raised outside the lock and only when the value actually changes,
			// so handlers can read ExportInProgress without deadlocking.
			private set {
				bool changed = false;
				lock(mExportInProgressLock) {
					if(value != this.mExportInProgress) {
						this.mExportInProgress = value;
						changed = true;
					}
				}
				if(changed) {
					this.NotifyPropertyChanged("ExportInProgress");
				}
			}
		}

		/// <summary>
		/// Returns false at once for null input, without touching the flag or the action. Otherwise
		/// the flag and TaskInProgress are reset in the finally block even if a lookup or copy
		/// throws.
		/// </summary>
		public bool Export(Dictionary<long, HashSet<IItemIdentification>> _export_items, string _output_path,
			string _name_not_available, IAction _action) {
			if(_export_items == null) {
				return false;
			}
			this.StartExport();

			if(_action != null) {
				_action.TaskInProgress = true;
			}
			try {
				Dictionary<long, HashSet<IItemIdentification>> merged_patient_data = new Dictionary<long, HashSet<IItemIdentification>>();
				// Copying into a fresh dictionary gives each patient its own set, and duplicate
				// identifications collapse according to the set elements' equality.
				this.MergePatientData(_export_items, merged_patient_data);
				IEnumerable<Tuple<string, IEnumerable<string>>> patient_file_paths = this.GetPatientFilePaths(merged_patient_data);
				// Progress advances once per file found, so the count is of files, not of item
				// identifications.
				int total_files = patient_file_paths.Sum(patient_item => patient_item.Item2.Count());
				Log.LogManager.GetLogger().Info(string.Format("User action: Exported {0} file{1}", total_files, total_files == 1 ? "" : "s"));

				if(_action != null) {
					_action.ProgressMax = total_files;
				}
				// Month and day are zero-padded, so the date stamp has a fixed width.
				IStorageServices storage_services = new WindowsStorageServices();
				DateTime today = DateTime.Today;
				string timestamp = today.Year.ToString() + today.Month.ToString("00") + today.Day.ToString("00");

				// Braces in the output path are doubled so string.Format keeps them literally. For
				// an output path D:\Exp the format becomes D:\Exp\<stamp>_{0}\{1}, with {0} the
				// patient folder and {1} the file name.
				string file_path_format = _output_path.Replace("{", "{{").Replace("}", "}}") + "\\" + timestamp + "_{0}\\{1}";
				string folder_name_decoration_format = "{0}_";
				bool result = this.ExportPatientData(patient_file_paths, storage_services, file_path_format, folder_name_decoration_format,
					_name_not_available, _action);
				return result;
			} finally {
				this.EndExport();
				if(_action != null) {
					_action.TaskInProgress = false;
				}
			}
		}

		private INewBL_Patient PatientBL { get; }
		private INewBL_Plan PlanBL { get; }
		private INewBL_Series SeriesBL { get; }
		private INewBL_StructureSet StructureSetBL { get; }
		private INewBL_RTImage RTImageBL { get; }
		private INewBL_Dose DoseBL { get; }
		private Func<IDataModelAbstraction> GetNewDataModel { get; }

		private void StartExport() {
			this.ExportInProgress = true;
		}

		private void EndExport() {
			this.ExportInProgress = false;
		}

		private void NotifyPropertyChanged([CallerMemberName] string propertyName = "") {
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Returns how many identifications were visited, duplicates included, because the count
		/// rises on every loop pass, not only on successful adds. Returns 0 when either dictionary
		/// is null.
		/// </summary>
		private int MergePatientData(Dictionary<long, HashSet<IItemIdentification>> _new_data,
			Dictionary<long, HashSet<IItemIdentification>> _merged_patient_data) {

			if(_new_data == null || _merged_patient_data == null) {
				return 0;
			}
			int total_objects = 0;
			foreach(KeyValuePair<long, HashSet<IItemIdentification>> patient_data_item in _new_data) {
				long patient_id = patient_data_item.Key;
				if(!_merged_patient_data.ContainsKey(patient_id)) {
					_merged_patient_data.Add(patient_id, new HashSet<IItemIdentification>());
				}
				HashSet<IItemIdentification> existing_item_identifications = _merged_patient_data[patient_id];
				foreach(IItemIdentification item_ID in patient_data_item.Value) {
					existing_item_identifications.Add(item_ID);
					++total_objects;
				}
			}
			return total_objects;
		}

		/// <summary>
		/// For each patient, the object IDs from all seven item kinds are gathered into one set, so
		/// an object reached through several items is listed once. Those IDs are then resolved to
		/// file paths.
		/// </summary>
		private IEnumerable<Tuple<string, IEnumerable<string>>> GetPatientFilePaths(Dictionary<long, HashSet<IItemIdentification>> _patient_data) {
			HashSet<Tuple<string, IEnumerable<string>>> patient_file_paths = new HashSet<Tuple<string, IEnumerable<string>>>();
			foreach(KeyValuePair<long, HashSet<IItemIdentification>> patient_item in _patient_data) {
				string patient_identification = PatientBL.GetPatientIdentitfication(patient_item.Key);
				HashSet<long> object_ids = new HashSet<long>();
				object_ids.UnionWith(GetSeriesObjectIDs(patient_item.Key, patient_item.Value));
				object_ids.UnionWith(GetPlanGroupObjectIDs(patient_item.Value));
				object_ids.UnionWith(GetStubPlanGroupObjectIDs(patient_item.Value));
				object_ids.UnionWith(GetPlanObjectIDs(patient_item.Value));
				object_ids.UnionWith(GetStructureSetObjectIDs(patient_item.Value));
				object_ids.UnionWith(GetDoseObjectIDs(patient_item.Value));
				object_ids.UnionWith(GetRTImageObjectIDs(patient_item.Value));
				IEnumerable<string> file_paths = null;
				using(IDataModelAbstraction data_model = this.GetNewDataModel()) {
					// Each path is the root plus the relative part; ToList reads them before the
					// data model is disposed.
					file_paths = ObjectQueries.GetFilePaths(object_ids, data_model).
						Select(x => x.Root + x.Relative).ToList();
				}
				patient_file_paths.Add(new Tuple<string, IEnumerable<string>>(patient_identification, file_paths));
			}
			return patient_file_paths;
		}

		/// <summary>
		/// Each series group is queried separately for the given patient, and .Result blocks until
		/// the asynchronous lookup finishes.
		/// </summary>
		private IEnumerable<long> GetSeriesObjectIDs(long _patient_id, HashSet<IItemIdentification> _item_identifications) {
			IEnumerable<long> series_group_ids = this.FilterByType(_item_identifications, ItemType.SeriesGroup);
			HashSet<long> object_ids = new HashSet<long>();
			foreach(long series_group_ID in series_group_ids) {
				object_ids.UnionWith(this.SeriesBL.GetObjectIdsOfSeriesObjectsAsync(_patient_id, series_group_ID, null).Result);
			}
			return object_ids;
		}

		/// <summary>
		/// Each plan group is expanded on its own into the object IDs of its related objects,
		/// blocking on each call.
		/// </summary>
		private IEnumerable<long> GetPlanGroupObjectIDs(HashSet<IItemIdentification> _item_identifications) {
			IEnumerable<long> plan_group_ids = this.FilterByType(_item_identifications, ItemType.PlanGroup);
			HashSet<long> object_ids = new HashSet<long>();
			foreach(long plan_group_ID in plan_group_ids) {
				object_ids.UnionWith(this.PlanBL.GetObjectIdsOfPlanRelatedObjectsAsync(plan_group_ID, IdType.OriginalId,
					ItemType.PlanGroup, null, false).Result);
			}
			return object_ids;
		}

		/// <summary>
		/// Plans, structure sets, doses and RT images are looked up in one call per kind, passing
		/// all filtered IDs together.
		/// </summary>
		private IEnumerable<long> GetPlanObjectIDs(HashSet<IItemIdentification> _item_identifications) {
			IEnumerable<long> plan_ids = this.FilterByType(_item_identifications, ItemType.Plan);
			return this.PlanBL.GetPlanObjectIDsAsync(plan_ids, IdType.OriginalId).Result;
		}
		private IEnumerable<long> GetStructureSetObjectIDs(HashSet<IItemIdentification> _item_identifications) {
			IEnumerable<long> structureset_ids = this.FilterByType(_item_identifications, ItemType.StructureSet);
			return this.StructureSetBL.GetStructureSetObjectIDsAsync(structureset_ids, IdType.OriginalId).Result;
		}

		private IEnumerable<long> GetDoseObjectIDs(HashSet<IItemIdentification> _item_identifications) {
			IEnumerable<long> dose_ids = this.FilterByType(_item_identifications, ItemType.Dose);
			return this.DoseBL.GetDoseObjectIDsAsync(dose_ids, IdType.OriginalId).Result;
		}

		private IEnumerable<long> GetRTImageObjectIDs(HashSet<IItemIdentification> _item_identifications) {
			IEnumerable<long> rtimage_ids = this.FilterByType(_item_identifications, ItemType.RTImage);
			return this.RTImageBL.GetRTImageObjectIDsAsync(rtimage_ids, IdType.OriginalId).Result;
		}

		/// <summary>
		/// Works like GetPlanGroupObjectIDs but selects stub plan groups and passes
		/// ItemType.StubPlanGroup to the plan service.
		/// </summary>
		private IEnumerable<long> GetStubPlanGroupObjectIDs(HashSet<IItemIdentification> _item_identifications) {
			IEnumerable<long> plan_group_ids = this.FilterByType(_item_identifications, ItemType.StubPlanGroup);
			HashSet<long> object_ids = new HashSet<long>();
			foreach(long plan_group_ID in plan_group_ids) {
				object_ids.UnionWith(this.PlanBL.GetObjectIdsOfPlanRelatedObjectsAsync(plan_group_ID, IdType.OriginalId,
					ItemType.StubPlanGroup, null, false).Result);
			}
			return object_ids;
		}

		/// <summary>
		/// The result is lazy, so the filter runs when the service or loop that receives it
		/// enumerates it.
		/// </summary>
		private IEnumerable<long> FilterByType(HashSet<IItemIdentification> _item_identifications, ItemType _item_type) {
			return _item_identifications.Where(item => item.Type == _item_type).Select(item => item.ID);
		}

		/// <summary>
		/// Processes the patients in order, keeping item_iter as the running file count across all
		/// patients so ProgressState ends at ProgressMax. The result is true whenever _file_paths
		/// is not null; failed copies show up only in StatusInformation.
		/// </summary>
		private bool ExportPatientData(IEnumerable<Tuple<string, IEnumerable<string>>> _file_paths, IStorageServices _storage_services,
			string _file_path_format, string _folder_name_decoration_format, string _name_not_available, IAction _action) {
			if(_file_paths == null) {
				return false;
			}
			int item_iter = 0;
			foreach(Tuple<string, IEnumerable<string>> patient_item in _file_paths) {
				string base_folder_name = patient_item.Item1;
				IEnumerable<string> source_filepaths = patient_item.Item2;
				string new_folder_name;
				// A patient name that cannot be made into a valid folder name falls back to the
				// caller's placeholder.
				if(!_storage_services.GetValidFolderName(base_folder_name, out new_folder_name)) {
					new_folder_name = _name_not_available;
				}
				int name_decoration = 1;
				bool destination_path_error = false;
				string destination_folder_name = new_folder_name;
				// Formatting with an empty file name gives the folder path itself, so this loop
				// runs while a folder with that name already exists for the date stamp.
				while(_storage_services.Exists(string.Format(_file_path_format, destination_folder_name, ""))) {
					if(name_decoration == 1) {
						// The decoration format becomes "{0}_" followed by the name, with its braces
						// escaped, so the counter is put in front of the name, e.g. 02_Smith.
						base_folder_name = _folder_name_decoration_format + new_folder_name.Replace("{", "{{").Replace("}", "}}");
					}
					++name_decoration;
					// The counter is zero-padded to two digits; if Smith and 02_Smith both exist,
					// the next try is 03_Smith.
					destination_folder_name = string.Format(base_folder_name, name_decoration.ToString("00"));
					// If a decorated name is not valid, the patient is skipped, and the name from
					// the out parameter is what gets reported.
					if(!_storage_services.GetValidFolderName(destination_folder_name, out destination_folder_name)) {
						destination_path_error = true;
						break;
					}
				}
				// A skipped patient still moves progress forward by all of its files, so the bar
				// does not stall short of ProgressMax.
				if(destination_path_error) {
					if(_action != null) {
						_action.StatusInformation.Add(destination_folder_name);
					}
					item_iter = item_iter + source_filepaths.Count();
					if(_action != null) {
						_action.ProgressState = item_iter;
					}
				} else {
					int file_iter = 0;
					foreach(string source_filepath in source_filepaths) {
						++item_iter;
						++file_iter;
						if(_action != null) {
							_action.ProgressState = item_iter;
						}
						// A null path still counts toward progress; it is reported and no copy is
						// tried.
						if(source_filepath == null) {
							if(_action != null) {
								_action.StatusInformation.Add("Null Source Path");
							}
							continue;
						}
						string file_name = _storage_services.GetFileName(source_filepath);
						// A "{0}" is put before the extension; the file name is a format argument,
						// so it stays in the path and Copy fills it to keep the name unique.
						file_name = _storage_services.GetFileNameWithoutExtension(file_name) + "{0}" +
							_storage_services.GetExtension(file_name);
						// For a.dcm the destination is <folder>\a{0}.dcm. The folder and file name
						// are inserted as arguments, so their braces are not parsed again.
						string destination_filepath = string.Format(_file_path_format, destination_folder_name, file_name);
						// A failed copy records the source path and the loop goes on with the next
						// file.
						if(!_storage_services.Copy(source_filepath, destination_filepath)) {
							if(_action != null) {
								_action.StatusInformation.Add(source_filepath);
							}
						}
					}
					// After a complete pass file_iter equals the file count, so this keeps
					// item_iter as the running total of files handled so far.
					item_iter = item_iter + source_filepaths.Count() - file_iter;
					if(_action != null) {
						_action.ProgressState = item_iter;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Resolves object IDs to root and relative file path pairs within a given data model.
		/// </summary>
		private INewBL_ObjectQueries ObjectQueries { get; }
	}

}

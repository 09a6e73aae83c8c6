// Stand-in for the larger program's DICOM loader. It reads no DICOM: it fills its data model
// afresh from what the index holds for the requested objects, found by object ID (database path)
// or by file in the index's Files and Folders (file path), then raises InitializationFinished.
using System;
using System.Collections.Generic;
using System.Linq;
using BLCommon;
using DataModelAbstraction;
using DM;
using Usuals.EventTools;

namespace BL
{
    public class DataModelPopulator : IDataModelPopulator
    {
        private readonly DataModel mDataModel;
        private readonly Func<IDataModelAbstraction> mGetIndex;

        public DataModelPopulator(DataModel _data_model, Func<IDataModelAbstraction> _get_index)
        {
            mDataModel = _data_model;
            mGetIndex = _get_index;
        }

        public event EventHandler<AddedEventArgs<DataModelPopulator>> InitializationFinished;

        public IDataModel DataModel => mDataModel;

        public void StartPopulateFromDataBase(IAction _action, IDatabaseBL _database_bl, ILoadingInformations _loading_informations, IEnumerable<long> _object_ids)
        {
            using (IDataModelAbstraction index = mGetIndex())
            {
                Populate(new HashSet<long>(_object_ids), index);
            }
        }

        public void PopulateFromFiles(IEnumerable<FilePath> _files, IAction _action, IDatabaseBL _database_bl, ILoadingInformations _loading_informations)
        {
            using (IDataModelAbstraction index = mGetIndex())
            {
                HashSet<string> paths = new HashSet<string>(_files.Select(file => file.Root + file.Relative));
                IEnumerable<long> object_ids = index.Files.Join(index.Folders,
                                                                file => file.RootFolderID,
                                                                folder => (long?)folder.ID,
                                                                (file, folder) => new { file.ObjectId, Path = folder.Path + file.Path })
                                                          .AsEnumerable()
                                                          .Where(h => h.ObjectId.HasValue && paths.Contains(h.Path))
                                                          .Select(h => h.ObjectId.Value);
                Populate(new HashSet<long>(object_ids), index);
            }
        }

        /// <summary>
        /// A plan for each Plans row among the objects, with its structure set when that is among
        /// them too, and a series for each series of the image objects.
        /// </summary>
        private void Populate(HashSet<long> _object_ids, IDataModelAbstraction _index)
        {
            mDataModel.Plans.Clear();
            mDataModel.Series.Clear();

            foreach (IPlanDMA plan in _index.Plans.AsEnumerable().Where(plan => _object_ids.Contains(plan.ObjectID)))
            {
                IStructureSetDMA structure_set = _index.PlanStrSets.AsEnumerable()
                                                       .Where(link => link.PlanID == plan.ObjectID && _object_ids.Contains(link.StructureSetID))
                                                       .Join(_index.StructureSets, link => link.StructureSetID, item => item.ObjectID, (link, item) => item)
                                                       .FirstOrDefault();
                mDataModel.Plans.Add(new DataModelPlan(plan.ObjectID, plan.Name,
                    structure_set == null ? null : new DataModelStructureSet(structure_set.ObjectID, structure_set.Name)));
            }

            var images_by_series = _index.Images.AsEnumerable()
                                         .Where(image => _object_ids.Contains(image.ObjectID))
                                         .Join(_index.Objects, image => image.ObjectID, obj => obj.ID, (image, obj) => obj.SeriesID)
                                         .Where(series_id => series_id.HasValue)
                                         .GroupBy(series_id => series_id.Value);
            foreach (var images in images_by_series)
            {
                ISeriesDMA series = _index.Series.FirstOrDefault(item => item.ID == images.Key);
                if (series != null)
                {
                    mDataModel.Series.Add(new DataModelSeries(series.ID, series.Name, images.Count()));
                }
            }

            InitializationFinished?.Invoke(this, new AddedEventArgs<DataModelPopulator>(this));
        }
    }
}

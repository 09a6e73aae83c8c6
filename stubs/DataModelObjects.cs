// Stand-ins for the larger program's loaded plan, structure set and series, holding what the
// index says of them. The index has no ROI table, so a structure set has no ROIs here.
using System.Collections.Generic;

namespace DM
{
    public class DataModelPlan : IPlan
    {
        public DataModelPlan(long _object_id, string _name, IStructureSet _structure_set)
        {
            ObjectID = _object_id;
            Name = _name;
            StructureSet = _structure_set;
        }

        public long ObjectID { get; }

        public string Name { get; }

        public IStructureSet StructureSet { get; }
    }

    public class DataModelStructureSet : IStructureSet
    {
        public DataModelStructureSet(long _object_id, string _name)
        {
            ObjectID = _object_id;
            Name = _name;
        }

        public long ObjectID { get; }

        public string Name { get; }

        public IEnumerable<IDataCommon> ROIs { get; } = new List<IDataCommon>();
    }

    public class DataModelSeries : IDataCommon
    {
        public DataModelSeries(long _id, string _name, int _number_of_images)
        {
            ID = _id;
            Name = _name;
            NumberOfImages = _number_of_images;
        }

        public long ID { get; }

        public string Name { get; }

        public int NumberOfImages { get; }
    }
}

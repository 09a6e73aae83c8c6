// Stand-in for the larger program's in-memory DICOM data model and its factory. It holds only
// what the stand-in DataModelPopulator loads from the index: plans with their structure sets,
// and image series.
using System.Collections.Generic;

namespace DM
{
    public class DataModel : IDataModel
    {
        public DataModel(long _id)
        {
            ID = _id;
        }

        public long ID { get; }

        public List<IPlan> Plans { get; } = new List<IPlan>();

        public List<IDataCommon> Series { get; } = new List<IDataCommon>();

        public IEnumerable<IPlan> GetPlans()
        {
            return Plans;
        }

        public IEnumerable<IDataCommon> GetSeries()
        {
            return Series;
        }
    }

    public class DataFactory : IDataFactory
    {
        public IDataModel CreateDataModel(long _id)
        {
            return new DataModel(_id);
        }
    }
}

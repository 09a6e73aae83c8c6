/*
 * Settable data holder for ISeriesDMA. It holds the instance UID, a nullable number, text fields
 * including Modalilty, nullable series and newest date-times, and an object count.
 */
using System;

namespace NewBL
{
    public class Series : DataModelAbstraction.ISeriesDMA
    {
        public Series()
        {
        }

        public long ID { get; set; }
        public string SeriesInstanceUID { get; set; }

        public long? SeriesNumber { get; set; }

        public string Description { get; set; }

        public string Modalilty { get; set; }

        public string Name { get; set; }

        public DateTime? SeriesDateTime { get; set; }
        public DateTime? NewestDateTime { get; set; }

        public int NumberOfObjects { get; set; }
    }
}

/*
 * Settable data holder for IRTImageDMA. It holds a separate ID and ObjectID, description, label
 * and type strings, and a nullable creation time and isocenter coordinates.
 */
using System;

namespace NewBL
{
    public class RTImage : DataModelAbstraction.IRTImageDMA
    {
        public RTImage()
        {
        }

        public long ID { get; set; }

        public long ObjectID { get; set; }

        public string RTImageDescription { get; set; }

        public string RTImageLabel { get; set; }

        public string RTImageType { get; set; }

        public DateTime? CreationDateTime { get; set; }

        public double? IsocenterPositionX { get; set; }

        public double? IsocenterPositionY { get; set; }

        public double? IsocenterPositionZ { get; set; }
    }
}

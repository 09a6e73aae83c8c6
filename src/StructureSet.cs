/*
 * Settable data holder for IStructureSetDMA with ID, ObjectID, two nullable date-times,
 * description and name.
 */
using System;

namespace NewBL
{
    public class StructureSet : DataModelAbstraction.IStructureSetDMA
    {
        public StructureSet()
        {
        }
        public long ID { get; set; }

        public long ObjectID { get; set; }

        public DateTime? CreationDateTime { get; set; }

        public DateTime? StructureSetCreationDateTime { get; set; }

        public string Description { get; set; }

        public string Name { get; set; }
    }
}

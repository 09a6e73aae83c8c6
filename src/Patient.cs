/*
 * Plain holder for one patient row. PatientsProvider.PatientsRange fills ObjectID, PersonID and
 * Name but not NewestDateTime.
 */
using System;

namespace NewBL
{
    public class Patient
    {
        public Patient()
        {
        }

        #region Properties

        public long ObjectID { get; set; }

        public string Name { get; set; }

        public string PersonID { get; set; }

        public DateTime NewestDateTime { get; set; }

        #endregion
    }



}

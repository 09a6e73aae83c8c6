/*
 * A patient row as read by the index, and a settable class the caller fills; GetPatients searches
 * its full name and person ID.
 */
using System;

namespace DataModelAbstraction
{
    /// <summary>
    /// A patient of the index.
    /// </summary>
    public interface IPatientDMA
    {
        long ID { get; }
        string PatientFullName { get; }
        string PersonID { get; }
        DateTime? Birthdate { get; }
    }

    public class PatientDMA : IPatientDMA
    {
        public long ID { get; set; }
        public string PatientFullName { get; set; }
        public string PersonID { get; set; }
        public DateTime? Birthdate { get; set; }
    }
}

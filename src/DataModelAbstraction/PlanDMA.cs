/*
 * The plan row read by the index, with a class whose settable properties let the caller build
 * rows.
 */
using System;

namespace DataModelAbstraction
{
    /// <summary>
    /// A complete plan; ID is the stored plan ID, ObjectID its object.
    /// </summary>
    public interface IPlanDMA
    {
        /// <summary>
        /// The stored plan ID, which link rows do not use.
        /// </summary>
        long ID { get; }
        /// <summary>
        /// The plan's object ID; PlanStrSets and DosePlans hold this value, so plan 1 with object
        /// 10 is linked as 10.
        /// </summary>
        long ObjectID { get; }
        string Name { get; }
        string Label { get; }
        string Description { get; }
        string Intent { get; }
        int BrachyTreatmentType { get; }
        int PlanType { get; }
        int? ApprovalStatus { get; }
        string ReviewerName { get; }
        /// <summary>
        /// Both dates are nullable, so a plan row may lack either.
        /// </summary>
        DateTime? PlanDateTime { get; }
        DateTime? CreationDateTime { get; }
        DateTime? ReviewDateTime { get; }
        int ExternalSubtype { get; }
    }

    public class PlanDMA : IPlanDMA
    {
        public long ID { get; set; }
        public long ObjectID { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        public string Intent { get; set; }
        public int BrachyTreatmentType { get; set; }
        public int PlanType { get; set; }
        public int? ApprovalStatus { get; set; }
        public string ReviewerName { get; set; }
        public DateTime? PlanDateTime { get; set; }
        public DateTime? CreationDateTime { get; set; }
        public DateTime? ReviewDateTime { get; set; }
        public int ExternalSubtype { get; set; }
    }
}

/*
 * Plain holder for one plan row. PlanType, ExternalSubtype and BrachyTreatmentType are kept as
 * integers, which is the form NewBL_Plan.GetPlanType takes before casting them to its internal
 * enums in declared order.
 */
using System;

namespace NewBL
{
    public class Plan
    {
        public Plan()
        {
        }

        #region Properties
        public long ID { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        public string Intent { get; set; }
        public Int32 BrachyTreatmentType { get; set; }
        public Int32 PlanType { get; set; }
        public Int32? ApprovalStatus { get; set; }
        public String ReviewerName { get; set; }
        public DateTime? PlanDateTime { get; set; }
        public DateTime? CreationDateTime { get; set; }
        public DateTime? ReviewDateTime { get; set; }
        public Int32 ExternalSubtype { get; set; }
        #endregion
    }
}

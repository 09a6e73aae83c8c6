/*
 * Plan-level operations: structure set, dose and referenced-image checks, openability, plan type
 * mapping from integer codes, and collection of object IDs related to a plan. Void methods report
 * only through their callback. Task-returning ones may also take one.
 */
using DataModelAbstraction;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace NewBL
{
    public interface INewBL_Plan
    {
        void GetStructureSetAsync(long _planID, Action<StructureSet> _set_value);
        void HasStructureSetAsync(long _planID, Action<bool?> _set_value);
        NewBL_PlanType GetPlanType(int _type, int _external_sub_type, int _brachy_treatment_type);
        void HasAnyDoseAsync(long _planID, Action<bool> _set_value);
        void HasFullDoseAsync(long _planID, Action<bool> _set_value);
        void GetReferencedImagesStateAsync(long _planID, Action<NewBL_ReferencedImagesState> _set_value);
        void CanOpenPlanStateAsync(long _planID, Action<NewBL_CanOpenPlanState> _set_value);
        /// <summary>
        /// PartialDataModelPopulatorSupport calls this with ArtificialId, PlanGroup, no callback
        /// and _only_presentable set to true.
        /// </summary>
        Task<IEnumerable<long>> GetObjectIdsOfPlanRelatedObjectsAsync(long _planID, IdType _id_type, ItemType _item_type,
            Action<IEnumerable<long>> _set_value = null, bool _only_presentable = false);
        Task<IEnumerable<long>> GetPlanObjectIDsAsync(IEnumerable<long> _plan_ids, IdType _id_type);
        Task<IEnumerable<ApplicationSetup>> GetApplicationSetupsForPlanAsync(long _planID, Action<IList<ApplicationSetup>> _set_value);
        Task<IEnumerable<Beam>> GetBeamsForPlanAsync(long _planID, Action<IList<Beam>> _set_value = null);
        Task<bool> HasRTImageAsync(long _planID, Action<bool> _set_value = null);
        bool IsPlanCompleted(long _planID);
    }
}

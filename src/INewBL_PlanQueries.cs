/*
 * Synchronous plan queries that each take the data model explicitly. Several share names and
 * parameters with the async members of INewBL_Plan: referenced-image state, structure set check,
 * related object IDs, plan object IDs and openability.
 */
using DataModelAbstraction;
using System.Collections.Generic;
using System.Linq;

namespace NewBL
{
    public interface INewBL_PlanQueries
    {
        long? GetPlanObjectId(long _planId_bl, IdType _id_type, IDataModelAbstraction _data_model);
        IEnumerable<long> GetRTImageIDs(long _planID, IDataModelAbstraction _data_model);
        IEnumerable<long> GetObjectIdsOfPlanRelatedObjects(long _planID, IDataModelAbstraction _data_model, IdType _id_type, bool _only_presentable = false);
        NewBL_ReferencedImagesState GetReferencedImagesState(long _planID, IDataModelAbstraction _data_model);
        bool? HasStructureSet(long _planID, IDataModelAbstraction _data_model);
        IQueryable<long> GetDoseObjectIDsForPlan(long _planID, IDataModelAbstraction _data_model);
        bool HasPlanSummationDose(long _planID, IDataModelAbstraction _data_model);
        IQueryable<long> GetPlanBeamIds(long _planID, IDataModelAbstraction _data_model);
        IQueryable<long> GetBeamsWithUsableDose(long _planID, IDataModelAbstraction _data_model);
        /// <summary>
        /// The parameter is a plan object ID, not a plan ID.
        /// </summary>
        IQueryable<long> GetStructureSetIDs(long _plan_object_ID, IDataModelAbstraction _data_model);
        IEnumerable<long> GetPlanObjectIDs(IEnumerable<long> _plan_ids, IdType _id_type, IDataModelAbstraction _data_model);
        /// <summary>
        /// Takes a query of structure set object IDs, such as the output of GetStructureSetIDs, and
        /// yields loaded image IDs.
        /// </summary>
        IQueryable<long> GetLoadedImageIDs(IQueryable<long> _structure_set_object_ids, IDataModelAbstraction _data_model);
        NewBL_CanOpenPlanState CanOpenPlanState(long _planID, IDataModelAbstraction _data_model);
        /// <summary>
        /// Filters a given dose query rather than looking doses up by plan, so it can be combined
        /// with other queries.
        /// </summary>
        IQueryable<IDoseDMA> FilterUsableDoses(IQueryable<IDoseDMA> _doses);
    }
}

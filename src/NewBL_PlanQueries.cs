/*
 * Answers questions about treatment plans by building queries over a data model passed in on each
 * call. It reports whether a plan can be opened, which structure sets, images, doses, RT images
 * and beams belong to it, and whether its referenced images or structure sets are loaded or exist
 * only as stubs. Artificial IDs are classified by NewBL_PlanID as stub or not and converted to a
 * database ID, and GetPlanObjectId then turns a non-stub ID into the plan's object ID, which the
 * link tables are keyed on. Most results are deferred IQueryable queries, so they run only when
 * enumerated and need that data model still open then. For stub plans, the dose and RT image
 * lookups read separate stub link tables instead.
 */
using DataModelAbstraction;
using System.Collections.Generic;
using System.Linq;

namespace NewBL
{
    internal class NewBL_PlanQueries : INewBL_PlanQueries
    {
        public NewBL_PlanQueries()
        {
        }

        /// <summary>
        /// Checks plan, structure set and images in that order and returns at the first missing
        /// link. A stub ID or an ID with no plan row gives PLAN_NOT_AVAILABLE. A plan with no
        /// structure set gives PLAN_MISSING_STRUCTURESET, and structure sets that reference no
        /// loaded image give PLAN_MISSING_IMAGES. Stub-only referenced images do not count here,
        /// since only StrSetRefImages is read.
        /// </summary>
        public NewBL_CanOpenPlanState CanOpenPlanState(long _planID, IDataModelAbstraction _data_model)
        {
            long? plan_object_id = GetPlanObjectId(_planID, IdType.ArtificialId, _data_model);
            if (!plan_object_id.HasValue)
            {
                return NewBL_CanOpenPlanState.PLAN_NOT_AVAILABLE;
            }
            long planObjectID = plan_object_id.Value;
            IQueryable<long> structureSetIDs = GetStructureSetIDs(planObjectID, _data_model);
            if (structureSetIDs.Any() != true)
            {
                return NewBL_CanOpenPlanState.PLAN_MISSING_STRUCTURESET;
            }
            if (GetLoadedImageIDs(structureSetIDs, _data_model).Any() != true)
            {
                return NewBL_CanOpenPlanState.PLAN_MISSING_IMAGES;
            }
            return NewBL_CanOpenPlanState.PLAN_TO_OPEN;
        }

        /// <summary>
        /// For a stub ID the RT images come from the stub-plan link table, keyed by the converted
        /// database ID; otherwise they come from the plan link table, keyed by the plan's object
        /// ID. Returns null, not an empty sequence, when the ID is not a stub and no plan matches.
        /// </summary>
        public IEnumerable<long> GetRTImageIDs(long _planID, IDataModelAbstraction _data_model)
        {
            NewBL_PlanID plan_ids = new NewBL_PlanID();
            long? plan_object_ID = GetPlanObjectId(_planID, IdType.ArtificialId, _data_model);
            IEnumerable<long> rt_image_object_ids = null;
            if (plan_ids.IsStub(_planID))
            {
                long db_stub_plan_id = plan_ids.GetDbID(_planID);
                rt_image_object_ids = GetStubPlanRTImagesObjectIDs(db_stub_plan_id, IdType.ArtificialId, _data_model);
            }
            else if (plan_object_ID != null)
            {
                rt_image_object_ids = GetRTImageObjectIDs(plan_object_ID.Value, _data_model);
            }
            return rt_image_object_ids;
        }

        /// <summary>
        /// OriginalId input (stored plan IDs) is used as given; any other ID type is converted to a
        /// database ID first.
        /// The result is the object IDs of the plans whose ID matches, with duplicates in the input
        /// collapsed by the set and Distinct.
        /// </summary>
        public IEnumerable<long> GetPlanObjectIDs(IEnumerable<long> _planIDs, IdType _id_type, IDataModelAbstraction _data_model)
        {
            HashSet<long> db_plan_ids = new HashSet<long>();
            if (_id_type == IdType.OriginalId)
            {
                db_plan_ids.UnionWith(_planIDs);
            }
            else
            {
                NewBL_PlanID plan_id_covertor = new NewBL_PlanID();
                foreach (long plan_id in _planIDs)
                {
                    long db_plan_id = plan_id_covertor.GetDbID(plan_id);
                    db_plan_ids.Add(db_plan_id);
                }
            }
            // The join is on plan.ID, so the stored plan IDs are matched and their object IDs
            // returned.
            return _data_model.Plans.Join(db_plan_ids, plan => plan.ID, plan_id => plan_id, (plan, plan_id) => plan.ObjectID).Distinct();
        }

        /// <summary>
        /// Matches RTImagePlans.PlanID against the plan's object ID, not its database ID. The query
        /// is deferred and repeats an image ID if the link table lists it more than once.
        /// </summary>
        internal IQueryable<long> GetRTImageObjectIDs(long _plan_object_ID, IDataModelAbstraction _data_model)
        {
            return (from rtimage_plan in _data_model.RTImagePlans
                    where rtimage_plan.PlanID == _plan_object_ID
                    select rtimage_plan.RTImageID);
        }

        /// <summary>
        /// Only PLAN is read in this class, by GetPlanSummationDoses, which compares its integer
        /// value with each dose's DoseSummationType.
        /// </summary>
        enum SummationType
        {
            UNDEFINED=0,
            UNKNOWN=1,
            PLAN=2,
            MULTI_PLAN=3,
            FRACTION=4,
            BEAM=5,
            BRACHY=6,
            FRACTION_SESSION=7,
            BEAM_SESSION=8,
            BRACHY_SESSION=9,
            CONTROL_POINT=10,
            RECORD=11
        }

        /// <summary>
        /// Expects the stub plan's database ID as NewBL_PlanID.GetDbID produces it, matched against
        /// the StubPlanID column.
        /// </summary>
        private IQueryable<long> GetStubPlanRTImagesObjectIDs(long _stub_plan_ID, IdType _id_type, IDataModelAbstraction _data_model)
        {
            return (from rtimage_plan in _data_model.RTImageStubPlans
                    where rtimage_plan.StubPlanID == _stub_plan_ID
                    select rtimage_plan.RTImageID);
        }

        /// <summary>
        /// Gathers the plan's own object ID together with its structure sets, the loaded images
        /// they reference, its doses and its RT images into one set, so an object reached by two
        /// paths appears once. With _only_presentable, the doses are first narrowed by
        /// FilterUsableDoses. An ID that resolves to no plan, including a stub when _id_type is
        /// ArtificialId, yields an empty set rather than null.
        /// </summary>
        public IEnumerable<long> GetObjectIdsOfPlanRelatedObjects(long _planID, IDataModelAbstraction _data_model, IdType _id_type, bool _only_presentable = false)
        {
            long? plan_object_id = GetPlanObjectId(_planID, _id_type, _data_model);
            HashSet<long> identifiers = null;
            if (plan_object_id.HasValue)
            {
                IQueryable<long> structure_set_identifiers = GetStructureSetIDs(plan_object_id.Value, _data_model);
                IQueryable<long> image_series_identifiers = GetLoadedImageIDs(structure_set_identifiers, _data_model);
                IQueryable<long> dose_object_identifiers = GetDoseObjectIDs(plan_object_id.Value, _data_model);
                IQueryable<long> rtimage_object_identifiers = GetRTImageObjectIDs(plan_object_id.Value, _data_model);
                if (_only_presentable == true)
                {
                    dose_object_identifiers = GetUsableDoseObjectIds(dose_object_identifiers, _data_model);
                }
                // UnionWith enumerates each deferred query while the data model is still in use,
                // so the returned set holds plain IDs that do not depend on it.
                identifiers = new HashSet<long>() { (long)plan_object_id };
                identifiers.UnionWith(structure_set_identifiers);
                identifiers.UnionWith(image_series_identifiers);
                identifiers.UnionWith(dose_object_identifiers);
                identifiers.UnionWith(rtimage_object_identifiers);
            }
            else
            {
                identifiers = new HashSet<long>();
            }
            return identifiers;
        }

        /// <summary>
        /// Chains the dose lookup, the usable-dose filter and the PLAN summation filter into one
        /// deferred query and runs it only at Any. A plan whose only PLAN doses have a 1×N grid or
        /// zero frames therefore reports false.
        /// </summary>
        public bool HasPlanSummationDose(long _planID, IDataModelAbstraction _data_model)
        {
            var doses_of_plan = GetDoses(_planID, _data_model);
            var usable_doses = FilterUsableDoses(doses_of_plan);
            var plan_summation_doses = GetPlanSummationDoses(usable_doses);
            return plan_summation_doses.Any();
        }

        /// <summary>
        /// Joins on the structure set ID and yields one image ID per link row with no Distinct, so
        /// an image referenced by two of the given structure sets appears twice. Only loaded images
        /// are covered; stub images are in StrSetRefStubImages.
        /// </summary>
        public IQueryable<long> GetLoadedImageIDs(IQueryable<long> _structure_set_object_ids, IDataModelAbstraction _data_model)
        {
            IQueryable<long> image_object_ids = _data_model.StrSetRefImages.Join(_structure_set_object_ids, strset_image => strset_image.StructureSetID, structure_se_objectId => structure_se_objectId, (strset_image, structure_se_objectId) => strset_image.ImageID);
            return image_object_ids;
        }

        /// <summary>
        /// Compares loaded references from StrSetRefImages with stub references from
        /// StrSetRefStubImages across all the plan's structure sets. Both kinds give
        /// NOT_ALL_REFERENCED_IMAGES_LOADED, and only loaded ones give
        /// ALL_REFERENCED_IMAGES_LOADED. Only stubs give ANY_REFERENCED_IMAGE_LOADED, while no
        /// structure set or no reference at all gives NOT_REFERENCED_IMAGES.
        /// </summary>
        public NewBL_ReferencedImagesState GetReferencedImagesState(long _planID, IDataModelAbstraction _data_model)
        {
            IQueryable<long> structure_set_ids_of_plan = GetStructureSetObjectIDsForPlan(_planID, _data_model);
            if (structure_set_ids_of_plan.Any() == false)
            {
                return NewBL_ReferencedImagesState.NOT_REFERENCED_IMAGES;
            }
            IQueryable<long> image_ids_of_plan = GetLoadedImageIDs(structure_set_ids_of_plan.AsQueryable(), _data_model);
            IQueryable<string> stub_image_ids_of_plan = (_data_model.StrSetRefStubImages.Join(structure_set_ids_of_plan, strset_stub_image => strset_stub_image.StructureSetID, structure_set_objectId => structure_set_objectId, (strset_stub_image, structure_set_objectId) => new { strset_stub_image, structure_set_objectId })).Join(_data_model.StubImages, stub_image_ref => stub_image_ref.strset_stub_image.StubImageID, stub_image => stub_image.ID, (stub_image_ref, stub_image) => stub_image.SOPInstanceUID);
            bool has_loaded_ref_image = image_ids_of_plan.Any();
            bool has_unloaded_ref_image = stub_image_ids_of_plan.Any();
            NewBL_ReferencedImagesState state = NewBL_ReferencedImagesState.NOT_REFERENCED_IMAGES;
            if (has_loaded_ref_image == true)
            {
                if (has_unloaded_ref_image == false)
                {
                    state = NewBL_ReferencedImagesState.ALL_REFERENCED_IMAGES_LOADED;
                }
                else
                {
                    state = NewBL_ReferencedImagesState.NOT_ALL_REFERENCED_IMAGES_LOADED;
                }
            }
            else
            {
                if (has_unloaded_ref_image == true)
                {
                    state = NewBL_ReferencedImagesState.ANY_REFERENCED_IMAGE_LOADED;
                }
                else
                {
                    state = NewBL_ReferencedImagesState.NOT_REFERENCED_IMAGES;
                }
            }
            return state;
        }

        /// <summary>
        /// Returns true when at least one loaded structure set is linked and false when only stub
        /// structure sets are linked. Returns null when there are neither, or when the ID resolves
        /// to no plan, because both lookups then return empty queries.
        /// </summary>
        public bool? HasStructureSet(long _planID, IDataModelAbstraction _data_model)
        {
            IQueryable<long> loaded_structure_set_ids_of_plan = GetStructureSetObjectIDsForPlan(_planID, _data_model);
            IQueryable<long> unloaded_structure_set_ids_of_plan = GetStructureSetStubIDsForPlan(_planID, _data_model);
            if (loaded_structure_set_ids_of_plan.Any())
            {
                return true;
            }
            else
            {
                if (unloaded_structure_set_ids_of_plan.Any())
                {
                    return false;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns an empty in-memory query for a stub or unknown plan, so callers can call Any or
        /// enumerate without a null check.
        /// </summary>
        internal IQueryable<long> GetStructureSetObjectIDsForPlan(long _planID, IDataModelAbstraction _data_model)
        {
            long? plan_object_id = GetPlanObjectId(_planID, IdType.ArtificialId, _data_model);
            if (plan_object_id != null)
            {
                long plan_objectID = plan_object_id.Value;
                return GetStructureSetIDs(plan_objectID, _data_model);    
            }
            return new List<long>().AsQueryable();
        }

        public IQueryable<long> GetStructureSetIDs(long _plan_object_ID, IDataModelAbstraction _data_model)
        {
            return (from plan_strucutre_set in _data_model.PlanStrSets
                    where plan_strucutre_set.PlanID == _plan_object_ID
                    select plan_strucutre_set.StructureSetID);
        }

        /// <summary>
        /// Resolves the plan like GetStructureSetObjectIDsForPlan but reads PlanStubStrSets, so it
        /// lists the structure sets a loaded plan knows only as stubs.
        /// </summary>
        internal IQueryable<long> GetStructureSetStubIDsForPlan(long _planID, IDataModelAbstraction _data_model)
        {
            long? plan_object_id = GetPlanObjectId(_planID, IdType.ArtificialId, _data_model);
            if (plan_object_id != null)
            {
                long plan_objectID = plan_object_id.Value;
                return (from plan_strucutre_set in _data_model.PlanStubStrSets
                        where plan_strucutre_set.PlanID == plan_objectID
                        select plan_strucutre_set.StubStructureSetID);
            }
            return new List<long>().AsQueryable();
        }

        /// <summary>
        /// Returns an empty query when the ID is not a stub and no plan matches it, so GetDoses
        /// and the other callers find no dose.
        /// </summary>
        public IQueryable<long> GetDoseObjectIDsForPlan(long _planID, IDataModelAbstraction _data_model)
        {
            IQueryable<long> dose_ids = new List<long>().AsQueryable();
            NewBL_PlanID conv = new NewBL_PlanID();
            if (conv.IsStub(_planID))
            {
                long db_stub_plan_id = conv.GetDbID(_planID);
                dose_ids = GetStubPlanDoseObjectIDs(db_stub_plan_id, IdType.ArtificialId, _data_model);
            }
            else
            {
                long? plan_object_ID = GetPlanObjectId(_planID, IdType.ArtificialId, _data_model);
                if (plan_object_ID != null)
                {
                    dose_ids = GetDoseObjectIDs(plan_object_ID.Value, _data_model);
                }
            }
            return dose_ids;
        }

        internal IQueryable<long> GetDoseObjectIDs(long _plan_object_ID, IDataModelAbstraction _data_model)
        {
            return (from dose_plan in _data_model.DosePlans
                    where dose_plan.PlanID == _plan_object_ID
                    select dose_plan.DoseID);
        }

        private IQueryable<long> GetStubPlanDoseObjectIDs(long _stub_plan_ID, IdType _id_type, IDataModelAbstraction _data_model)
        {
            return (from dose_plan in _data_model.DoseStubPlans
                    where dose_plan.StubPlanID == _stub_plan_ID
                    select dose_plan.DoseID);
        }
        /// <summary>
        /// Joins dose rows on ObjectID with the plan's dose IDs, whether the plan is a stub or not,
        /// and stays deferred until enumerated.
        /// </summary>
        internal IQueryable<IDoseDMA> GetDoses(long _planID, IDataModelAbstraction _data_model) 
        {
            IQueryable<long> dose_object_ids = GetDoseObjectIDsForPlan(_planID, _data_model);
            IQueryable<IDoseDMA> doses = _data_model.Doses.Join(dose_object_ids,
                dose => dose.ObjectID,
                object_id => object_id,
                (dose, object_id) => dose);
            return doses;
        }
        internal IQueryable<IDoseDMA> GetPlanSummationDoses(IQueryable<IDoseDMA> _doses)
        {
            int plan_summation = (int)SummationType.PLAN;
            var only_plan_summation_doses = from dose in _doses
                                            where dose.DoseSummationType == plan_summation
                                            select dose;
            return only_plan_summation_doses;
        }

        /// <summary>
        /// For ArtificialId the ID is classified first: a stub returns null at once without
        /// querying, and any other ID is converted to its database ID. Other ID types are looked up
        /// as given. The result is the ObjectID of the first plan whose ID matches, or null when
        /// none does.
        /// </summary>
        public long? GetPlanObjectId(long _plan_id, IdType _id_type, IDataModelAbstraction _data_model)
        {
            long db_plan_id = _plan_id;
            if (_id_type == IdType.ArtificialId)
            {
                NewBL_PlanID conv_plan_id = new NewBL_PlanID();
                if (conv_plan_id.IsStub(_plan_id))
                {
                    return default(long?);
                }
                else
                {
                    db_plan_id = conv_plan_id.GetDbID(_plan_id);
                }
            }
            IQueryable<long> plan_object_ids = from plan in _data_model.Plans
                                               where plan.ID == db_plan_id
                                               select plan.ObjectID;
            if (plan_object_ids.Any())
            {
                return plan_object_ids.First();
            }
            else
            {
                return default(long?);
            }
        }

        /// <summary>
        /// Returns the stub plan's database ID for a stub artificial ID and null for any other ID,
        /// without touching a data model.
        /// </summary>
        internal long? GetStubPlanId(long _planId_bl)
        {
            NewBL_PlanID plan_ids = new NewBL_PlanID();
            if (plan_ids.IsStub(_planId_bl))
            {
                return plan_ids.GetDbID(_planId_bl);
            }
            return default(long?);
        }

        /// <summary>
        /// Beams are matched on PlanObjectID, so a stub or unknown plan gives an empty in-memory
        /// query.
        /// </summary>
        public IQueryable<long> GetPlanBeamIds(long _planID, IDataModelAbstraction _data_model)
        {
            long? plan_object_id = GetPlanObjectId(_planID, IdType.ArtificialId, _data_model);
            if (plan_object_id != null)
            {
                long plan_objectID = plan_object_id.Value;
                return from beam in _data_model.Beams where beam.PlanObjectID == plan_objectID select beam.ID;
            }
            return new List<long>().AsQueryable();
        }

        /// <summary>
        /// Goes from the plan to its dose IDs, stub or not, keeps the doses that pass
        /// FilterUsableDoses, then maps them to beams through DoseBeams. Distinct removes a beam
        /// listed under several usable doses.
        /// </summary>
        public IQueryable<long> GetBeamsWithUsableDose(long _planID, IDataModelAbstraction _data_model)
        {
            IQueryable<long> dose_object_ids = GetDoseObjectIDsForPlan(_planID, _data_model);
            IQueryable<long> usable_dose_object_ids = GetUsableDoseObjectIds(dose_object_ids, _data_model);
            return _data_model.DoseBeams.Join(usable_dose_object_ids, dose_beam => dose_beam.DoseID, dose_id => dose_id, (dose_beam, dose_id) => dose_beam.BeamID).Distinct();
        }

        /// <summary>
        /// Joins the IDs back to dose rows because the usability test needs their grid sizes, then
        /// projects back to ObjectID. IDs with no dose row drop out.
        /// </summary>
        internal IQueryable<long> GetUsableDoseObjectIds(IQueryable<long> _dose_object_ids, IDataModelAbstraction _data_model)
        {
            var doses_of_objects = from dose in _data_model.Doses
                                   join dose_objectId in _dose_object_ids on dose.ObjectID equals dose_objectId
                                   select dose;
            IQueryable<long> usable_dose_object_ids = from dose in FilterUsableDoses(doses_of_objects) select dose.ObjectID;
            return usable_dose_object_ids;
        }
        /// <summary>
        /// A dose counts as usable only with at least two columns, at least two rows and at least
        /// one frame. For example, 2×2×1 passes, while 1×100×5 and 10×10×0 are dropped.
        /// </summary>
        public IQueryable<IDoseDMA> FilterUsableDoses(IQueryable<IDoseDMA> _doses)
        {
            var filtered_doses = from dose in _doses
                                 where dose.Columns > 1 && dose.Rows > 1 && dose.NumberOfFrames > 0
                                 select dose;
            return filtered_doses;
        }
    }
}

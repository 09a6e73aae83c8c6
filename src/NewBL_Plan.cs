/*
 * Answers questions about one plan: whether it has RT images, which objects relate to it, whether
 * it can be opened, its structure set, doses, application setups and beams. It also maps stored
 * plan type codes to NewBL_PlanType. Each async method takes a new data model from the injected
 * factory inside Task.Run, queries it through INewBL_PlanQueries or direct LINQ, and turns the
 * answer into plain values before the using block disposes the model. It then passes the result to
 * the callback and, for Task-returning methods, returns it. Calls share no state beyond the two
 * injected dependencies, so they can run independently.
 */
using DataModelAbstraction;
using Log;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NewBL
{
    public class NewBL_Plan : INewBL_Plan
    {
        /// <summary>
        /// Every database-backed method needs both dependencies. The factory must hand out a fresh
        /// model on each call, because each method disposes the model it receives.
        /// </summary>
        public NewBL_Plan(Func<IDataModelAbstraction> _get_new_datamodel, INewBL_PlanQueries _plan_queries)
        {
            GetNewDataModel = _get_new_datamodel;
            PlanQueries     = _plan_queries;
        }

        /// <summary>
        /// Leaves PlanQueries and GetNewDataModel unset. Only GetPlanType and IsPlanCompleted run
        /// without them, so any method that queries needs the other constructor.
        /// </summary>
        public NewBL_Plan()
        {
        }

        #region Public functions

        /// <summary>
        /// Check if exists rt image for plan.
        /// </summary>
        /// <param name="_planID">Plan object id.</param>
        public async Task<bool> HasRTImageAsync(long _planID, Action<bool> _set_value = null)
        {
            bool has_rt_image = false;

            await Task.Run(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    // Any() runs the query while the data model is still open. Keeping the
                    // IQueryable and evaluating it later would run it against a disposed model.
                    has_rt_image = PlanQueries.GetRTImageIDs(_planID, data_model).Any();
                }
            });

            // Runs after the await, on the context captured at the call if there is one. It also
            // runs before the returned task completes, so a caller that both awaits and passes a
            // callback sees the callback first.
            _set_value?.Invoke(has_rt_image);

            return has_rt_image;
        }

        /// <summary>
        /// Gets list of object ids for related objects for plan.
        /// </summary>
        /// <param name="_planID">Plan id.</param>
        /// <param name="_id_type">Id type.</param>
        /// <param name="_item_type">Item type.</param>
        public async Task<IEnumerable<long>> GetObjectIdsOfPlanRelatedObjectsAsync(long _planID, IdType _id_type, ItemType _item_type, Action<IEnumerable<long>> _set_value = null, bool _only_presentable = false)
        {
            // The set merges duplicates between sources. For example, dose ids {5, 7} and RT image
            // ids {7, 9} give {5, 7, 9}.
            HashSet<long> related_object_ids = new HashSet<long>();

            await Task.Run(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    // Any other item type leaves the set empty. _id_type and _only_presentable
                    // only affect the PlanGroup branch.
                    if (_item_type == ItemType.PlanGroup)
                    {
                        related_object_ids.UnionWith(PlanQueries.GetObjectIdsOfPlanRelatedObjects(_planID, data_model, _id_type, _only_presentable));
                    }
                    else if (_item_type == ItemType.StubPlanGroup)
                    {
                        related_object_ids.UnionWith(PlanQueries.GetDoseObjectIDsForPlan(_planID, data_model));
                        related_object_ids.UnionWith(PlanQueries.GetRTImageIDs(_planID, data_model));
                    }
                }
            });

            // The callback receives the same set instance that is returned.
            _set_value?.Invoke(related_object_ids);

            return related_object_ids;
        }

        public async Task<IEnumerable<long>> GetPlanObjectIDsAsync(IEnumerable<long> _plan_ids, IdType _id_type)
        {
            IEnumerable<long> related_object_ids = null;

            await Task.Run(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    // ToList forces the query to run inside the using block, so the returned ids
                    // don't depend on the disposed model.
                    related_object_ids = PlanQueries.GetPlanObjectIDs(_plan_ids, _id_type, data_model).ToList();
                }
            });

            return related_object_ids;
        }

        /// <summary>
        /// Determines state of plan for opening.
        /// </summary>
        /// <param name="_planID">Object ID of plan.</param>
        /// <param name="_set_value">Callback for information.</param>
        public async void CanOpenPlanStateAsync(long _planID, Action<NewBL_CanOpenPlanState> _set_value)
        {
            // The method returns void, so callers cannot await it. The result arrives only through
            // _set_value, which is invoked without a null check and so must be supplied.
            NewBL_CanOpenPlanState state = NewBL_CanOpenPlanState.PLAN_NOT_AVAILABLE;

            await Task.Run(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    state = PlanQueries.CanOpenPlanState(_planID, data_model);
                }
            });

            _set_value(state);
        }

        public async void GetReferencedImagesStateAsync(long _planID, Action<NewBL_ReferencedImagesState> _set_value)
        {
            // Same pattern as CanOpenPlanStateAsync. The callback is required and receives
            // whatever GetReferencedImagesState returns.
            NewBL_ReferencedImagesState state = NewBL_ReferencedImagesState.NOT_REFERENCED_IMAGES;

            await Task.Run(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    state = PlanQueries.GetReferencedImagesState(_planID, data_model);
                }
            });

            _set_value(state);
        }

        /// <summary>
        /// Check if plan has set structure set.
        /// </summary>
        /// <param name="_planID">ID of plan.</param>
        /// <param name="_set_value">Has structure set plan.</param>
        public async void HasStructureSetAsync(long _planID, Action<bool?> _set_value)
        {
            // Nullable because HasStructureSet itself returns bool?, and the callback passes that
            // value through unchanged.
            bool? has_structure_set = null;

            await Task.Run(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    has_structure_set = PlanQueries.HasStructureSet(_planID, data_model);
                }
            });

            _set_value(has_structure_set);
        }

        /// <summary>
        /// Returns planned structure set 
        /// </summary>
        /// <param name="_planID">ID of plan for wich structure set will be returned.</param>
        /// <param name="_set_value">Callback method.</param>
        public async void GetStructureSetAsync(long _planID, Action<StructureSet> _set_value)
        {
            StructureSet new_structureset = null;

            await Task.Run(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    // Stub plans skip every query, so the callback receives null for them.
                    NewBL_PlanID plan_id = new NewBL_PlanID();

                    if (!plan_id.IsStub(_planID))
                    {
                        // Converts the incoming artificial id to the plan object id, because the
                        // PlanStrSets link is keyed by object id.
                        long? plan_objectID = PlanQueries.GetPlanObjectId(_planID, IdType.ArtificialId, data_model);
                        IQueryable<IPlanStrSetDMA>  plan_strset = data_model.PlanStrSets;
                        IQueryable<IStructureSetDMA> structure_sets = data_model.StructureSets;

                        // Pairs each plan-to-structure-set link with its structure set on
                        // StructureSetID = ObjectID, keeps the links for this plan and takes the
                        // first match. At most one structure set is returned.
                        IStructureSetDMA dbmodel_structure_set =
                              plan_strset.Join(structure_sets,
                                                plan_strucutre_set => plan_strucutre_set.StructureSetID,
                                                structure_set => structure_set.ObjectID,
                                                (plan_strucutre_set, structure_set) => new { plan_strucutre_set, structure_set })
                                          .Where(h => (h.plan_strucutre_set.PlanID == plan_objectID))
                                          .Select(h => h.structure_set).FirstOrDefault();

                        if (dbmodel_structure_set != null)
                        {
                            // The fields are copied into a plain StructureSet while the model is
                            // open, so the callback never touches the disposed data model.
                            new_structureset = new StructureSet
                            {
                                CreationDateTime = dbmodel_structure_set.CreationDateTime,
                                Description = dbmodel_structure_set.Description,
                                ID = dbmodel_structure_set.ID,
                                Name = dbmodel_structure_set.Name,
                                ObjectID = dbmodel_structure_set.ObjectID,
                                StructureSetCreationDateTime = dbmodel_structure_set.StructureSetCreationDateTime
                            };
                        }
                    }
                }
            });

            _set_value(new_structureset);
        }

        /// <summary>
        /// Finds out if plan is not IHE stub plan.
        /// </summary>
        /// <param name="_planID">Plan id.</param>
        public bool IsPlanCompleted(long _planID)
        {
            // No database access. The answer depends only on NewBL_PlanID.IsStub.
            NewBL_PlanID plan_id = new NewBL_PlanID();

            return !plan_id.IsStub(_planID);
        }

        /// <summary>
        /// Check if plan has any dose.
        /// </summary>
        /// <param name="_planID">ID of plan.</param>
        /// <param name="_set_value">Has any dose plan.</param>
        public async void HasAnyDoseAsync(long _planID, Action<bool> _set_value)
        {
            bool has_any_dose = false;

            await Task.Run(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    IQueryable<long> dose_object_ids = PlanQueries.GetDoseObjectIDsForPlan(_planID, data_model);
                    // Any() evaluates the dose query before the using block disposes the model.
                    has_any_dose = dose_object_ids.Any();
                }
            });

            _set_value(has_any_dose);
        }

        /// <summary>
        /// Determines whether specified plan has full dose.
        /// </summary>
        /// <param name="_planID">Id of plan.</param>
        /// <param name="_set_value">Has full dose.</param>
        public async void HasFullDoseAsync(long _planID, Action<bool> _set_value)
        {
            bool has_full_dose = false;

            await Task.Run(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
				    // A summation dose alone counts as full dose, and the per-beam comparison
				    // below runs only when there is none.
				    has_full_dose = PlanQueries.HasPlanSummationDose(_planID, data_model);
                    if (!has_full_dose)
				    { 
					    // Both queries are deferred and run only when Any() and Count() are called
					    // below, still inside the using block.
					    IQueryable<long> plan_beam_ids      = PlanQueries.GetPlanBeamIds(_planID, data_model);
					    IQueryable<long> beams_with_dose    = PlanQueries.GetBeamsWithUsableDose(_planID, data_model);

					    // The join keeps a plan beam id once for each matching entry in
					    // beams_with_dose, so only beams of this plan that have usable dose
					    // remain.
					    IQueryable<long> beams_with_dose_id = plan_beam_ids.Join(beams_with_dose,
								                                                         beam_id => beam_id,
								                                                         beam_with_dose_id => beam_with_dose_id,
								                                                         (beam_id, beam_with_dose_id) => beam_id);

					    // Full means every beam has a usable dose, e.g. 3 beams and 3 matches
					    // gives true, 3 and 2 gives false. A plan with no beams gives false. The
					    // beams with dose are distinct, so a beam with several doses counts once.
					    has_full_dose = plan_beam_ids.Any() ? plan_beam_ids.Count() == beams_with_dose_id.Count() : false;
				    }

                }
            });

            _set_value(has_full_dose);
        }

        /// <summary>
        /// Returns application setups for plan.
        /// </summary>
        /// <param name="_planID">ID of plan for which application setup list will be returned.</param>
        /// <param name="_set_value">Callback method.</param>
        public async Task<IEnumerable<ApplicationSetup>> GetApplicationSetupsForPlanAsync(long _planID, Action<IList<ApplicationSetup>> _set_value)
        {
            // Created outside the lambda, so a plan that cannot be resolved still yields an empty
            // list rather than null.
            IList<ApplicationSetup> application_setups = new List<ApplicationSetup>();

            await Task.Run(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    long? plan_objectID = PlanQueries.GetPlanObjectId(_planID, IdType.ArtificialId, data_model);

                    if (!plan_objectID.HasValue)
                    {
                        // Leaves only the lambda. The callback and the return below still run,
                        // with the empty list.
                        return;
                    }

                    // Each matching setup is copied into an ApplicationSetup inside the using
                    // block, so the list stays valid after the model is disposed.
                    foreach (IApplicationSetupDMA application_setup in data_model.ApplicationSetups.Where(application_setup => application_setup.PlanObjectID == plan_objectID))
                    {
                        ApplicationSetup application_setup_to_added = new ApplicationSetup
                        {
                            ApplicationSetupName = application_setup.ApplicationSetupName,
                            ApplicationSetupNumber = application_setup.ApplicationSetupNumber,
                            ApplicationSetupType = application_setup.ApplicationSetupType,
                            ID = application_setup.ID,
                            PlanObjectID = application_setup.PlanObjectID
                        };

                        application_setups.Add(application_setup_to_added);
                    }
                }
            });

            // The callback and the return value share one list instance.
            _set_value?.Invoke(application_setups);

            return application_setups;
        }


        /// <summary>
        /// Returns beams for specified plan.
        /// </summary>
        /// <param name="_planID">ID of plan for which application setup list will be returned.</param>
        /// <param name="_set_value">Callback method.</param>
        public async Task<IEnumerable<Beam>> GetBeamsForPlanAsync(long _planID, Action<IList<Beam>> _set_value)
        {
            // Starts empty, so an unresolved plan id gives an empty result instead of null.
            IList<Beam> beams = new List<Beam>();

            await Task.Run(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    long? plan_objectID = PlanQueries.GetPlanObjectId(_planID, IdType.ArtificialId, data_model);

                    if (!plan_objectID.HasValue)
                    {
                        return;
                    }

                    // Each beam of the plan triggers two further Any() checks. For example, a plan
                    // with 4 beams gives 4 Beam objects and 8 extra queries.
                    foreach (IBeamDMA beam_dma in data_model.Beams.Where(beam => beam.PlanObjectID == plan_objectID))
                    {

                        // Selects the doses linked to this beam through DoseBeams.
                        // FilterUsableDoses then decides which count, so HasDose is false when
                        // links exist but none of the doses is usable.
                        IQueryable<IDoseDMA> doses = data_model.Doses.Join(data_model.DoseBeams.Where(dose_to_beam => (dose_to_beam.BeamID == beam_dma.ID))
                                                                                                .Select(dose_to_beam => dose_to_beam.DoseID),
                                                                              dose => dose.ObjectID,
                                                                              dose_id => dose_id,
                                                                              (dose, dose_id) => dose);
                        bool has_any_dose = PlanQueries.FilterUsableDoses(doses).Any();


                        // HasRTImage is true as soon as one RTImageBeams link exists for the beam.
                        bool has_any_rtimage = data_model.RTImageBeams.Where(rtimage_to_beam => rtimage_to_beam.BeamID == beam_dma.ID).
                                                                       Any();

                        // plan_objectID.Value cannot throw here because of the HasValue return
                        // above.
                        Beam beam = new Beam
                        {
                            BeamTechniqueType = beam_dma.BeamTechniqueType,
                            Description       = beam_dma.Description,
                            DicomBeamType     = beam_dma.DicomBeamType,
                            Name              = beam_dma.Name,
                            Number            = beam_dma.Number,
                            RadiationType     = beam_dma.RadiationType,
                            PlanObjectID      = plan_objectID.Value,
                            ID                = beam_dma.ID,
                            HasDose           = has_any_dose,
                            HasRTImage        = has_any_rtimage
                        };

                        beams.Add(beam);
                    }
                }
            });

            _set_value?.Invoke(beams);

            return beams;
        }

        /// <summary>
        /// Casts the stored integers to the internal enums by numeric value, in declared order. For
        /// example, (2, 5, 0) is EXTERNAL with PHOTON and gives EXTERNAL_PHOTON, and (3, 0, 3) is
        /// BRACHY with HDR and gives BRACHY_HDR.
        /// </summary>
        public NewBL_PlanType GetPlanType(Int32 _type, Int32 _external_sub_type, Int32 _brachy_treatment_type)
        {
            // Enum casts don't check range, so a number such as 9 becomes an unnamed value and
            // falls through to the default branches of the mapping.
            PlanTypeBL             type                   = (PlanTypeBL) _type;
            ExternalSubtypeBL      external_subtype       = (ExternalSubtypeBL)_external_sub_type;
            BrachyTreatmentTypeBL  brachy_treatment_type  = (BrachyTreatmentTypeBL)_brachy_treatment_type;

            return GetPlanType(type, external_subtype, brachy_treatment_type);
        }
        #endregion

        #region Private methods

        #region Properties      

        /// <summary>
        /// Set only by the constructor that takes dependencies, and read by every query method.
        /// </summary>
        private INewBL_PlanQueries         PlanQueries         { get; }

        /// <summary>
        /// Each call must return a new data model. The caller owns it and disposes it at the end of
        /// its using block.
        /// </summary>
        private Func<IDataModelAbstraction> GetNewDataModel    { get; }

        #endregion

        /// <summary>
        /// The main type selects the branch, and only the subtype matching that branch is read. For
        /// example, a BRACHY plan ignores _external_sub_type entirely.
        /// </summary>
        internal NewBL_PlanType GetPlanType(PlanTypeBL _type, ExternalSubtypeBL _external_sub_type, BrachyTreatmentTypeBL _brachy_treatment_type)
        {
            NewBL_PlanType plan_type = NewBL_PlanType.UNDEFINED;

            // UNDEFINED and every type other than EXTERNAL or BRACHY (including UNKNOWN and
            // out-of-range values) give a plan type without a subtype.
            if (_type == PlanTypeBL.UNDEFINED)
            {
                plan_type = NewBL_PlanType.UNDEFINED;
            }
            else if (_type == PlanTypeBL.EXTERNAL)
            {
                // The subtypes UNDEFINED, UNKNOWN and any unnamed value fall to the default and
                // give plain EXTERNAL.
                switch (_external_sub_type)
                {
                    case ExternalSubtypeBL.ELECTRON:
                        plan_type = NewBL_PlanType.EXTERNAL_ELECTRON; break;

                    case ExternalSubtypeBL.NEUTRON:
                        plan_type = NewBL_PlanType.EXTERNAL_NEUTRON; break;

                    case ExternalSubtypeBL.PHOTON:
                        plan_type = NewBL_PlanType.EXTERNAL_PHOTON; break;

                    case ExternalSubtypeBL.PROTON:
                        plan_type = NewBL_PlanType.EXTERNAL_PROTON; break;

                    case ExternalSubtypeBL.PHOTON_ELETRON:
                        plan_type = NewBL_PlanType.EXTERNAL_PHOTON_ELECTRON; break;

                    default:
                        plan_type = NewBL_PlanType.EXTERNAL; break;

                }
            }
            else if (_type == PlanTypeBL.BRACHY)
            {
                // The treatment types UNDEFINED, UNKNOWN and any unnamed value fall to the default
                // and give plain BRACHY.
                switch (_brachy_treatment_type)
                {
                    case BrachyTreatmentTypeBL.HDR:
                        plan_type = NewBL_PlanType.BRACHY_HDR; break;

                    case BrachyTreatmentTypeBL.LDR:
                        plan_type = NewBL_PlanType.BRACHY_LDR; break;

                    case BrachyTreatmentTypeBL.MANUAL:
                        plan_type = NewBL_PlanType.BRACHY_MANUAL; break;

                    case BrachyTreatmentTypeBL.MDR:
                        plan_type = NewBL_PlanType.BRACHY_MDR; break;

                    case BrachyTreatmentTypeBL.PDR:
                        plan_type = NewBL_PlanType.BRACHY_PDR; break;

                    default:
                        plan_type = NewBL_PlanType.BRACHY; break;

                }
            }
            else
            {
                // Reached for PlanTypeBL.UNKNOWN and for any number outside 0 to 3.
                plan_type = NewBL_PlanType.UNKNOWN;
            }

            return plan_type;
        }

        /// <summary>
        /// Values are numbered from 0 in declared order (UNDEFINED 0 to BRACHY 3). The int overload
        /// of GetPlanType relies on this, so reordering members changes how stored numbers map.
        /// </summary>
        internal enum PlanTypeBL
        {
            UNDEFINED,
            UNKNOWN,
            EXTERNAL,
            BRACHY
        }

        /// <summary>
        /// Numbered 0 to 6 in declared order, as read by the int overload. PHOTON_ELETRON (6) maps
        /// to EXTERNAL_PHOTON_ELECTRON.
        /// </summary>
        internal enum ExternalSubtypeBL
        {
            UNDEFINED,
            UNKNOWN,
            PROTON,
            ELECTRON,
            NEUTRON,
            PHOTON,
            PHOTON_ELETRON
        }

        /// <summary>
        /// Numbered 0 to 6 in declared order, from UNDEFINED to PDR. The int overload depends on
        /// this order.
        /// </summary>
        internal enum BrachyTreatmentTypeBL
        {
            UNDEFINED,
            UNKNOWN,
            MANUAL,
            HDR,
            MDR,
            LDR,
            PDR,
        }

        #endregion
    }
}

/*
 * Builds a navigation tree over patient data, where each node is an id plus a NodeType and each
 * child comes back as a tuple of child id, child type and patient id. GetChildrenAsync expands a
 * Patient node into its plans and one AllData node. It expands an AllData node into the patient's
 * doses, complete plans, RT images, series and structure sets, all fetched through the patient
 * business layer. Parents come two ways: GetParentSimple rebuilds them from a root id the caller
 * already knows, while GetParentAsync looks them up, each lookup opening its own data model from
 * the injected factory and disposing it afterwards.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using DataModelAbstraction;
using NewBL;
using BL;


namespace NewBL
{
    public class NewBL_Node : INewBL_Node
    {
        #region Construction

        /// <summary>
        /// Only stores the factory and the three services, so nothing is queried until a child or
        /// parent method is called. The factory is invoked anew by each lookup that needs a data
        /// model.
        /// </summary>
        public NewBL_Node(Func<IDataModelAbstraction> _get_new_datamodel, INewBL_Patient _patient_bl, INewBL_PatientQueries _patien_queries, INewBL_Series _series_bl)
        {
            GetNewDataModel = _get_new_datamodel;
            PatientBL = _patient_bl;
            PatientQueriesBL = _patien_queries;
            SeriesBL = _series_bl;
        }

        #endregion

        #region INewBL_Node inmplementation

        /// <summary>
        /// Only Patient and AllData nodes have children here. Plan and unlisted types fall through
        /// with a null result, so they are reported as leaves.
        /// </summary>
        public async Task<IEnumerable<Tuple<long, NodeType, long>>> GetChildrenAsync(long _node_id, NodeType _node_type)
        {
            IEnumerable<Tuple<long, NodeType, long>> result = null;
            
            switch (_node_type)
            {
                case NodeType.Patient:
                    result = await GetPatientChildren(_node_id);
                    break;

                case NodeType.AllData:
                    result = await GetAllDataChildren(_node_id);
                    break;

                case NodeType.Plan:
                    break;

                default:
                    break;
            }

            // Replacing null with an empty list means callers never receive null, whatever the
            // node type.
            if (result == null)
            {
                result = new List<Tuple<long, NodeType, long>>();
            }

            return result;
        }

        /// <summary>
        /// Builds the parent with no lookup, trusting the caller's root id to be the patient id;
        /// _node_id is not read. AllData and Plan map to (root, Patient, root), and the five
        /// AllData item types map to (root, AllData, root). For example, a dose under root 7 gives
        /// (7, AllData, 7). Patient and other types give null.
        /// </summary>
        public Tuple<long, NodeType, long> GetParentSimple(long _node_id, NodeType _node_type, long _root_id)
        {
            Tuple<long, NodeType, long> result = null;

            switch (_node_type)
            {
                case NodeType.AllData:
                case NodeType.Plan:
                    result = new Tuple<long, NodeType, long>(_root_id, NodeType.Patient, _root_id);
                    break;

                case NodeType.AllDataDose:
                case NodeType.AllDataPlan:
                case NodeType.AllDataRTImage:
                case NodeType.AllDataSeries:
                case NodeType.AllDataStructureSet:
                    result = new Tuple<long, NodeType, long>(_root_id, NodeType.AllData, _root_id);
                    break;

                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// Unlike GetParentSimple, reads the data model: a plan's parent is its patient, an AllData
        /// item's parent is the AllData node of its patient. Patient and any other type give null.
        /// </summary>
        public async Task<Tuple<long, NodeType>> GetParentAsync(long _node_id, NodeType _node_type)
        {
            Tuple<long, NodeType> result = null;

            switch (_node_type)
            {
                case NodeType.Plan:
                    // GetPlanParent queries synchronously, so it is pushed onto the thread pool.
                    // The AllData case below needs no lookup because an AllData node's id is the
                    // patient id.
                    result = await Task.Run(() => GetPlanParent(_node_id));
                    break;

                case NodeType.AllData:
                    result = GetAllDataParent(_node_id);
                    break;

                case NodeType.AllDataDose:
                    result = await GetAllDataDoseParentAsync(_node_id);
                    break;

                case NodeType.AllDataPlan:
                    result = await GetAllDataPlanParentAsync(_node_id);
                    break;

                case NodeType.AllDataRTImage:
                    result = await GetAllDataRTImageParentAsync(_node_id);
                    break;

                case NodeType.AllDataSeries:
                    result = await GetAllDataSeriesParentAsync(_node_id);
                    break;

                case NodeType.AllDataStructureSet:
                    result = await GetAllDataStructureSetParentAsync(_node_id);
                    break;

                default:
                    break;
            }

            return result;
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Each parent lookup calls this once and disposes the model in a using block, so no model
        /// is shared between calls.
        /// </summary>
        private Func<IDataModelAbstraction> GetNewDataModel { get; }
        private INewBL_Patient PatientBL { get; }
        private INewBL_PatientQueries PatientQueriesBL { get; }
        private INewBL_Series SeriesBL { get; }

        #endregion

        #region Private parent methods


        /// <summary>
        /// Resolves a plan node id to its patient. NewBL_PlanID turns the node id into a database
        /// id and tells whether it names a stub plan. A stub plan is reached through the RT images
        /// and doses linked to it, and a real plan through its own ObjectID. Either way the object
        /// ids are joined with Objects to read PatientID. The result is null when no object matches
        /// or the first match has no patient.
        /// </summary>
        private Tuple<long, NodeType> GetPlanParent(long _id)
        {
            Tuple<long, NodeType> result = null;

            using (IDataModelAbstraction data_model = GetNewDataModel())
            {
                NewBL_PlanID id_bl = new NewBL_PlanID();
                long plan_id = id_bl.GetDbID(_id);

                IQueryable<long> object_ids = null;
                if (id_bl.IsStub(_id))
                {
                    IQueryable<long> rtimage_object_ids =
                        data_model.RTImageStubPlans
                                  .Where(rtimage_plan => rtimage_plan.StubPlanID == plan_id)
                                  .Select(rtimage_plan => rtimage_plan.RTImageID)
                                  .Distinct();

                    IQueryable<long> dose_object_ids =
                        data_model.DoseStubPlans
                                  .Where(dose_plan => dose_plan.StubPlanID == plan_id)
                                  .Select(dose_plan => dose_plan.DoseID)
                                  .Distinct();

                    // Concat keeps both id sets in one query. An id present in both is listed
                    // twice, which does not change the outcome because only the first patient id
                    // is read.
                    object_ids = rtimage_object_ids.Concat(dose_object_ids);
                }
                else
                {
                    object_ids = data_model.Plans
                                           .Where(plan => plan.ID == plan_id)
                                           .Select(plan => plan.ObjectID);
                }

                IQueryable<long?> patient_ids = 
                    data_model.Objects
                              .Join(
                                object_ids, 
                                obj => obj.ID, 
                                obj_id => obj_id, 
                                (obj, obj_id) => obj.PatientID);

                // Any and then First run the query twice. If several objects match, only the first
                // patient id is used, with no check that the others agree.
                if (patient_ids.Any())
                {
                    long? patient_id = patient_ids.First();
                    if (patient_id.HasValue)
                    {
                        result = new Tuple<long, NodeType>(patient_id.Value, NodeType.Patient);
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// GetPatientChildren gives the AllData node the patient id as its own id, so its parent is
        /// that patient with no lookup.
        /// </summary>
        private Tuple<long, NodeType> GetAllDataParent(long _id)
        {
            return new Tuple<long, NodeType>(_id, NodeType.Patient);
        }


        /// <summary>
        /// Runs on the thread pool with its own data model. The node id is converted with
        /// NewBL_PlanID as in GetPlanParent, but no stub check is made, so only the Plans table is
        /// searched. A missing plan yields a null object id and therefore a null parent.
        /// </summary>
        private async Task<Tuple<long, NodeType>> GetAllDataPlanParentAsync(long _id)
        {
            return await Task.Run<Tuple<long, NodeType>>(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    NewBL_PlanID id_bl = new NewBL_PlanID();
                    long plan_id = id_bl.GetDbID(_id);

                    IPlanDMA plan = data_model.Plans.Where(item => item.ID == plan_id).FirstOrDefault();
                    long? object_id = plan?.ObjectID;

                    return GetAllDataObjectParent(object_id, data_model);
                }
            });
        }


        /// <summary>
        /// Reads the dose's object id inside the same data model and passes both to
        /// GetAllDataObjectParent, which needs the model still open. An unknown dose id gives null.
        /// </summary>
        private async Task<Tuple<long, NodeType>> GetAllDataDoseParentAsync(long _id)
        {
            return await Task.Run<Tuple<long, NodeType>>(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    IDoseDMA dose = data_model.Doses.Where(item => item.ID == _id).FirstOrDefault();
                    long? object_id = dose?.ObjectID;

                    return GetAllDataObjectParent(object_id, data_model);
                }
            });
        }


        /// <summary>
        /// Follows the same pattern as the dose lookup, reading from RTImages.
        /// </summary>
        private async Task<Tuple<long, NodeType>> GetAllDataRTImageParentAsync(long _id)
        {
            return await Task.Run<Tuple<long, NodeType>>(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    IRTImageDMA rtimage = data_model.RTImages.Where(item => item.ID == _id).FirstOrDefault();
                    long? object_id = rtimage?.ObjectID;

                    return GetAllDataObjectParent(object_id, data_model);
                }
            });
        }


        /// <summary>
        /// Unlike the other AllData items, this asks the series business layer instead of a local
        /// data model, so no model is opened here. A null patient id from that layer gives a null
        /// parent.
        /// </summary>
        private async Task<Tuple<long, NodeType>> GetAllDataSeriesParentAsync(long _id)
        {
            long? patient_id = await SeriesBL.GetSeriesPatientIDAsync(_id);

            Tuple<long, NodeType> result = null;
            if (patient_id.HasValue)
            {
                result = new Tuple<long, NodeType>(patient_id.Value, NodeType.AllData);
            }

            return result;
        }


        /// <summary>
        /// Follows the same pattern as the dose lookup, reading from StructureSets.
        /// </summary>
        private async Task<Tuple<long, NodeType>> GetAllDataStructureSetParentAsync(long _id)
        {
            return await Task.Run<Tuple<long, NodeType>>(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    IStructureSetDMA structure_set = data_model.StructureSets.Where(item => item.ID == _id).FirstOrDefault();
                    long? object_id = structure_set?.ObjectID;

                    return GetAllDataObjectParent(object_id, data_model);
                }
            });
        }


        /// <summary>
        /// Shared final step of the dose, plan, RT image and structure set lookups. It maps an
        /// object id to its patient through PatientQueriesBL, using the caller's data model, which
        /// must not be disposed yet. The parent is the AllData node, whose id is the patient id;
        /// for example, object 12 of patient 5 gives (5, AllData). A null object id or patient id
        /// gives null.
        /// </summary>
        private Tuple<long, NodeType> GetAllDataObjectParent(long? _object_id, IDataModelAbstraction _data_model)
        {
            Tuple<long, NodeType> result = null;

            if (_object_id.HasValue)
            {
                long? patient_id = null;
                patient_id = PatientQueriesBL.GetObjectPatientID(_object_id.Value, _data_model);

                if (patient_id.HasValue)
                {
                    result = new Tuple<long, NodeType>(patient_id.Value, NodeType.AllData);
                }
            }

            return result;
        }

        #endregion

        #region Private children methods


        /// <summary>
        /// Top-level order is the patient's plans, then the single AllData node, whose id and root
        /// are both the patient id. Select and Concat are lazy, so the tuples are built each time
        /// the caller enumerates the result.
        /// </summary>
        private async Task<IEnumerable<Tuple<long, NodeType, long>>> GetPatientChildren(long _id)
        {
            IEnumerable<Tuple<long, NodeType, long>> result = new List<Tuple<long, NodeType, long>>();

            // Top-level order is: the patient's plans, then the single AllData node, whose items
            // are its own children.
            IEnumerable<Plan> plans = await PatientBL.GetPlansAsync(_id, null);
            // Each plan tuple carries the patient id as root, which is the value GetParentSimple
            // later expects as _root_id.
            result = plans.Select((Plan plan) =>
            {
                return new Tuple<long, NodeType, long>(plan.ID, NodeType.Plan, _id);
            });

            result = result.Concat(
                new List<Tuple<long, NodeType, long>>()
                {
                    new Tuple<long, NodeType, long>(_id, NodeType.AllData, _id)
                });

            return result;
        }


        /// <summary>
        /// Lists items grouped by type in a fixed order: doses, complete plans, RT images, series,
        /// structure sets. Each service call is awaited in turn, not in parallel, while the tuples
        /// are built lazily when the result is enumerated. Plans here come from
        /// GetCompletePlansAsync rather than the GetPlansAsync used under a patient node.
        /// </summary>
        private async Task<IEnumerable<Tuple<long, NodeType, long>>> GetAllDataChildren(long _id)
        {
            IEnumerable<Tuple<long, NodeType, long>> result = new List<Tuple<long, NodeType, long>>();

            // Get doses
            IEnumerable<Dose> doses = await PatientBL.GetDosesAsync(_id, null);
            result = result.Concat(doses.Select<Dose, Tuple<long, NodeType, long>>((Dose dose) =>
            {
                return new Tuple<long, NodeType, long>(dose.ID, NodeType.AllDataDose, _id);
                
            }));

            // Get plans
            IEnumerable<Plan> plans = await PatientBL.GetCompletePlansAsync(_id);
            // AllDataPlan ids later go through NewBL_PlanID.GetDbID in GetAllDataPlanParentAsync,
            // so they are expected in the same form the plan service returns.
            result = result.Concat(plans.Select<Plan, Tuple<long, NodeType, long>>((Plan plan) =>
            {
                return new Tuple<long, NodeType, long>(plan.ID, NodeType.AllDataPlan, _id);

            }));

            // Get rtimages
            IEnumerable<RTImage> rtimages = await PatientBL.GetRTImagesAsync(_id, null);
            result = result.Concat(rtimages.Select<RTImage, Tuple<long, NodeType, long>>((RTImage rtimage) =>
            {
                return new Tuple<long, NodeType, long>(rtimage.ID, NodeType.AllDataRTImage, _id);
                
            }));

            // Get series
            IEnumerable<Series> series = await PatientBL.GetSeriesAsync(_id, null);
            result = result.Concat(series.Select<Series, Tuple<long, NodeType, long>>((Series series_item) =>
            {
                return new Tuple<long, NodeType, long>(series_item.ID, NodeType.AllDataSeries, _id);
                
            }));

            // Get structure sets
            IEnumerable<StructureSet> structuresets = await PatientBL.GetStructureSetsAsync(_id, null);
            result = result.Concat(structuresets.Select<StructureSet, Tuple<long, NodeType, long>>((StructureSet structureset) =>
            {
                return new Tuple<long, NodeType, long>(
                    structureset.ID, NodeType.AllDataStructureSet, _id);

            }));

            return result;
        }

        #endregion
    }
}

/*
 * Provides patient-scoped reads over a data model, exposed as async methods that return their
 * results and, when a callback is given, also pass them to it after the await. Most methods create
 * a short-lived data model from the injected factory inside a thread-pool task, run a query, copy
 * the rows into plain result objects and dispose the model when the using block ends. Rows
 * belonging to the patient are found by joining each table's ObjectID against the patient's
 * objects, which most helpers take from the model's GetPatientObjects. Plan IDs handed out are
 * built by NewBL_PlanID.CreateID, whose flag separates stub plans (true) from complete plans
 * (false). A separate long-lived data model is kept only so that its PatientsChanged event can be
 * re-raised as PatientAdded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataModelAbstraction;
using Usuals;
using Usuals.EventTools;

namespace NewBL
{
    /// <summary>
    /// Holds a data model factory, three query helpers and one long-lived data model that is used
    /// for change notification, not for queries.
    /// </summary>
    public class NewBL_Patient : INewBL_Patient
    {
        /// <summary>
        /// Long-lived model whose PatientsChanged event is relayed; DataModelChanged replaces it,
        /// and only that method subscribes to or disposes it.
        /// </summary>
        private IDataModelAbstraction mCurrentDataModel;

        /// <summary>
        /// Raised with this instance as sender and null event args, so subscribers learn that
        /// patients changed but not which patient.
        /// </summary>
        public event EventHandler<AddedEventArgs<IPatientDMA>> PatientAdded;

        /// <summary>
        /// The factory and query helpers must be assigned before DataModelChanged runs at the end,
        /// because it calls GetNewDataModel; a factory that returns null makes construction throw
        /// NullReferenceException.
        /// </summary>
        public NewBL_Patient(
            Func<IDataModelAbstraction> _get_new_datamodel,
            INewBL_PlanQueries _plan_queries,
            INewBL_SeriesQueries _series_queries,
            INewBL_PatientQueries _patient_queries)
        {
            GetNewDataModel = _get_new_datamodel;
            PatientQueries = _patient_queries;
            PlanQueries = _plan_queries;
            SeriesQueries = _series_queries;
            // Creates and subscribes the first long-lived model; mCurrentDataModel is still null
            // here, so nothing is unsubscribed or disposed.
            DataModelChanged();
        }

        /// <summary>
        /// Filters Patients by ID on a thread-pool task and takes the first Birthdate. The
        /// callback, if given, runs after the await and receives the same value that is returned.
        /// </summary>
        public async Task<DateTime?> GetPatientBornDateAsync(long _patientID, Action<DateTime?> _set_value)
        {
            Nullable<DateTime> born_date = null;
            await Task.Run(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    born_date = data_model.Patients.Where(patient => patient.ID == _patientID).
                        Select(patient => patient.Birthdate).FirstOrDefault();
                }
            });

            if (_set_value != null)
                _set_value(born_date);

            return born_date;
        }

        /// <summary>
        /// Runs the private CanOpenPatientPlanState decision on a thread-pool task with its own
        /// data model, then reports the result to the optional callback and returns it.
        /// </summary>
        public async Task<CanOpenPatientPlanState> CanOpenPatientPlanStateAsync(long _patientID,
            Action<CanOpenPatientPlanState> _set_value)
        {
            // The enum is qualified with the namespace because, inside this class, the simple name
            // CanOpenPatientPlanState refers to the private method of that name.
            var state = NewBL.CanOpenPatientPlanState.PLAN_NOT_AVAILABLE;
            await Task.Run(() =>
            {
                using (var data_model = GetNewDataModel())
                {
                    state = CanOpenPatientPlanState(_patientID, data_model);
                }
            });
            if (_set_value != null)
                _set_value(state);
            return state;
        }
        
        /// <summary>
        /// Returns ID of patient object. Null if patient has no object stored in DB.
        /// </summary>
        /// <param name="_objectID">DB-ID of object</param>
        public async Task<long?> GetObjectPatientIDAsync(long _objectID)
        {
            Nullable<long> patient = null;
            await Task.Run(() =>
            {
                using (IDataModelAbstraction data_model = GetNewDataModel())
                {
                    // The data model is passed to PatientQueries and disposed when the task's
                    // using block ends, so the lookup must finish inside it.
                    patient = PatientQueries.GetObjectPatientID(_objectID, data_model);
                }
            });
            return patient;
        }

        /// <summary>
        /// Builds one Series summary for each distinct image series that has at least one image
        /// object of the patient. Three SeriesQueries calls add the modality, the image count and
        /// the newest object time. No ordering is applied, so series come back in query order.
        /// </summary>
        public async Task<IEnumerable<Series>> GetSeriesAsync(long _patientID,
            Action<IEnumerable<Series>> _add_series = null)
        {
            IList<Series> series = new List<Series>();
            await Task.Run(() =>
            {
                using (var data_model = GetNewDataModel())
                {
                    // The series query is enumerated while data_model is open, and the three
                    // per-series queries inside the loop run against the same open model.
                    foreach (ISeriesDMA series_dma in GetImageSeriesForPatient(_patientID, data_model))
                    {
                        string modality = SeriesQueries.GetImageSeriesModality(_patientID, series_dma,
                            data_model);
                        int number_of_series_images =
                            SeriesQueries.GetNumberOfSeriesImages(_patientID, series_dma, data_model);
                        Nullable<DateTime> newest_datetime =
                            SeriesQueries.GetImageSeriesObjectsNewestDateTime(_patientID, series_dma, data_model);
                        Series item = new Series
                        {
                            Description = series_dma.Description,
                            ID = series_dma.ID,
                            Modalilty = modality,
                            SeriesInstanceUID = series_dma.SeriesInstanceUID,
                            SeriesNumber = series_dma.SeriesNumber,
                            Name = series_dma.Name,
                            SeriesDateTime = series_dma.SeriesDateTime,
                            NumberOfObjects = number_of_series_images,
                            NewestDateTime = newest_datetime
                        };
                        series.Add(item);
                    }
                }
            });
            if (series != null)
            {
                // The callback receives the same list instance that is returned.
                if (_add_series != null)
                    _add_series(series);
            }
            return series;
        }

        /// <summary>
        /// Only complete plans from GetPlansForPatient are considered, not stub plans. With several
        /// plans no ordering is applied, so which plan is taken follows the query's row order.
        /// Returns null when the patient has no plans.
        /// </summary>
        public async Task<long?> GetSinglePlanAsync(long _patientID)
        {
            Nullable<long> result = null;
            await Task.Run(() =>
            {
                using (var data_model = GetNewDataModel())
                {
                    IQueryable<IPlanDMA> plans_for_patient = GetPlansForPatient(_patientID, data_model);

                    if (plans_for_patient.Any())
                    {
                        IPlanDMA plan = plans_for_patient.First();
                        NewBL_PlanID plan_id = new NewBL_PlanID();
                        // The false flag encodes a complete-plan ID, the same encoding
                        // GetCompletePlansAsync uses, so the two methods give matching IDs for the
                        // same plan.
                        result = plan_id.CreateID(plan.ID, false);
                    }
                }
            });
            return result;
        }

        /// <summary>
        /// Unlike the other methods, the data model is created outside a using block, so it is
        /// still open when the caller enumerates the returned query.
        /// </summary>
        public IQueryable<IPatientDMA> Patients()
        {
            IDataModelAbstraction data_model = GetNewDataModel();
            return PatientQueries.Patients(data_model);
        }

        /// <summary>
        /// Runs synchronously and gives the full name, followed by a space and PersonID when
        /// PersonID is set; an unknown ID gives the empty string. For example, full name "A B" with
        /// PersonID 123 gives "A B 123".
        /// </summary>
        public string GetPatientIdentitfication(long _patientID)
        {
            IPatientDMA patient = null;
            string result = "";
            using (var data_model = GetNewDataModel())
            {
                patient = data_model.Patients.Where(_patient => _patient.ID == _patientID).FirstOrDefault();
            }
            if (patient != null)
            {
                // If PatientFullName is null, result becomes null; concatenating a PersonID then
                // gives a leading space, e.g. " 123".
                result = patient?.PatientFullName;
                if (patient.PersonID != null)
                    result = result + " " + patient?.PersonID;
            }
            return result;
        }

        /// <summary>
        /// Lists doses whose ObjectID is one of the patient's objects, newest CreationDateTime
        /// first, and copies each into a Dose while the data model is open.
        /// </summary>
        public async Task<IEnumerable<Dose>> GetDosesAsync(long _patientID, Action<IEnumerable<Dose>> _add_doses = null)
        {
            IList<Dose> doses = new List<Dose>();
            await Task.Run(() =>
            {
                using (var data_model = GetNewDataModel())
                {
                    // The ordering is added to the joined query, so rows arrive already sorted and
                    // are copied in that order.
                    foreach (IDoseDMA dose in GetDosesForPatient(_patientID, data_model).OrderByDescending(d => d.CreationDateTime))
                    {
                        Dose item = new Dose
                        {
                            Columns = dose.Columns,
                            CreationDateTime = dose.CreationDateTime,
                            DoseComment = dose.DoseComment,
                            DoseGridScaling = dose.DoseGridScaling,
                            DoseSummationType = dose.DoseSummationType,
                            DoseType = dose.DoseType,
                            FORID = dose.FORID,
                            ID = dose.ID,
                            NumberOfFrames = dose.NumberOfFrames,
                            ObjectID = dose.ObjectID,
                            OrientationColumnX = dose.OrientationColumnX,
                            OrientationColumnY = dose.OrientationColumnY,
                            OrientationColumnZ = dose.OrientationColumnZ,
                            PixelSpacingColumn = dose.PixelSpacingColumn,
                            PixelSpacingRow = dose.PixelSpacingRow,
                            PositionX = dose.PositionX,
                            PositionY = dose.PositionY,
                            PositionZ = dose.PositionZ,
                            Rows = dose.Rows,
                            Units = dose.Units
                        };
                        doses.Add(item);
                    }
                }
            });
            if (doses != null)
            {
                if (_add_doses != null)
                    _add_doses(doses);
            }
            return doses;
        }

        /// <summary>
        /// Same pattern as GetDosesAsync for RT images: joined on ObjectID, newest CreationDateTime
        /// first, and a subset of the fields copied into each RTImage.
        /// </summary>
        public async Task<IEnumerable<RTImage>> GetRTImagesAsync(long _patientID, Action<IEnumerable<RTImage>> _add_rtimages = null)
        {
            IList<RTImage> rtimages = new List<RTImage>();
            await Task.Run(() =>
            {
                using (var data_model = GetNewDataModel())
                {
                    foreach (IRTImageDMA rtimg in GetRTImagesForPatient(_patientID, data_model).OrderByDescending(d => d.CreationDateTime))
                    {
                        RTImage item = new RTImage
                        {
                            CreationDateTime = rtimg.CreationDateTime,
                            ID = rtimg.ID,
                            IsocenterPositionX = rtimg.IsocenterPositionX,
                            IsocenterPositionY = rtimg.IsocenterPositionY,
                            IsocenterPositionZ = rtimg.IsocenterPositionZ,
                            ObjectID = rtimg.ObjectID,
                            RTImageDescription = rtimg.RTImageDescription,
                            RTImageLabel = rtimg.RTImageLabel,
                            RTImageType = rtimg.RTImageType
                        };
                        rtimages.Add(item);
                    }
                }
            });
            if (rtimages != null)
            {
                if (_add_rtimages != null)
                    _add_rtimages(rtimages);
            }
            return rtimages;
        }

        /// <summary>
        /// Reports the count of complete plans plus stub plans only through the callback, which is
        /// invoked without a null check. Because the method is async void, callers cannot await it,
        /// and the callback runs whenever the count is ready.
        /// </summary>
        public async void GetPlanCountAsync(long _patientID, Action<int> _set_count)
        {
            int count = 0;
            await Task.Run(() =>
            {
                // GetAllPlansCount opens and disposes its own data model, so no model is created
                // here.
                count = GetAllPlansCount(_patientID);
            });

            _set_count(count);
        }

        /// <summary>
        /// Complete plans come first, newest PlanDateTime first, followed by stub plans. The two
        /// loads run one after the other, each with its own data model. Concat only chains the two
        /// filled lists, so enumerating the result runs no query.
        /// </summary>
        public async Task<IEnumerable<Plan>> GetPlansAsync(long _patientID, Action<IEnumerable<Plan>> _add_plans)
        {
            IEnumerable<Plan> complete_plans = await GetCompletePlansAsync(_patientID);
            IEnumerable<Plan> stub_plans = await GetStubPlansAsync(_patientID);
            IEnumerable<Plan> plans = complete_plans.Concat(stub_plans);
            if (_add_plans != null)
                _add_plans(plans);
            return plans;
        }

        /// <summary>
        /// Each complete plan gets an ID encoded with CreateID(…, false) and its descriptive fields
        /// copied. The plans are ordered by PlanDateTime, newest first.
        /// </summary>
        public async Task<IEnumerable<Plan>> GetCompletePlansAsync(long _patientID)
        {
            IList<Plan> plans = new List<Plan>();
            await Task.Run(() =>
            {
                using (var data_model = GetNewDataModel())
                {
                    IQueryable<IPlanDMA> plans_for_patient = GetPlansForPatient(_patientID, data_model);
                    NewBL_PlanID plan_id = new NewBL_PlanID();
                    foreach (var plan in plans_for_patient.OrderByDescending(p => p.PlanDateTime))
                    {
                        Plan item = new Plan
                        {
                            ID = plan_id.CreateID(plan.ID, false),
                            Name = plan.Name,
                            Label = plan.Label,
                            Description = plan.Description,
                            Intent = plan.Intent,
                            BrachyTreatmentType = plan.BrachyTreatmentType,
                            PlanType = plan.PlanType,
                            ApprovalStatus = plan.ApprovalStatus,
                            ReviewerName = plan.ReviewerName,
                            PlanDateTime = plan.PlanDateTime,
                            CreationDateTime = plan.CreationDateTime,
                            ReviewDateTime = plan.ReviewDateTime,
                            ExternalSubtype = plan.ExternalSubtype
                        };
                        plans.Add(item);
                    }
                }
            });

            return plans;
        }

        /// <summary>
        /// Stub plans have no plan row, so only the ID is filled in, encoded with CreateID(id,
        /// true); the other fields stay null or default. The IDs come from the patient's RT-image
        /// and dose stub links, and each ID appears once.
        /// </summary>
        public async Task<IEnumerable<Plan>> GetStubPlansAsync(long _patientID)
        {
            IList<Plan> stub_plans = new List<Plan>();
            await Task.Run(() =>
            {
                using (var data_model = GetNewDataModel())
                {
                    NewBL_PlanID plan_id = new NewBL_PlanID();
                    var stub_plan_ids = GetStubPlanIDs(_patientID, data_model);
                    // Any() runs the query once, and the foreach runs it again; when there are no
                    // stub IDs the returned list stays empty.
                    if (stub_plan_ids.Any())
                    {
                        foreach (long id in stub_plan_ids)
                        {
                            Plan item = new Plan
                            {
                                ID = plan_id.CreateID(id, true),
                                Name = null,
                                Label = null,
                                Description = null,
                                Intent = null
                            };
                            stub_plans.Add(item);
                        }
                    }
                }
            });
            return stub_plans;
        }

        /// <summary>
        /// Passes the latest PlanDateTime among the patient's complete plans to the callback; stub
        /// plans are not included. The callback is invoked without a null check and cannot be
        /// awaited by the caller.
        /// </summary>
        public async void GetPatientNewestPlanDateTimeAsync(long _patientID, Action<DateTime?> _set_datetime)
        {
            Nullable<DateTime> newest_date = null;
            await Task.Run(() =>
            {
                using (var data_model = GetNewDataModel())
                {
                    IQueryable<IPlanDMA> plans_for_patient = GetPlansForPatient(_patientID, data_model);
                    newest_date = plans_for_patient.Select(plan_dma => plan_dma.PlanDateTime).Max();
                }
            });
            _set_datetime(newest_date);
        }

        /// <summary>
        /// Structure sets are ordered by StructureSetCreationDateTime rather than CreationDateTime,
        /// newest first. The callback gets a separate copy made by ToList, while the original list
        /// is returned.
        /// </summary>
        public async Task<IEnumerable<StructureSet>> GetStructureSetsAsync(long _patientID,
            Action<IEnumerable<StructureSet>> _add_structureset = null)
        {
            IList<StructureSet> structuresets = new List<StructureSet>();
            await Task.Run(() =>
            {
                using (var data_model = GetNewDataModel())
                {
                    foreach (IStructureSetDMA structureset in GetStructureSetsForPatient(_patientID, data_model).
                        OrderByDescending(s => s.StructureSetCreationDateTime))
                    {
                        StructureSet item = new StructureSet
                        {
                            CreationDateTime = structureset.CreationDateTime,
                            Description = structureset.Description,
                            ID = structureset.ID,
                            Name = structureset.Name,
                            ObjectID = structureset.ObjectID,
                            StructureSetCreationDateTime = structureset.StructureSetCreationDateTime
                        };
                        structuresets.Add(item);
                    }
                }
            });
            if (structuresets != null)
            {
                if (_add_structureset != null)
                    _add_structureset(structuresets.ToList());
            }
            return structuresets;
        }

        /// <summary>
        /// Public so that callers can swap in a fresh long-lived model. It is also called once by
        /// the constructor.
        /// </summary>
        public void DataModelChanged()
        {
            if (mCurrentDataModel != null)
            {
                // Remove old event subscription to avoid memory leaks
                mCurrentDataModel.PatientsChanged -= DataModel_PatientAdded;
                mCurrentDataModel.Dispose();
            }
            // Each call builds a fresh data model and keeps it for the lifetime of this object so
            // its PatientsChanged event stays subscribed; the previous one is unsubscribed and
            // disposed first so its handler no longer holds this instance.
            mCurrentDataModel = GetNewDataModel();
            // If the factory returns null, the old model has already been disposed and the field
            // is left null, so a later call skips the cleanup branch.
            if (mCurrentDataModel == null)
            {
                throw new NullReferenceException();
            }
            mCurrentDataModel.PatientsChanged += DataModel_PatientAdded;
        }

        /// <summary>
        /// Decision table: no complete plan object gives PLAN_NOT_AVAILABLE, even if stub plans
        /// exist. Exactly one complete plan object together with a total count of one gives the
        /// PlanQueries result mapped across. Anything else gives MORE_PLANS_AVAILABLE. Example: one
        /// complete plan plus one stub gives a count of 2, so MORE_PLANS_AVAILABLE.
        /// </summary>
        private CanOpenPatientPlanState CanOpenPatientPlanState(long _patientID,
            IDataModelAbstraction _data_model)
        {
            var state = NewBL.CanOpenPatientPlanState.PLAN_NOT_AVAILABLE;
            // GetAllPlansCount opens its own data model instead of using _data_model, so two
            // models are open at once here.
            int plans_count = GetAllPlansCount(_patientID);
            
            var plan_objects = GetCompletePlansObjectsForPatient(_patientID, _data_model);
            if (plan_objects.Any())
            {
                // The join yields one object per matching plan row, so an object shared by two
                // plans counts as 2 here.
                if (plan_objects.Count() == 1 && plans_count == 1)
                {
                    IObjectDMA plan_object = plan_objects.First();
                    // The plan's database ID is found again from the object, because the join
                    // above keeps only the object.
                    long plan_db_id = _data_model.Plans.
                        Where(plan => plan.ObjectID == plan_object.ID).Select(plan => plan.ID).FirstOrDefault();
                    NewBL_PlanID plan_id_op = new NewBL_PlanID();
                    long plan_id = plan_id_op.CreateID(plan_db_id, false);
                    NewBL_CanOpenPlanState plan_state = PlanQueries.CanOpenPlanState(plan_id, _data_model);
                    // Any plan state not listed in the switch leaves state at PLAN_NOT_AVAILABLE.
                    switch (plan_state)
                    {
                        case NewBL_CanOpenPlanState.PLAN_NOT_AVAILABLE:
                            state = NewBL.CanOpenPatientPlanState.PLAN_NOT_AVAILABLE;
                            break;
                        case NewBL_CanOpenPlanState.PLAN_TO_OPEN:
                            state = NewBL.CanOpenPatientPlanState.PLAN_TO_OPEN;
                            break;
                        case NewBL_CanOpenPlanState.PLAN_MISSING_STRUCTURESET:
                            state = NewBL.CanOpenPatientPlanState.PLAN_MISSING_STRUCTURESET;
                            break;
                        case NewBL_CanOpenPlanState.PLAN_MISSING_IMAGES:
                            state = NewBL.CanOpenPatientPlanState.PLAN_MISSING_IMAGES;
                            break;
                    }
                }
                else
                {
                    state = NewBL.CanOpenPatientPlanState.MORE_PLANS_AVAILABLE;
                }
            }

            return state;
        }

        /// <summary>
        /// An inner join keeps only doses whose ObjectID matches an object of the patient, and
        /// yields one dose per match. The query runs only when it is enumerated.
        /// </summary>
        IQueryable<IDoseDMA> GetDosesForPatient(long _patientID, IDataModelAbstraction _data_model)
        {
            IQueryable<IDoseDMA> doses = _data_model.Doses;
            IQueryable<IObjectDMA> patient_objects = GetObjectsForPatient(_patientID, _data_model);
            IQueryable<IDoseDMA> doses_for_patient = doses.Join(
                patient_objects,
                dose => dose.ObjectID,
                obj => obj.ID,
                (dose, obj) => dose);
            return doses_for_patient;
        }

        /// <summary>
        /// Yields the patient's objects that have at least one plan row, once for each such plan
        /// row.
        /// </summary>
        IQueryable<IObjectDMA> GetCompletePlansObjectsForPatient(long _patientID, IDataModelAbstraction _data_model)
        {
            IQueryable<IObjectDMA> patient_objects = GetObjectsForPatient(_patientID, _data_model);
            IQueryable<IPlanDMA> plans = _data_model.Plans;
            IQueryable<IObjectDMA> complete_plan_objects_for_patient = patient_objects.Join(
                plans,
                obj => obj.ID,
                plan => plan.ObjectID,
                (obj, plan) => obj);
            return complete_plan_objects_for_patient;
        }

        IQueryable<IRTImageDMA> GetRTImagesForPatient(long _patientID, IDataModelAbstraction _data_model)
        {
            IQueryable<IRTImageDMA> rtimages = _data_model.RTImages;
            IQueryable<IObjectDMA> patient_objects = GetObjectsForPatient(_patientID, _data_model);
            IQueryable<IRTImageDMA> rtimages_for_patient = rtimages.Join(
                patient_objects,
                rtimage => rtimage.ObjectID,
                obj => obj.ID,
                (rtimage, obj) => rtimage);
            return rtimages_for_patient;
        }

        /// <summary>
        /// A series matches once for each of its image objects, so Distinct reduces this to one row
        /// per series.
        /// </summary>
        IQueryable<ISeriesDMA>GetImageSeriesForPatient(long _patientID,  IDataModelAbstraction _data_model)
        {
            IQueryable<ISeriesDMA> series = _data_model.Series;
            IQueryable<IObjectDMA> image_objects = GetImageObjectsForPatient(_patientID, _data_model);
            IQueryable<ISeriesDMA> image_series_for_patient = series.Join(
                image_objects,
                item => item.ID,
                obj => obj.SeriesID,
                (item, obj) => item).Distinct();
            return image_series_for_patient;
        }

        /// <summary>
        /// Collects the stub plan IDs linked through either RT images or doses of the patient.
        /// Distinct keeps a stub once even when it is linked both ways; for example, stub 7 linked
        /// to an RT image and to a dose yields a single 7.
        /// </summary>
        IQueryable<long> GetStubPlanIDs(long _patientID, IDataModelAbstraction _data_model)
        {
            IQueryable<IObjectDMA> patient_objects = GetObjectsForPatient(_patientID, _data_model);

            IQueryable<long> rtimage_stub_plan_ids = _data_model.RTImageStubPlans.Join(
                patient_objects,
                rtimage_plan => rtimage_plan.RTImageID,
                obj => obj.ID,
                (rtimage_plan, obj) => rtimage_plan.StubPlanID);

            IQueryable<long> dose_stub_plan_ids = _data_model.DoseStubPlans.Join(
                patient_objects,
                dose_plan => dose_plan.DoseID,
                obj => obj.ID,
                (dose_plan, obj) => dose_plan.StubPlanID);

            return rtimage_stub_plan_ids.Concat(dose_stub_plan_ids).Distinct();
        }

        IQueryable<IPlanDMA> GetPlansForPatient(long _patientID, IDataModelAbstraction _data_model)
        {
            IQueryable<IPlanDMA> plans = _data_model.Plans;
            IQueryable<IObjectDMA> patient_objects = GetObjectsForPatient(_patientID, _data_model);
            IQueryable<IPlanDMA> result = plans.Join(
                    patient_objects,
                    plan => plan.ObjectID,
                    obj => obj.ID,
                    (plan, obj) => plan);

            return result;
        }

        IQueryable<IStructureSetDMA> GetStructureSetsForPatient(long _patientID, IDataModelAbstraction _data_model)
        {
            IQueryable<IStructureSetDMA> structure_sets = _data_model.StructureSets;
            IQueryable<IObjectDMA> patient_objects = GetObjectsForPatient(_patientID, _data_model);
            IQueryable<IStructureSetDMA> structure_sets_for_patient = structure_sets.Join(
                    patient_objects,
                    structureset => structureset.ObjectID,
                    obj => obj.ID,
                    (structureset, obj) => structureset);
            return structure_sets_for_patient;
        }

        /// <summary>
        /// Filters Objects by PatientID directly instead of using GetPatientObjects, and keeps only
        /// objects that have an image row. Objects with a null PatientID are excluded, and an
        /// object appears once per image row.
        /// </summary>
        IQueryable<IObjectDMA> GetImageObjectsForPatient(long _patientID, IDataModelAbstraction _data_model)
        {
            IQueryable<IImageDMA> images = _data_model.Images;
            IQueryable<IObjectDMA> objects = _data_model.Objects;
            IQueryable<IObjectDMA> patient_objects = images.Join(
                objects,
                image => image.ObjectID,
                obj => obj.ID,
                (image, obj) => new { image, obj }).
                Where(h => h.obj.PatientID.HasValue == true && h.obj.PatientID.Value == _patientID).
                Select(h => h.obj);

            return patient_objects;
        }

        /// <summary>
        /// The helpers above, except the image lookup, take the patient's objects from here, so
        /// this decides which rows belong to a patient.
        /// </summary>
        IQueryable<IObjectDMA> GetObjectsForPatient(long _patientID, IDataModelAbstraction _data_model)
        {
            IQueryable<IObjectDMA> patient_objects = _data_model.GetPatientObjects(_patientID);
            return patient_objects;
        }

        /// <summary>
        /// Each call creates a new data model. Callers dispose it in using blocks, except Patients
        /// and DataModelChanged, which keep the model they create.
        /// </summary>
        private Func<IDataModelAbstraction> GetNewDataModel { get; }

        /// <summary>
        /// Adds the complete plan objects to the distinct stub plan IDs, in a data model opened
        /// here. For example, 2 plan objects and 1 stub ID give 3.
        /// </summary>
        private int GetAllPlansCount(long _patientID)
        {
            int plans_count = 0;
            using (var data_model = GetNewDataModel())
            {
                IQueryable<IObjectDMA> plans = GetCompletePlansObjectsForPatient(_patientID, data_model);
                IQueryable<long> stubs = GetStubPlanIDs(_patientID, data_model);
                plans_count = plans.Count() + stubs.Count();
            }
            return plans_count;
        }

        private INewBL_PlanQueries PlanQueries { get; }
        private INewBL_PatientQueries PatientQueries { get; }
        private INewBL_SeriesQueries SeriesQueries { get; }
        /// <summary>
        /// Handles the current model's PatientsChanged event and re-raises it as PatientAdded with
        /// this instance as sender; the incoming event args are not passed on.
        /// </summary>
        private void DataModel_PatientAdded(object _sender, AddedEventArgs<IPatientDMA> _e)
        {
            if (PatientAdded != null)
                PatientAdded(this, null);
        }
    }
}

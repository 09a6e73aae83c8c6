/*
 * Builds an in-memory index for the layer tests and wires the business layers over it. Create
 * fills in patients, one root folder, objects with their files, and the link rows. WriteFiles puts
 * those files on disk, and Answer turns callback-only members into tasks. Layers creates every
 * layer through the factory around one shared index, so changes a test makes to that index are
 * seen by all the layers.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DataModelAbstraction;
using NewBL;

namespace NewBL.Tests
{
    /// <summary>
    /// A filled index: patient 1 has plan 3 (object 10) with structure set 7 (object 11) that
    /// references images 12 and 13 of series 100, dose 20 (object 14, plan summation), RT image 30
    /// (object 15), beam 40 and application setup 50; stub plan 9 has dose 21 (object 16) and RT
    /// image 31 (object 17). Patients 2 and 3 have no objects. Every object has a file.
    /// </summary>
    internal static class TestIndex
    {
        /// <summary>
        /// These are the artificial IDs that tests pass with IdType.ArtificialId; the tests expect
        /// them to resolve to the stored plan and stub plan named beside them.
        /// </summary>
        public const long PlanID = 6;       // stored plan 3
        public const long StubPlanID = 19;  // stored stub plan 9

        /// <summary>
        /// _root becomes the path of folder 1, the folder that every file row points at; file paths
        /// are relative to it.
        /// </summary>
        public static MemoryDataModelAbstraction Create(string _root = "/data/")
        {
            var index = new MemoryDataModelAbstraction();
            index.AddPatient(new PatientDMA { ID = 1, PatientFullName = "Doe^John", PersonID = "P001", Birthdate = new DateTime(1970, 1, 1) });
            index.AddPatient(new PatientDMA { ID = 2, PatientFullName = "Smith^Anna", PersonID = "P002" });
            index.AddPatient(new PatientDMA { ID = 3, PatientFullName = "Brown^Bob", PersonID = "A003" });
            index.Folders.Add(new FolderDMA { ID = 1, Path = _root });
            // The CT objects 12 and 13 are the only ones given series 100, and the series tests
            // rely on that.
            AddObject(index, 10, "RTPLAN", "plan.dcm");
            AddObject(index, 11, "RTSTRUCT", "rs.dcm");
            AddObject(index, 12, "CT", "ct/1.dcm", 100);
            AddObject(index, 13, "CT", "ct/2.dcm", 100);
            AddObject(index, 14, "RTDOSE", "dose.dcm");
            AddObject(index, 15, "RTIMAGE", "image.dcm");
            AddObject(index, 16, "RTDOSE", "stub/dose.dcm");
            AddObject(index, 17, "RTIMAGE", "stub/image.dcm");

            index.Plans.Add(new PlanDMA { ID = 3, ObjectID = 10, Name = "Plan A", PlanType = 2, ExternalSubtype = 5, PlanDateTime = new DateTime(2026, 3, 1) });
            index.StructureSets.Add(new StructureSet { ID = 7, ObjectID = 11, Name = "RS" });
            // Link rows use object IDs, not record IDs: they join plan object 10 to structure set
            // object 11, not plan 3 to set 7.
            index.PlanStrSets.Add(new PlanStrSetDMA { PlanID = 10, StructureSetID = 11 });
            index.Series.Add(new Series { ID = 100, Name = "CT series" });
            index.Images.Add(new ImageDMA { ObjectID = 12, CreationDateTime = new DateTime(2026, 1, 1) });
            index.Images.Add(new ImageDMA { ObjectID = 13, CreationDateTime = new DateTime(2026, 1, 2) });
            index.StrSetRefImages.Add(new StrSetRefImageDMA { StructureSetID = 11, ImageID = 12 });
            index.StrSetRefImages.Add(new StrSetRefImageDMA { StructureSetID = 11, ImageID = 13 });
            // Dose 20 is the first dose added, so PlanGroupSelectionRules reaches it as Doses[0]
            // when it sets its frames to zero.
            index.Doses.Add(new Dose { ID = 20, ObjectID = 14, DoseSummationType = 2, Columns = 10, Rows = 10, NumberOfFrames = 5, CreationDateTime = new DateTime(2026, 3, 2) });
            index.DosePlans.Add(new DosePlanDMA { PlanID = 10, DoseID = 14 });
            index.RTImages.Add(new RTImage { ID = 30, ObjectID = 15 });
            index.RTImagePlans.Add(new RTImagePlanDMA { PlanID = 10, RTImageID = 15 });
            index.Beams.Add(new Beam { ID = 40, PlanObjectID = 10, Name = "Beam 1" });
            index.DoseBeams.Add(new DoseBeamDMA { BeamID = 40, DoseID = 14 });
            index.RTImageBeams.Add(new RTImageBeamDMA { BeamID = 40 });
            index.ApplicationSetups.Add(new ApplicationSetup { ID = 50, PlanObjectID = 10 });

            // Stub plan 9 appears only in these link rows, which tie it to dose object 16 and RT
            // image object 17; these two make up the group of StubPlanID.
            index.Doses.Add(new Dose { ID = 21, ObjectID = 16, DoseSummationType = 5, Columns = 10, Rows = 10, NumberOfFrames = 5, CreationDateTime = new DateTime(2026, 3, 3) });
            index.DoseStubPlans.Add(new DoseStubPlanDMA { StubPlanID = 9, DoseID = 16 });
            index.RTImages.Add(new RTImage { ID = 31, ObjectID = 17 });
            index.RTImageStubPlans.Add(new RTImageStubPlanDMA { StubPlanID = 9, RTImageID = 17 });
            return index;
        }

        public static void AddObject(MemoryDataModelAbstraction _index, long _id, string _modality, string _file, long? _series_id = null)
        {
            // Every object is put under patient 1, which leaves patients 2 and 3 with none; the
            // series ID stays null unless one is given.
            _index.Objects.Add(new ObjectDMA { ID = _id, PatientID = 1, SeriesID = _series_id, Modality = _modality });
            _index.Files.Add(new FileDMA { ObjectId = _id, RootFolderID = 1, Path = _file });
        }

        /// <summary>
        /// Writes every file of the index under its root folder, with the object ID as content.
        /// </summary>
        public static void WriteFiles(MemoryDataModelAbstraction _index, string _root)
        {
            foreach (IFileDMA file in _index.Files)
            {
                // Files go under the _root argument, and the folder rows are not read here. Nested
                // paths such as ct/1.dcm need their directory created first; CreateDirectory does
                // nothing if the directory already exists.
                string path = Path.Combine(_root, file.Path);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // The content is the object ID as text, for example "12" for ct/1.dcm, so a file's
                // content identifies its object.
                File.WriteAllText(path, file.ObjectId.ToString());
            }
        }

        /// <summary>
        /// Waits for a member that answers only through its callback.
        /// </summary>
        public static Task<T> Answer<T>(Action<Action<T>> _call)
        {
            // RunContinuationsAsynchronously keeps the awaiting test from resuming inline inside
            // the callback on the caller's thread. If the callback never runs, the task never
            // completes; a second call would make SetResult throw.
            var answer = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            _call(value => answer.SetResult(value));
            return answer.Task;
        }
    }

    /// <summary>
    /// The layers as a caller builds them through NewBL_ClassFactory, all opening the same index.
    /// </summary>
    internal class Layers
    {
        public Layers(IDataModelAbstraction _index)
        {
            // One closure that returns the same index instance is handed to every layer, so they
            // all read the same data, including changes a test makes later.
            Func<IDataModelAbstraction> get_index = () => _index;
            var factory = new NewBL_ClassFactory();
            // The query objects are created first because the patient, plan, series and node
            // layers take them as arguments.
            PatientQueries = factory.CreatePatientQueries();
            PlanQueries = factory.CreatePlanQueries();
            SeriesQueries = factory.CreateSeriesQueries();
            ObjectQueries = factory.CreateObjectQueries();
            Patient = factory.CreatePatientBL(get_index, PlanQueries, SeriesQueries, PatientQueries);
            Plan = factory.CreatePlanBL(get_index, PlanQueries);
            Series = factory.CreateSeriesBL(get_index, SeriesQueries);
            // Node needs Patient and Series. Export needs the plan, series, patient, dose, RT
            // image and structure set layers plus ObjectQueries, so it is built last.
            Node = factory.CreateNodeBL(get_index, Patient, PatientQueries, Series);
            Dose = factory.CreateDoseBL(get_index);
            RTImage = factory.CreateRTImageBL(get_index);
            StructureSet = factory.CreateStructureSetBL(get_index);
            Export = factory.CreateExportBL(get_index, Plan, Series, Patient, Dose, RTImage, StructureSet, ObjectQueries);
        }

        public INewBL_PatientQueries PatientQueries { get; }
        public INewBL_PlanQueries PlanQueries { get; }
        public INewBL_SeriesQueries SeriesQueries { get; }
        public INewBL_ObjectQueries ObjectQueries { get; }
        public INewBL_Patient Patient { get; }
        public INewBL_Plan Plan { get; }
        public INewBL_Series Series { get; }
        public INewBL_Node Node { get; }
        public INewBL_Dose Dose { get; }
        public INewBL_RTImage RTImage { get; }
        public INewBL_StructureSet StructureSet { get; }
        public INewBL_Export Export { get; }
    }
}

/*
 * Builds a small index in memory with matching files in a temporary folder, then wires the NewBL
 * objects from one factory and drives them in turn. It lists patients, reads the patient's plans,
 * walks two levels of the browser tree, exports a series and a dose, and opens a plan through a
 * populator. Every layer reaches the index through the same delegate. The plan ID taken from the
 * plan list is the one opened at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using BL;
using DataModelAbstraction;
using DM;
using NewBL;

namespace Example
{
    /// <summary>
    /// Fills an in-memory index with one small patient, with real files in a temporary folder, and
    /// runs the main jobs on it as a caller would.
    /// </summary>
    public static class Program
    {
        public static async Task Main()
        {
            // The GUID in N format, 32 hex digits without hyphens, gives each run its own folder.
            string folder = Path.Combine(Path.GetTempPath(), "newbl_example_" + Guid.NewGuid().ToString("N"));
            // The data root gets a trailing separator because folder rows keep their paths with
            // it, and CreateIndex writes each file by joining root and name directly.
            MemoryDataModelAbstraction index = CreateIndex(Path.Combine(folder, "data") + Path.DirectorySeparatorChar);
            Func<IDataModelAbstraction> get_index = () => index;

            // The query objects come first because the BL objects take them as arguments; the node
            // and export objects in turn take the patient, plan and series objects.
            var factory = new NewBL_ClassFactory();
            INewBL_PatientQueries patient_queries = factory.CreatePatientQueries();
            INewBL_PlanQueries plan_queries = factory.CreatePlanQueries();
            INewBL_SeriesQueries series_queries = factory.CreateSeriesQueries();
            INewBL_ObjectQueries object_queries = factory.CreateObjectQueries();
            INewBL_Patient patient_bl = factory.CreatePatientBL(get_index, plan_queries, series_queries, patient_queries);
            INewBL_Plan plan_bl = factory.CreatePlanBL(get_index, plan_queries);
            INewBL_Series series_bl = factory.CreateSeriesBL(get_index, series_queries);
            INewBL_Node node_bl = factory.CreateNodeBL(get_index, patient_bl, patient_queries, series_bl);
            INewBL_Export export_bl = factory.CreateExportBL(get_index, plan_bl, series_bl, patient_bl, factory.CreateDoseBL(get_index),
                factory.CreateRTImageBL(get_index), factory.CreateStructureSetBL(get_index), object_queries);

            Console.WriteLine("Patients:");
            var patients = new PatientsProvider(new AllPatientsProvider(patient_queries, PatientSortRule.Name, null), get_index);
            foreach (Patient patient in patients.PatientsRange(0, 10))
            {
                Console.WriteLine("  " + patient.ObjectID + ": " + patient.Name + " (" + patient.PersonID + ")");
            }

            long plan_id = 0;
            foreach (Plan plan in await patient_bl.GetPlansAsync(1, null))
            {
                // Keeps the last plan's ID, or 0 when there is none, for the populator below.
                plan_id = plan.ID;
                Console.WriteLine("Plan " + plan.ID + ": " + plan.Name);
            }
            Console.WriteLine("Can the patient's plan be opened: " + await patient_bl.CanOpenPatientPlanStateAsync(1, null));

            Console.WriteLine("Browser tree under the patient:");
            // Item1 and Item2 together name a node and are passed back to get its children; Item3
            // is not read here.
            foreach (Tuple<long, NodeType, long> node in await node_bl.GetChildrenAsync(1, NodeType.Patient))
            {
                Console.WriteLine("  " + node.Item2 + " " + node.Item1);
                foreach (Tuple<long, NodeType, long> child in await node_bl.GetChildrenAsync(node.Item1, node.Item2))
                {
                    Console.WriteLine("    " + child.Item2 + " " + child.Item1);
                }
            }

            string output = Path.Combine(folder, "export");
            // The selection is keyed by patient 1 and names series 100 as a series group and dose
            // row 20, whose object is 15, as a dose.
            var selection = new Dictionary<long, HashSet<IItemIdentification>>
            {
                { 1, new HashSet<IItemIdentification> { new ItemIdentification(100, ItemType.SeriesGroup), new ItemIdentification(20, ItemType.Dose) } }
            };
            export_bl.Export(selection, output, "unknown", null);
            Console.WriteLine("The export wrote:");
            // GetFiles searches subfolders too and throws if the export created no output folder.
            foreach (string file in Directory.GetFiles(output, "*", SearchOption.AllDirectories))
            {
                Console.WriteLine("  " + file);
            }

            var support = new PartialDataModelPopulatorSupport(new DataFramework(get_index), true, object_queries, index);
            // RunContinuationsAsynchronously keeps the code after the await from running inside
            // the handler's SetResult call.
            var opened = new TaskCompletionSource<IDataCommon>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Attached before the population starts so an early event is not missed; SetResult
            // throws on a second event.
            support.OpenableDataInitializationFinished += (sender, e) => opened.SetResult(e.ObjectAdded);
            support.StartPopulatePlanRelatedObjectsAsync(plan_id, plan_bl);
            var opened_plan = (DataModelPlan)await opened.Task;
            // The name read needs the plan's structure set present; CreateIndex links structure
            // set object 11 to plan object 10.
            Console.WriteLine("Opened plan " + opened_plan.Name + " with structure set " + ((DataModelStructureSet)opened_plan.StructureSet).Name);

            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Patient 1 has plan 1 (object 10) with structure set 2 (object 11) that references the
        /// three CT images (objects 12 to 14) of series 100, and dose 20 (object 15) of the plan.
        /// </summary>
        private static MemoryDataModelAbstraction CreateIndex(string _root)
        {
            var index = new MemoryDataModelAbstraction();
            index.AddPatient(new PatientDMA { ID = 1, PatientFullName = "Doe^Jane", PersonID = "19700101-0001" });
            index.Folders.Add(new FolderDMA { ID = 1, Path = _root });
            Directory.CreateDirectory(_root);
            var files = new Dictionary<long, string> { { 10, "plan.dcm" }, { 11, "rs.dcm" }, { 12, "ct1.dcm" }, { 13, "ct2.dcm" }, { 14, "ct3.dcm" }, { 15, "dose.dcm" } };
            foreach (KeyValuePair<long, string> file in files)
            {
                // Objects 12 to 14 get SeriesID 100, so they are that series' images; objects 10,
                // 11 and 15 get no series.
                index.Objects.Add(new ObjectDMA { ID = file.Key, PatientID = 1, SeriesID = file.Key >= 12 && file.Key <= 14 ? 100 : (long?)null });
                index.Files.Add(new FileDMA { ObjectId = file.Key, RootFolderID = 1, Path = file.Value });
                File.WriteAllText(_root + file.Value, "object " + file.Key);
            }
            index.Plans.Add(new PlanDMA { ID = 1, ObjectID = 10, Name = "Prostate", PlanDateTime = DateTime.Today });
            index.StructureSets.Add(new StructureSet { ID = 2, ObjectID = 11, Name = "Contours" });
            // Link rows use object IDs: plan object 10 and structure set object 11, not plan ID 1
            // or structure set ID 2.
            index.PlanStrSets.Add(new PlanStrSetDMA { PlanID = 10, StructureSetID = 11 });
            index.Series.Add(new Series { ID = 100, Name = "CT" });
            for (long image = 12; image <= 14; ++image)
            {
                index.Images.Add(new ImageDMA { ObjectID = image });
                index.StrSetRefImages.Add(new StrSetRefImageDMA { StructureSetID = 11, ImageID = image });
            }
            index.Doses.Add(new Dose { ID = 20, ObjectID = 15, Columns = 64, Rows = 64, NumberOfFrames = 40 });
            // Links plan object 10 to dose object 15, not to dose ID 20.
            index.DosePlans.Add(new DosePlanDMA { PlanID = 10, DoseID = 15 });
            return index;
        }
    }
}

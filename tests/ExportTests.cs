/*
 * Each test gets a fresh instance, since xUnit builds one per test and then calls Dispose. So
 * every test starts from a new TestIndex whose files are written under its own temporary folder.
 * It exports a selection into an output folder there, then checks which files land in the folder
 * named by today's date and the patient's identification. The export layer works on the same index
 * object the tests edit, and RecordingAction keeps what export reports about its progress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BLCommon;
using DataModelAbstraction;
using NewBL;
using Xunit;

namespace NewBL.Tests
{
    /// <summary>
    /// Exports from an index whose files are written to a temporary folder.
    /// </summary>
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" form (32 hex digits, no hyphens) gives every instance its own folder, so
        /// tests running in parallel never see each other's files.
        /// </summary>
        private readonly string mFolder = Path.Combine(Path.GetTempPath(), "newbl_" + Guid.NewGuid().ToString("N"));
        private readonly string mOutput;
        private readonly MemoryDataModelAbstraction mIndex;
        private readonly INewBL_Export mExport;

        public ExportTests()
        {
            // The root keeps its trailing separator because the missing-file test expects the
            // reported path to be this root followed directly by the file name.
            string root = Path.Combine(mFolder, "data") + Path.DirectorySeparatorChar;
            // The output folder name holds braces, and Folder combines mOutput as it stands, so
            // the expected folders are found only if export treats the path literally too.
            mOutput = Path.Combine(mFolder, "out{1}");
            mIndex = TestIndex.Create(root);
            // Files are written after the index is built, since WriteFiles takes the index to know
            // what to write.
            TestIndex.WriteFiles(mIndex, root);
            // Export reads mIndex itself, so a test that changes a patient row before exporting
            // sees the change in the folder name.
            mExport = new Layers(mIndex).Export;
        }

        public void Dispose()
        {
            // The recursive delete removes both the data and the output folders, with everything
            // exported into them.
            Directory.Delete(mFolder, true);
        }

        /// <summary>
        /// Plan group 3, series group 100 and dose 20 expand to six files: the plan, structure set,
        /// dose and image files plus the two series images 1.dcm and 2.dcm. So progress runs to a
        /// maximum of 6 and reaches it.
        /// </summary>
        [Fact]
        public void ExportCopiesTheSelectionIntoADatedPatientFolder()
        {
            var action = new RecordingAction();
            var changes = new List<string>();
            // The handler reads ExportInProgress when each event arrives, so the list records the
            // value after every change, not only the property name.
            mExport.PropertyChanged += (sender, e) => changes.Add(e.PropertyName + "=" + ((NewBL_Export)sender).ExportInProgress);

            Assert.True(mExport.Export(Selection(new ItemIdentification(3, ItemType.PlanGroup), new ItemIdentification(100, ItemType.SeriesGroup),
                new ItemIdentification(20, ItemType.Dose)), mOutput, "unknown", action));

            Assert.Equal(new[] { "1.dcm", "2.dcm", "dose.dcm", "image.dcm", "plan.dcm", "rs.dcm" }, Exported("Doe^John P001"));
            // The copy must keep the content that TestIndex.WriteFiles gave the series image.
            Assert.Equal("12", File.ReadAllText(Path.Combine(Folder("Doe^John P001"), "1.dcm")));
            // TaskInProgress is set exactly twice: true at the start and false at the end.
            Assert.Equal(new[] { true, false }, action.TaskInProgressHistory);
            Assert.Equal(6, action.ProgressMax);
            Assert.Equal(6, action.ProgressState);
            // No file is missing, so nothing is reported.
            Assert.Empty(action.StatusInformation);
            Assert.Equal(new[] { "ExportInProgress=True", "ExportInProgress=False" }, changes);
        }

        /// <summary>
        /// Doses 20 and 21 both export as dose.dcm, and the second gets the suffix _02. A second
        /// export on the same day goes to a folder whose name gets 02_ after the date, so no file
        /// is overwritten.
        /// </summary>
        [Fact]
        public void RepeatedExportAndFilesOfOneNameKeepEveryFile()
        {
            var doses = Selection(new ItemIdentification(20, ItemType.Dose), new ItemIdentification(21, ItemType.Dose));

            Assert.True(mExport.Export(doses, mOutput, "unknown", null));
            Assert.True(mExport.Export(doses, mOutput, "unknown", null));

            Assert.Equal(new[] { "dose.dcm", "dose_02.dcm" }, Exported("Doe^John P001"));
            Assert.Equal(new[] { "dose.dcm", "dose_02.dcm" }, Exported("02_Doe^John P001"));
            ((PatientDMA)mIndex.Patients.First()).PatientFullName = "Doe{John}";
            // After the patient is renamed to a name with braces, the same numbering applies to
            // the new folder name, which keeps its braces.
            Assert.True(mExport.Export(doses, mOutput, "unknown", null));
            Assert.True(mExport.Export(doses, mOutput, "unknown", null));
            Assert.Equal(new[] { "dose.dcm", "dose_02.dcm" }, Exported("02_Doe{John} P001"));
        }

        /// <summary>
        /// With no full name or person ID, the folder takes the given name "unknown". The structure
        /// set file is deleted first, yet export still returns true, copies the plan file and
        /// reports the missing file's full path in StatusInformation.
        /// </summary>
        [Fact]
        public void ExportFallsBackToTheGivenNameAndReportsMissingFiles()
        {
            var patient = (PatientDMA)mIndex.Patients.First();
            patient.PatientFullName = null;
            patient.PersonID = null;
            File.Delete(Path.Combine(mFolder, "data", "rs.dcm"));
            var action = new RecordingAction();

            Assert.True(mExport.Export(Selection(new ItemIdentification(7, ItemType.StructureSet), new ItemIdentification(3, ItemType.Plan)),
                mOutput, "unknown", action));

            Assert.Equal(new[] { "plan.dcm" }, Exported("unknown"));
            Assert.Equal(new[] { Path.Combine(mFolder, "data") + Path.DirectorySeparatorChar + "rs.dcm" }, action.StatusInformation);
            // A null selection makes export return false.
            Assert.False(mExport.Export(null, mOutput, "unknown", action));
        }

        /// <summary>
        /// Every item goes into one set under key 1; the folders the tests expect carry the
        /// identification of patient 1, Doe^John P001.
        /// </summary>
        private static Dictionary<long, HashSet<IItemIdentification>> Selection(params IItemIdentification[] _items)
        {
            return new Dictionary<long, HashSet<IItemIdentification>> { { 1, new HashSet<IItemIdentification>(_items) } };
        }

        private string Folder(string _patient)
        {
            // Folder names start with today's date as yyyyMMdd and an underscore, followed by the
            // patient part.
            return Path.Combine(mOutput, DateTime.Today.ToString("yyyyMMdd") + "_" + _patient);
        }

        private IEnumerable<string> Exported(string _patient)
        {
            // Ordinal order keeps the expected lists independent of culture. It puts dose.dcm
            // before dose_02.dcm because '.' (0x2E) sorts before '_' (0x5F).
            return Directory.GetFiles(Folder(_patient)).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal);
        }

        /// <summary>
        /// Each set of TaskInProgress is appended, and reading it gives the last value. A read
        /// before any set throws, as Last does on an empty list.
        /// </summary>
        private class RecordingAction : IAction
        {
            public List<bool> TaskInProgressHistory { get; } = new List<bool>();
            public bool TaskInProgress { get => TaskInProgressHistory.Last(); set => TaskInProgressHistory.Add(value); }
            public int ProgressMax { get; set; }
            public int ProgressState { get; set; }
            public IList<string> StatusInformation { get; } = new List<string>();
        }
    }
}

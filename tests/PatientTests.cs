/*
 * Tests patient queries and the patient layer over TestIndex. They cover paging, sorting and
 * filtering of the patient list, facts about one patient, and the lists of a patient's items. They
 * also cover the can-open state of a patient's plan, and the PatientAdded event following
 * whichever index the getter gives.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DataModelAbstraction;
using NewBL;
using Usuals.EventTools;
using Xunit;

namespace NewBL.Tests
{
    public class PatientTests
    {
        [Fact]
        public void PatientListPagesSortsAndFilters()
        {
            var index = TestIndex.Create();
            var layers = new Layers(index);
            // Each provider wraps AllPatientsProvider with a sort rule and an optional filter, and
            // reads the index through the getter.
            var by_name = new PatientsProvider(new AllPatientsProvider(layers.PatientQueries, PatientSortRule.Name, null), () => index);
            var by_person = new PatientsProvider(new AllPatientsProvider(layers.PatientQueries, PatientSortRule.PersonID, null), () => index);
            // Patient 1, Doe^John P001, contains p00 but not SMITH, and the filtered list keeps
            // only patient 2, so every term has to match.
            var filtered = new PatientsProvider(new AllPatientsProvider(layers.PatientQueries, PatientSortRule.Name,
                new[] { "p00", "SMITH" }.AsQueryable()), () => index);

            Assert.Equal(3, by_name.Count());
            // Sorted by name, the range starting at 1 with count 2 skips the first of the three
            // patients and gives the other two.
            Assert.Equal(new[] { "Doe^John", "Smith^Anna" }, by_name.PatientsRange(1, 2).Select(patient => patient.Name));
            // A count of 10, beyond the three patients, just gives all three, here in person ID
            // order.
            Assert.Equal(new[] { "A003", "P001", "P002" }, by_person.PatientsRange(0, 10).Select(patient => patient.PersonID));
            Assert.Equal(1, filtered.Count());
            Assert.Equal(2, filtered.PatientsRange(0, 10).Single().ObjectID);
            // The query layer pages too: start 1 with count 1 gives patient 2 alone.
            Assert.Equal(new long[] { 2 }, layers.PatientQueries.PatientsRange(index, 1, 1).Select(patient => patient.ID));
            // Object 14 belongs to patient 1.
            Assert.Equal(1, layers.PatientQueries.GetObjectPatientID(14, index));
        }

        [Fact]
        public async Task PatientFacts()
        {
            var patient_bl = new Layers(TestIndex.Create()).Patient;

            // The identification is the full name, a space and the person ID, the same text the
            // export folders use.
            Assert.Equal("Doe^John P001", patient_bl.GetPatientIdentitfication(1));
            Assert.Equal(new DateTime(1970, 1, 1), await patient_bl.GetPatientBornDateAsync(1, null));
            Assert.Equal(new DateTime(2026, 3, 1), await TestIndex.Answer<DateTime?>(set => patient_bl.GetPatientNewestPlanDateTimeAsync(1, set)));
            Assert.Equal(2, await TestIndex.Answer<int>(set => patient_bl.GetPlanCountAsync(1, set)));
            // Patient 1 has two plans, the complete one and the stub one, yet GetSinglePlanAsync
            // gives the complete one; patient 2 has no plan and gets null.
            Assert.Equal(TestIndex.PlanID, await patient_bl.GetSinglePlanAsync(1));
            Assert.Null(await patient_bl.GetSinglePlanAsync(2));
            // Object 16 maps to patient 1, and an unknown object maps to null.
            Assert.Equal(1, await patient_bl.GetObjectPatientIDAsync(16));
            Assert.Null(await patient_bl.GetObjectPatientIDAsync(99));
        }

        [Fact]
        public async Task PatientItemsListCompletePlansBeforeStubPlans()
        {
            var patient_bl = new Layers(TestIndex.Create()).Patient;

            // The complete plan comes before the stub plan.
            Assert.Equal(new long[] { TestIndex.PlanID, TestIndex.StubPlanID }, (await patient_bl.GetPlansAsync(1, null)).Select(plan => plan.ID));
            Assert.Equal(new long[] { 21, 20 }, (await patient_bl.GetDosesAsync(1)).Select(dose => dose.ID));
            // RT images are sorted before comparing, since only which ones appear is checked.
            Assert.Equal(new long[] { 30, 31 }, (await patient_bl.GetRTImagesAsync(1)).Select(rtimage => rtimage.ID).OrderBy(id => id));
            Assert.Equal(new long[] { 7 }, (await patient_bl.GetStructureSetsAsync(1)).Select(structure_set => structure_set.ID));
            Series series = (await patient_bl.GetSeriesAsync(1)).Single();
            // The single series 100 is CT with two objects and carries its newest date.
            Assert.Equal((100L, "CT", 2, new DateTime(2026, 1, 2)), (series.ID, series.Modalilty, series.NumberOfObjects, series.NewestDateTime.Value));
            // A patient without plans gives an empty list, not null.
            Assert.Empty(await patient_bl.GetPlansAsync(2, null));
        }

        [Fact]
        public async Task CanOpenPatientPlanStateNeedsOneOpenablePlan()
        {
            var index = TestIndex.Create();
            var patient_bl = new Layers(index).Patient;

            // With the complete plan and the stub plan, patient 1 has more than one plan; patient
            // 2 has none.
            Assert.Equal(CanOpenPatientPlanState.MORE_PLANS_AVAILABLE, await patient_bl.CanOpenPatientPlanStateAsync(1, null));
            Assert.Equal(CanOpenPatientPlanState.PLAN_NOT_AVAILABLE, await patient_bl.CanOpenPatientPlanStateAsync(2, null));
            // Clearing the dose and RT image stub plan links leaves only the complete plan to
            // count, so the state becomes PLAN_TO_OPEN.
            index.DoseStubPlans.Clear();
            index.RTImageStubPlans.Clear();
            Assert.Equal(CanOpenPatientPlanState.PLAN_TO_OPEN, await patient_bl.CanOpenPatientPlanStateAsync(1, null));
            // Without the structure set's loaded image links, the one plan is missing images, as
            // PlanTests also finds for that plan alone.
            index.StrSetRefImages.Clear();
            Assert.Equal(CanOpenPatientPlanState.PLAN_MISSING_IMAGES, await patient_bl.CanOpenPatientPlanStateAsync(1, null));
        }

        [Fact]
        public void PatientAddedFollowsTheCurrentIndex()
        {
            var first = TestIndex.Create();
            var current = first;
            // The layer reads the index through a lambda that captures the variable current, so
            // reassigning current changes the index it gets.
            var patient_bl = new NewBL_ClassFactory().CreatePatientBL(() => current, null, null, null);
            int added = 0;
            patient_bl.PatientAdded += (sender, e) => ++added;

            // Adding to the index it reads raises PatientAdded once.
            first.AddPatient(new PatientDMA { ID = 4 });
            Assert.Equal(1, added);

            current = new MemoryDataModelAbstraction();
            // After DataModelChanged, adding to the old index raises nothing and adding to the new
            // one raises once. So the count goes from 1 to 2, not 3.
            patient_bl.DataModelChanged();
            first.AddPatient(new PatientDMA { ID = 5 });
            current.AddPatient(new PatientDMA { ID = 6 });
            Assert.Equal(2, added);
        }
    }
}

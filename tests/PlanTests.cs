/*
 * Tests the plan layer and plan queries over TestIndex, which has a complete plan and a stub plan.
 * They cover the complete plan's facts and the order in which CanOpenPlanStateAsync reports
 * missing parts. They also cover when a plan has full dose, how referenced images are rated, the
 * three values of HasStructureSetAsync and how GetPlanType maps type numbers. Several tests edit
 * index tables between calls, since the layer reads that same index object.
 */
using System.Linq;
using System.Threading.Tasks;
using DataModelAbstraction;
using NewBL;
using Xunit;

namespace NewBL.Tests
{
    public class PlanTests
    {
        [Fact]
        public async Task PlanFacts()
        {
            var plan_bl = new Layers(TestIndex.Create()).Plan;
            const long plan = TestIndex.PlanID;

            Assert.Equal(NewBL_PlanType.EXTERNAL_PHOTON, plan_bl.GetPlanType(2, 5, 0));
            // Only the complete plan counts as completed; the stub plan does not.
            Assert.True(plan_bl.IsPlanCompleted(plan));
            Assert.False(plan_bl.IsPlanCompleted(TestIndex.StubPlanID));
            Assert.True(await TestIndex.Answer<bool?>(set => plan_bl.HasStructureSetAsync(plan, set)));
            Assert.Equal(7, (await TestIndex.Answer<StructureSet>(set => plan_bl.GetStructureSetAsync(plan, set))).ID);
            Assert.True(await TestIndex.Answer<bool>(set => plan_bl.HasAnyDoseAsync(plan, set)));
            Assert.True(await TestIndex.Answer<bool>(set => plan_bl.HasFullDoseAsync(plan, set)));
            Assert.Equal(NewBL_ReferencedImagesState.ALL_REFERENCED_IMAGES_LOADED,
                await TestIndex.Answer<NewBL_ReferencedImagesState>(set => plan_bl.GetReferencedImagesStateAsync(plan, set)));
            // With structure set, images and dose present, the plan can be opened.
            Assert.Equal(NewBL_CanOpenPlanState.PLAN_TO_OPEN, await TestIndex.Answer<NewBL_CanOpenPlanState>(set => plan_bl.CanOpenPlanStateAsync(plan, set)));
            Assert.True(await plan_bl.HasRTImageAsync(plan));
            // The stub plan has no beams, yet it still reports an RT image.
            Assert.True(await plan_bl.HasRTImageAsync(TestIndex.StubPlanID));
            Beam beam = (await plan_bl.GetBeamsForPlanAsync(plan)).Single();
            // Beam 40 belongs to plan object 10 and has both dose and RT image.
            Assert.Equal((40L, 10L, true, true), (beam.ID, beam.PlanObjectID, beam.HasDose, beam.HasRTImage));
            Assert.Equal(new long[] { 50 }, (await plan_bl.GetApplicationSetupsForPlanAsync(plan, null)).Select(setup => setup.ID));
            // The stub plan's beam list is empty rather than null.
            Assert.Empty(await plan_bl.GetBeamsForPlanAsync(TestIndex.StubPlanID));
        }

        [Fact]
        public async Task CanOpenPlanStateReportsTheFirstMissingPart()
        {
            var index = TestIndex.Create();
            var plan_bl = new Layers(index).Plan;
            var state = new System.Func<long, Task<NewBL_CanOpenPlanState>>(plan => TestIndex.Answer<NewBL_CanOpenPlanState>(set => plan_bl.CanOpenPlanStateAsync(plan, set)));

            // The stub plan and the unknown plan 98 are equally not available.
            Assert.Equal(NewBL_CanOpenPlanState.PLAN_NOT_AVAILABLE, await state(TestIndex.StubPlanID));
            Assert.Equal(NewBL_CanOpenPlanState.PLAN_NOT_AVAILABLE, await state(98));
            index.StrSetRefImages.Clear();
            Assert.Equal(NewBL_CanOpenPlanState.PLAN_MISSING_IMAGES, await state(TestIndex.PlanID));
            // With both the image links and the structure set link gone, the state names the
            // structure set, so that part is checked before the images.
            index.PlanStrSets.Clear();
            Assert.Equal(NewBL_CanOpenPlanState.PLAN_MISSING_STRUCTURESET, await state(TestIndex.PlanID));
        }

        [Fact]
        public async Task FullDoseNeedsAPlanSumOrAUsableDoseForEveryBeam()
        {
            var index = TestIndex.Create();
            var plan_bl = new Layers(index).Plan;
            // Dose 0 is changed in place, so the layer sees the new values on its next read of the
            // index.
            var dose = (Dose)index.Doses[0];

            // With summation type 5, the single beam's dose still gives full dose; adding beam 41,
            // which has no dose, makes it false.
            dose.DoseSummationType = 5;
            Assert.True(await TestIndex.Answer<bool>(set => plan_bl.HasFullDoseAsync(TestIndex.PlanID, set)));
            index.Beams.Add(new Beam { ID = 41, PlanObjectID = 10 });
            Assert.False(await TestIndex.Answer<bool>(set => plan_bl.HasFullDoseAsync(TestIndex.PlanID, set)));
            // Summation type 2 with one row still gives false, and beam 40 loses HasDose, so a
            // dose with one row does not count as usable.
            dose.DoseSummationType = 2;
            dose.Rows = 1;
            Assert.False(await TestIndex.Answer<bool>(set => plan_bl.HasFullDoseAsync(TestIndex.PlanID, set)));
            Assert.False((await plan_bl.GetBeamsForPlanAsync(TestIndex.PlanID)).First().HasDose);
        }

        [Fact]
        public void DoseQueriesOfAnUnknownPlanFindNoDose()
        {
            var index = TestIndex.Create();
            var plan_queries = new Layers(index).PlanQueries;

            // An unknown plan gives false and an empty beam list, not null or an exception.
            Assert.False(plan_queries.HasPlanSummationDose(98, index));
            Assert.Empty(plan_queries.GetBeamsWithUsableDose(98, index));
        }

        [Fact]
        public async Task ReferencedImagesStateComparesLoadedAndStubImages()
        {
            var index = TestIndex.Create();
            var plan_bl = new Layers(index).Plan;
            var state = new System.Func<Task<NewBL_ReferencedImagesState>>(() =>
                TestIndex.Answer<NewBL_ReferencedImagesState>(set => plan_bl.GetReferencedImagesStateAsync(TestIndex.PlanID, set)));

            // A stub image referenced by structure set 11 alongside its loaded images gives
            // NOT_ALL_REFERENCED_IMAGES_LOADED. Removing the loaded links gives
            // ANY_REFERENCED_IMAGE_LOADED, and removing the stub link too leaves no referenced
            // images.
            index.StubImages.Add(new StubImageDMA { ID = 1, SOPInstanceUID = "1.2.3" });
            index.StrSetRefStubImages.Add(new StrSetRefStubImageDMA { StructureSetID = 11, StubImageID = 1 });
            Assert.Equal(NewBL_ReferencedImagesState.NOT_ALL_REFERENCED_IMAGES_LOADED, await state());
            index.StrSetRefImages.Clear();
            Assert.Equal(NewBL_ReferencedImagesState.ANY_REFERENCED_IMAGE_LOADED, await state());
            index.StrSetRefStubImages.Clear();
            Assert.Equal(NewBL_ReferencedImagesState.NOT_REFERENCED_IMAGES, await state());
        }

        [Fact]
        public async Task HasStructureSetIsNullWithoutAnyStructureSet()
        {
            var index = TestIndex.Create();
            var plan_bl = new Layers(index).Plan;

            // A plan linked only to a stub structure set gives false and no structure set. With no
            // link at all, HasStructureSetAsync gives null, so the three values tell loaded, stub
            // only and none apart.
            index.PlanStrSets.Clear();
            index.PlanStubStrSets.Add(new PlanStubStrSetDMA { PlanID = 10, StubStructureSetID = 1 });
            Assert.False(await TestIndex.Answer<bool?>(set => plan_bl.HasStructureSetAsync(TestIndex.PlanID, set)));
            Assert.Null(await TestIndex.Answer<StructureSet>(set => plan_bl.GetStructureSetAsync(TestIndex.PlanID, set)));
            index.PlanStubStrSets.Clear();
            Assert.Null(await TestIndex.Answer<bool?>(set => plan_bl.HasStructureSetAsync(TestIndex.PlanID, set)));
        }

        /// <summary>
        /// Plan type 0 is UNDEFINED, and types without a mapping are UNKNOWN. Type 2 is read by its
        /// external subtype, falling back to EXTERNAL for 1. Type 3 is read by its brachy type,
        /// falling back to BRACHY for 1; an external subtype of 5 does not change a type 3 plan (3,
        /// 5, 2 is BRACHY_MANUAL).
        /// </summary>
        [Theory]
        [InlineData(0, 5, 3, NewBL_PlanType.UNDEFINED)]
        [InlineData(1, 5, 3, NewBL_PlanType.UNKNOWN)]
        [InlineData(9, 0, 0, NewBL_PlanType.UNKNOWN)]
        [InlineData(2, 2, 0, NewBL_PlanType.EXTERNAL_PROTON)]
        [InlineData(2, 3, 0, NewBL_PlanType.EXTERNAL_ELECTRON)]
        [InlineData(2, 4, 0, NewBL_PlanType.EXTERNAL_NEUTRON)]
        [InlineData(2, 6, 0, NewBL_PlanType.EXTERNAL_PHOTON_ELECTRON)]
        [InlineData(2, 1, 3, NewBL_PlanType.EXTERNAL)]
        [InlineData(3, 5, 2, NewBL_PlanType.BRACHY_MANUAL)]
        [InlineData(3, 0, 3, NewBL_PlanType.BRACHY_HDR)]
        [InlineData(3, 0, 4, NewBL_PlanType.BRACHY_MDR)]
        [InlineData(3, 0, 5, NewBL_PlanType.BRACHY_LDR)]
        [InlineData(3, 0, 6, NewBL_PlanType.BRACHY_PDR)]
        [InlineData(3, 0, 1, NewBL_PlanType.BRACHY)]
        public void PlanTypeMapsSubtypesAndFallsBack(int _type, int _external_subtype, int _brachy_type, NewBL_PlanType _expected)
        {
            // The layer is built with null arguments, so GetPlanType needs no index.
            Assert.Equal(_expected, new NewBL_ClassFactory().CreatePlanBL(null, null).GetPlanType(_type, _external_subtype, _brachy_type));
        }
    }
}

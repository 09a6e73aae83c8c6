/*
 * Checks that the plan, dose, RT image and structure set layers turn IDs from the filled test
 * index into object IDs. A plan group gathers the plan together with every object linked to it,
 * and unknown IDs yield nothing. A dose without frames can be left out on request.
 */
using System.Linq;
using System.Threading.Tasks;
using DataModelAbstraction;
using NewBL;
using Xunit;

namespace NewBL.Tests
{
    public class SelectionTests
    {
        [Fact]
        public async Task ObjectIdsOfASelection()
        {
            var layers = new Layers(TestIndex.Create());

            // The group of artificial plan ID 6 holds plan 10, structure set 11, its images 12 and
            // 13, dose 14 and RT image 15; sorting lets the comparison ignore the order the layer
            // returns.
            Assert.Equal(new long[] { 10, 11, 12, 13, 14, 15 },
                (await layers.Plan.GetObjectIdsOfPlanRelatedObjectsAsync(TestIndex.PlanID, IdType.ArtificialId, ItemType.PlanGroup)).OrderBy(id => id));
            Assert.Equal(new long[] { 16, 17 },
                (await layers.Plan.GetObjectIdsOfPlanRelatedObjectsAsync(TestIndex.StubPlanID, IdType.ArtificialId, ItemType.StubPlanGroup)).OrderBy(id => id));
            // Original ID 3 and artificial ID 6 must both resolve to the same plan object 10.
            Assert.Equal(new long[] { 10 }, await layers.Plan.GetPlanObjectIDsAsync(new long[] { 3 }, IdType.OriginalId));
            Assert.Equal(new long[] { 10 }, await layers.Plan.GetPlanObjectIDsAsync(new long[] { TestIndex.PlanID }, IdType.ArtificialId));
            Assert.Equal(new long[] { 14, 16 }, (await layers.Dose.GetDoseObjectIDsAsync(new long[] { 20, 21 }, IdType.OriginalId)).OrderBy(id => id));
            // The unknown RT image 99 is dropped rather than failing the call, which leaves only
            // object 15.
            Assert.Equal(new long[] { 15 }, await layers.RTImage.GetRTImageObjectIDsAsync(new long[] { 30, 99 }, IdType.OriginalId));
            Assert.Equal(new long[] { 11 }, await layers.StructureSet.GetStructureSetObjectIDsAsync(new long[] { 7 }, IdType.OriginalId));
        }

        [Fact]
        public async Task PlanGroupSelectionRules()
        {
            var index = TestIndex.Create();
            var plan_bl = new Layers(index).Plan;
            ((Dose)index.Doses[0]).NumberOfFrames = 0;

            // Dose 20, the first dose row, now has zero frames; it still belongs to the group by
            // default, but with the final argument set to true the next call expects it to be left
            // out.
            Assert.Contains(14L, await plan_bl.GetObjectIdsOfPlanRelatedObjectsAsync(TestIndex.PlanID, IdType.ArtificialId, ItemType.PlanGroup));
            Assert.DoesNotContain(14L, await plan_bl.GetObjectIdsOfPlanRelatedObjectsAsync(TestIndex.PlanID, IdType.ArtificialId, ItemType.PlanGroup, null, true));
            Assert.Contains(10L, await plan_bl.GetObjectIdsOfPlanRelatedObjectsAsync(3, IdType.OriginalId, ItemType.PlanGroup));
            // The unknown plan ID 98 gives an empty result, and so does asking for ItemType.Dose
            // instead of a group type.
            Assert.Empty(await plan_bl.GetObjectIdsOfPlanRelatedObjectsAsync(98, IdType.ArtificialId, ItemType.PlanGroup));
            Assert.Empty(await plan_bl.GetObjectIdsOfPlanRelatedObjectsAsync(TestIndex.PlanID, IdType.ArtificialId, ItemType.Dose));
        }
    }
}

using System;
using System.Threading.Tasks;
using BL;
using BLCommon;
using DM;
using NewBL;
using Xunit;

namespace NewBL.Tests
{
    /// <summary>
    /// Opens plans and series through PartialDataModelPopulatorSupport on the stand-in framework,
    /// by object ID (database) and by file (in-memory).
    /// </summary>
    public class OpeningTests
    {
        private readonly DataModelAbstraction.MemoryDataModelAbstraction mIndex = TestIndex.Create();
        private readonly Layers mLayers;
        private readonly DataFramework mFramework;

        public OpeningTests()
        {
            mLayers = new Layers(mIndex);
            mFramework = new DataFramework(() => mIndex);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task PlanOpensWithItsStructureSet(bool _use_database)
        {
            // The plan comes with structure set object 11, so opening a plan also loads the
            // structure set linked to it.
            var plan = Assert.IsType<DataModelPlan>(await Open(_use_database, support => support.StartPopulatePlanRelatedObjectsAsync(TestIndex.PlanID, mLayers.Plan)));

            Assert.Equal(("Plan A", 11L), (plan.Name, ((DataModelStructureSet)plan.StructureSet).ObjectID));
            // Opening must not record any loading error.
            Assert.Empty(mFramework.LoadingInformations.Errors);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task SeriesOpensWithItsImages(bool _use_database)
        {
            // Series 100 of patient 1 opens with its two images, matching the NumberOfObjects that
            // PatientTests expects.
            var series = Assert.IsType<DataModelSeries>(await Open(_use_database, support => support.StartPopulateSeriesObjectsAsync(1, 100, mLayers.Series)));

            Assert.Equal((100L, 2), (series.ID, series.NumberOfImages));
        }

        [Fact]
        public async Task UnknownPlanEndsWithNoDataError()
        {
            // An unknown plan still raises the finished event, with null, so the wait ends; one
            // NO_DATA_OBJECTS error from the database source is recorded.
            Assert.Null(await Open(true, support => support.StartPopulatePlanRelatedObjectsAsync(98, mLayers.Plan)));

            Assert.Equal(Tuple.Create(PopulatorError.NO_DATA_OBJECTS, ErrorSource.Database), Assert.Single(mFramework.LoadingInformations.Errors));
        }

        private Task<IDataCommon> Open(bool _use_database, Action<PartialDataModelPopulatorSupport> _start)
        {
            var support = new PartialDataModelPopulatorSupport(mFramework, _use_database, mLayers.ObjectQueries, mIndex);
            // RunContinuationsAsynchronously keeps the awaiting test from continuing inside
            // SetResult, that is, inside the event handler while the populator is still raising
            // the event.
            var opened = new TaskCompletionSource<IDataCommon>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The handler is attached before starting because the event can fire during _start
            // itself; a second raise would make SetResult throw.
            support.OpenableDataInitializationFinished += (sender, e) => opened.SetResult(e.ObjectAdded);
            _start(support);
            // WaitAsync turns an event that never fires into a TimeoutException after 10 seconds,
            // so the test fails instead of hanging.
            return opened.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }
    }
}

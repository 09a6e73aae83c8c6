/*
 * Checks series answers against the test index. Patient 1's CT series 100 can be opened, belongs
 * to patient 1 and holds objects 12 and 13. Patient 2, who has no objects, gives SERIES_NO_IMAGES,
 * as does the unknown series 99, which also has no patient.
 */
using System.Linq;
using System.Threading.Tasks;
using NewBL;
using Xunit;

namespace NewBL.Tests
{
    public class SeriesTests
    {
        [Fact]
        public async Task SeriesOpensWithImagesOfThePatient()
        {
            var index = TestIndex.Create();
            var layers = new Layers(index);
            var series_bl = layers.Series;

            // CanOpenSeriesStateAsync reports only through its callback, so Answer turns that
            // callback into a task the test can await.
            Assert.Equal(CanOpenImageSeriesState.SERIES_TO_OPEN,
                await TestIndex.Answer<CanOpenImageSeriesState>(set => series_bl.CanOpenSeriesStateAsync(1, 100, set)));
            Assert.Equal(CanOpenImageSeriesState.SERIES_NO_IMAGES,
                await TestIndex.Answer<CanOpenImageSeriesState>(set => series_bl.CanOpenSeriesStateAsync(2, 100, set)));
            Assert.Equal(CanOpenImageSeriesState.SERIES_NO_IMAGES, layers.SeriesQueries.GetCanOpenImageSeriesState(1, 99, index));
            Assert.Equal(1, await series_bl.GetSeriesPatientIDAsync(100));
            Assert.Null(await series_bl.GetSeriesPatientIDAsync(99));
            Assert.Equal(new long[] { 12, 13 }, (await series_bl.GetObjectIdsOfSeriesObjectsAsync(1, 100)).OrderBy(id => id));
        }
    }
}

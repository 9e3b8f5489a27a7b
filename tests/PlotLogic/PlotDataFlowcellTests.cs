/*
 * Checks the per-tile heat maps that PlotDataCycle's flowcell counterpart,
 * PlotDataFlowcell.GetPlotData, builds, and FlowcellData's own bounds checks and scaling. Values
 * are indexed by lane, tile slot, X bin and Y bin, and tiles that the filter drops keep a null
 * name. The colour scale spans only the values that were placed.
 */
using InterOp.Logic.Utils;
using InterOp.Model.Enums;
using InterOp.Plot.Logic;
using Xunit;

namespace Tests.PlotLogic
{
    public class PlotDataFlowcellTests
    {
        [Fact]
        public void HeatMap_PutsEachFilteredTileValueAtItsPlaceAndScalesToThem()
        {
            var run = PlotRun.New();
            PlotRun.AddTiles(run, new float[] { 1e6f, 3e6f, 2e6f, 4e6f }, new float[] { 1e6f, 1e6f, 1e6f, 1e6f });

            // Lane 2 holds tiles with 2e6 and 4e6 clusters, which appear as 2 and 4, so counts are
            // shown in millions.
            var data = PlotDataFlowcell.GetPlotData(run, MetricType.ClusterCount, new FilterOptions { Lane = 2 }, false);

            // One surface: one column of two rows per lane.
            Assert.Equal(1, data.ColumnCount);
            Assert.Equal(2, data.RowCount);
            Assert.Equal(2f, data.TileValuesByLane[1][0][0][0]);
            Assert.Equal(4f, data.TileValuesByLane[1][1][0][0]);
            Assert.Equal(new[] { "1101", "1102" }, data.TileNamesByLane[1]);
            Assert.All(data.TileNamesByLane[0], Assert.Null);
            Assert.Equal(2f, data.Axis.Min);
            Assert.Equal(4f, data.Axis.Max);
            Assert.Equal("FC1 Clusters", data.Title);
        }

        [Fact]
        public void HeatMap_FilterThatLeavesNoTilesGivesAnEmptyMapAndZeroScale()
        {
            var run = PlotRun.New();
            PlotRun.AddTiles(run, new float[] { 1e6f, 3e6f, 2e6f, 4e6f }, new float[] { 1e6f, 1e6f, 1e6f, 1e6f });

            // No tile carries number 5, so nothing is placed and the scale collapses to 0 at both
            // ends.
            var data = PlotDataFlowcell.GetPlotData(run, MetricType.ClusterCount, new FilterOptions { TileNumber = 5 }, false);

            Assert.All(data.TileNamesByLane, lane => Assert.All(lane, Assert.Null));
            Assert.Equal(0f, data.Axis.Min);
            Assert.Equal(0f, data.Axis.Max);
        }

        [Fact]
        public void HeatMap_PercentPfClustersIsPfOverRawClusters()
        {
            var run = PlotRun.New();
            PlotRun.AddTiles(run, new float[] { 100, 100, 100, 100 }, new float[] { 50, 75, 80, 90 });

            var data = PlotDataFlowcell.GetPlotData(run, MetricType.PercentPfClusters, new FilterOptions { Read = 1 }, false);

            // Lane 1, tile 1102 has 75 PF out of 100 clusters, which is 75 percent; the second
            // tile of lane 2 gives 90.
            Assert.Equal(75f, data.TileValuesByLane[0][1][0][0]);
            Assert.Equal(90f, data.TileValuesByLane[1][1][0][0]);
        }

        [Fact]
        public void FlowcellData_AutoScaleIgnoresZeroAndRejectsOutOfRangeTiles()
        {
            var data = new FlowcellData(1, 1, 2);
            // Both calls fall outside the map's layout and return false; only the third call
            // stores a value.
            Assert.False(data.AddData(2, 1, "x", 5));
            Assert.False(data.AddData(1, 3, "x", 5));
            Assert.True(data.AddData(1, 2, "1102", 7));

            // Zero values are left out of the scale, so the empty slot does not pull Min down, and
            // both ends equal the one stored value, 7.
            data.AutoScale();

            Assert.Equal(7f, data.Axis.Min);
            Assert.Equal(7f, data.Axis.Max);
        }
    }
}

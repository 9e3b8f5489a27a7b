/*
 * Checks the issue plots: per-cycle counts of each issue kind, and a flowcell heat map of issues
 * per tile. Each RunIssues record carries one flag per IssueColumnOrder entry, in that order.
 */
using System.Collections.Generic;
using System.Linq;
using InterOp.Logic.Utils;
using InterOp.Model;
using InterOp.Plot.Logic;
using Xunit;

namespace Tests.PlotLogic
{
    public class PlotRunIssuesTests
    {
        private static List<RunIssues> Issues()
        {
            return new List<RunIssues>
            {
                new RunIssues { Lane = 1, Tile = 1101, Cycle = 1, Issues = new[] { true, false, false, false, false } },
                new RunIssues { Lane = 1, Tile = 1102, Cycle = 1, Issues = new[] { true, true, false, false, false } },
                new RunIssues { Lane = 2, Tile = 1101, Cycle = 3, Issues = new[] { false, false, false, false, true } },
            };
        }

        [Fact]
        public void IssuesByCycle_CountsEachIssueKindPerCycle()
        {
            // Passing null for the mask shows every kind as its own series.
            var plot = PlotIssueByCycle.GetPlotData(Issues(), null, 3);

            Assert.Equal(System.Enum.GetNames(typeof(IssueColumnOrder)), plot.Series.Select(s => s.Title));
            // Two records flag the first kind at cycle 1, so it reads 2 there and 0 at cycles 2
            // and 3.
            Assert.Equal(new float[] { 2, 0, 0 }, plot.Series[0].DataPoints.Cast<Point>().Select(p => p.YValue));
            Assert.Equal(new float[] { 1, 0, 0 }, plot.Series[1].DataPoints.Cast<Point>().Select(p => p.YValue));
            Assert.Equal(new float[] { 0, 0, 1 }, plot.Series[4].DataPoints.Cast<Point>().Select(p => p.YValue));
            Assert.Equal(5f, plot.Axes.X.Max);

            // The mask keeps only the second kind.
            var shown = PlotIssueByCycle.GetPlotData(Issues(), new[] { false, true, false, false, false }, 3);
            Assert.Equal("ZeroPfClusterCount", shown.Series.Single().Title);
            // An empty list of records gives no plot.
            Assert.Null(PlotIssueByCycle.GetPlotData(new List<RunIssues>(), null, 3));
        }

        [Fact]
        public void IssueHeatMap_CountsIssuesPerTileForAllOrOneKind()
        {
            var run = PlotRun.New();
            PlotRun.AddTiles(run, new float[] { 1, 1, 1, 1 }, new float[] { 1, 1, 1, 1 });

            var all = PlotDataFlowcellIssues.GetPlotData(run, Issues(), new FilterOptions(), 0);
            // With kind 0 each record counts once, so lane 1 tile 1102 reads 1 even though it sets
            // two flags.
            Assert.Equal(new[] { 1f, 1f }, new[] { all.TileValuesByLane[0][0][0][0], all.TileValuesByLane[0][1][0][0] });
            Assert.Equal(new[] { 1f, 0f }, new[] { all.TileValuesByLane[1][0][0][0], all.TileValuesByLane[1][1][0][0] });
            // Tiles without issues are plotted as 0, so they are named too.
            Assert.Equal("1102", all.TileNamesByLane[1][1]);
            Assert.Equal("All Issues", all.Subtitle);

            // Kind 5 is the fifth flag, which only lane 2 tile 1101 sets; the lane filter leaves
            // lane 1 unnamed.
            var registration = PlotDataFlowcellIssues.GetPlotData(run, Issues(), new FilterOptions { Lane = 2 }, 5);
            Assert.Equal("RegistrationFailure", registration.Subtitle);
            Assert.Equal(1f, registration.TileValuesByLane[1][0][0][0]);
            Assert.Null(registration.TileNamesByLane[0][0]);
            // The scale spans from 0, the tile without the issue, to 1.
            Assert.Equal(0f, registration.Axis.Min);
            Assert.Equal(1f, registration.Axis.Max);
        }
    }
}

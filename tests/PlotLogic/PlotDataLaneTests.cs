/*
 * Checks PlotDataLane.GetPlotData, which gives one candlestick per lane for a tile metric. Density
 * adds a second PF series, but percent PF does not.
 */
using System.Linq;
using InterOp.Logic.Utils;
using InterOp.Plot.Logic;
using Xunit;

namespace Tests.PlotLogic
{
    public class PlotDataLaneTests
    {
        [Fact]
        public void DensityByLane_GivesRawAndPfCandlesticksPerLane()
        {
            var run = PlotRun.New();
            PlotRun.AddTiles(run, new float[] { 1e6f, 2e6f, 3e6f, 4e6f }, new float[] { 0.8e6f, 1.6e6f, 2.4e6f, 3.2e6f });

            // "Density" is the name the Analysis view hands in.
            var plot = PlotDataLane.GetPlotData(run, "Density", new FilterOptions());

            Assert.Equal(2, plot.Series.Count);
            var raw = plot.Series[0].DataPoints.Cast<Candlestick>().ToList();
            var pf = plot.Series[1].DataPoints.Cast<Candlestick>().ToList();
            Assert.Equal(new float[] { 1, 2 }, raw.Select(c => c.XValue));
            Assert.Equal(new[] { 150f, 350f }, raw.Select(c => c.P50));
            Assert.Equal(new[] { 120f, 280f }, pf.Select(c => c.P50));
            Assert.Equal(new[] { 2, 2 }, plot.NumberOfPoints);
            Assert.Equal("Cluster Density (K/mm2)", plot.Axes.Y.Title);
            Assert.Equal(3f, plot.Axes.X.Max);
            // The Y range tops out at the largest raw density, 400, times 1.2 plus 0.0001.
            Assert.Equal(1.2f * 400 + 0.0001f, plot.Axes.Y.Max, 3);
        }

        [Fact]
        public void LaneFilter_LeavesOnlyThatLaneAndNoPfSeriesForOtherMetrics()
        {
            var run = PlotRun.New();
            PlotRun.AddTiles(run, new float[] { 1e6f, 2e6f, 3e6f, 4e6f }, new float[] { 0.5e6f, 1.5e6f, 3e6f, 1e6f });

            var plot = PlotDataLane.GetPlotData(run, "PercentPf", new FilterOptions { Lane = 2 });

            var stick = (Candlestick)plot.Series.Single().DataPoints.Single();
            Assert.Equal(2f, stick.XValue);
            // Lane 2 has 3e6 of 3e6 and 1e6 of 4e6 clusters passing filter, which is 100 and 25
            // percent, and their median is 62.5.
            Assert.Equal(62.5f, stick.P50, 3);
        }
    }
}

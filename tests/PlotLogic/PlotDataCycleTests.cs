/*
 * Checks PlotDataCycle.GetPlotData, which turns a run's per-tile, per-cycle metrics into a plot. A
 * scalar metric gives one candlestick series across cycles, and a channel metric with no channel
 * filter gives one trendline of means per image channel. A run with nothing stored gives an empty
 * series, and a null run gives null.
 */
using System.Linq;
using InterOp.Logic.Utils;
using InterOp.Model.Metrics;
using InterOp.Plot.Logic;
using Xunit;

namespace Tests.PlotLogic
{
    public class PlotDataCycleTests
    {
        [Fact]
        public void ByCycle_GivesOneCandlestickPerCycleWithQuartilesAndOutliers()
        {
            var run = PlotRun.New();
            var values = new[] { new float[] { 10, 11, 12, 13 }, new float[] { 20, 21, 22, 23 }, new float[] { 30, 31, 32, 100 } };
            for (var cycle = 1; cycle <= 3; cycle++)
            {
                // k walks the four lane-tile pairs in order, so each cycle's row of values lands
                // on (1,1101), (1,1102), (2,1101) and (2,1102).
                var k = 0;
                foreach (var lane in new[] { 1, 2 })
                    foreach (var tile in new[] { 1101, 1102 })
                        run.ErrorData.AddMetric(new ErrorMetric(lane, tile, cycle) { ErrorRate = values[cycle - 1][k++] });
            }
            run.ErrorData.MaxCycle = 3;

            var plot = PlotDataCycle.GetPlotData(run, "ErrorRate", new FilterOptions(), false);

            var series = Assert.Single(plot.Series);
            Assert.Equal(SeriesType.Candlestick, series.TypeEnum);
            var sticks = series.DataPoints.Cast<Candlestick>().ToList();
            Assert.Equal(new float[] { 1, 2, 3 }, sticks.Select(s => s.XValue));
            // Cycle 2 holds 20, 21, 22 and 23; interpolating at (n-1)p puts the quartiles at
            // positions 0.75, 1.5 and 2.25, giving 20.75, 21.5 and 22.25.
            Assert.Equal(20.75f, sticks[1].P25, 3);
            Assert.Equal(21.5f, sticks[1].P50, 3);
            Assert.Equal(22.25f, sticks[1].P75, 3);
            Assert.Equal(20f, sticks[1].LowerLimit);
            Assert.Equal(23f, sticks[1].UpperLimit);
            // In cycle 3 the value 100 lies far above the rest, so it is split off as an outlier
            // and the upper limit drops to 32, the largest value kept.
            Assert.Equal(new float[] { 100 }, sticks[2].Outliers);
            Assert.Equal(32f, sticks[2].UpperLimit);
            Assert.Equal(new[] { 4, 4, 4 }, plot.NumberOfPoints);
            Assert.Equal(5f, plot.Axes.X.Max);
            Assert.Equal("Cycle", plot.Axes.X.Title);
        }

        [Fact]
        public void ChannelMetricWithoutChannel_GivesOneTrendlineOfMeansPerChannel()
        {
            var run = PlotRun.New();
            run.ExtractionData.AddMetric(new ExtractionMetric(1, 1101, 1) { Intensities = new ushort[] { 100, 200, 0, 0 } });
            run.ExtractionData.AddMetric(new ExtractionMetric(2, 1101, 1) { Intensities = new ushort[] { 300, 400, 0, 0 } });
            run.ExtractionData.MaxCycle = 1;

            var plot = PlotDataCycle.GetPlotData(run, "Intensity", new FilterOptions(), false);

            Assert.Equal(new[] { "red", "green" }, plot.Series.Select(s => s.Title));
            Assert.All(plot.Series, s => Assert.Equal(SeriesType.Trendline, s.TypeEnum));
            // Red takes the first intensity of each tile, (100 + 300) / 2 = 200, and green the
            // second, (200 + 400) / 2 = 300; the run names only two image channels, so only two
            // series appear.
            Assert.Equal(200f, ((Point)plot.Series[0].DataPoints.Single()).YValue);
            Assert.Equal(300f, ((Point)plot.Series[1].DataPoints.Single()).YValue);
        }

        [Fact]
        public void PercentNoCalls_ByCycleIsNoCallsOverAllClusters()
        {
            var run = PlotRun.New();
            run.CorrectedIntensityData.AddMetric(new CorrectedIntMetric(1, 1101, 1) { CalledCounts = new uint[] { 10, 40, 20, 20, 10 } });
            run.CorrectedIntensityData.MaxCycle = 1;

            var plot = PlotDataCycle.GetPlotData(run, "PercentNoCalls", new FilterOptions(), false);

            // The first called count, 10, over the total of 100 clusters gives 10 percent
            // no-calls.
            Assert.Equal(10f, ((Candlestick)plot.Series.Single().DataPoints.Single()).P50, 3);
        }

        [Fact]
        public void ByCycle_WithNoMetricsGivesAnEmptySeries()
        {
            var plot = PlotDataCycle.GetPlotData(PlotRun.New(), "ErrorRate", new FilterOptions(), false);

            Assert.Empty(plot.Series.Single().DataPoints);
            Assert.Equal(0f, plot.Axes.Y.Max);
            Assert.Null(PlotDataCycle.GetPlotData(null, "ErrorRate", new FilterOptions(), false));
        }
    }
}

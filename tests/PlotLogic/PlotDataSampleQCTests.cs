/*
 * Checks PlotDataSampleQC.GetPlotData, which draws one bar per index showing the share of PF
 * clusters that carried it.
 */
using System.Linq;
using InterOp.Model;
using InterOp.Model.Metrics;
using InterOp.Plot.Logic;
using Xunit;

namespace Tests.PlotLogic
{
    public class PlotDataSampleQCTests
    {
        [Fact]
        public void SampleQC_GivesOneBarOfPercentPfReadsPerIndex()
        {
            var run = PlotRun.New();
            run.Run.Reads.Add(new Read(2, 5, 10, true));
            PlotRun.AddTile(run, 1, 1101, 100, 80, 1000, 800);
            var index = new IndexMetric(1, 1101, 2);
            index.Indexes.Add("AAAA", new IndexInfo("AAAA", "s1", "p") { Count = 200 });
            index.Indexes.Add("CCCC-GGGG", new IndexInfo("CCCC-GGGG", "s2", "p") { Count = 400 });
            run.IndexData.AddMetric(index);

            var plot = PlotDataSampleQC.GetPlotData(run, 1);

            var bars = plot.Series.Single().DataPoints.Cast<Bar>().ToList();
            Assert.Equal(new float[] { 1, 2 }, bars.Select(b => b.XValue));
            // The tile has 800 PF clusters, so 200 and 400 index reads give 25 and 50 percent.
            Assert.Equal(new[] { 25f, 50f }, bars.Select(b => b.Height));
            Assert.Equal(3f, plot.Axes.X.Max);
            // 55 is 1.1 times the tallest bar, 50, and X ends one past the last index.
            Assert.Equal(55f, plot.Axes.Y.Max);
        }

        [Fact]
        public void SampleQC_NonIndexedRunHasNoSeries()
        {
            // With no index read and no index metrics there are no bars, but the X axis title is
            // still set.
            var plot = PlotDataSampleQC.GetPlotData(PlotRun.New(), 1);

            Assert.Empty(plot.Series);
            Assert.Equal("Index Number", plot.Axes.X.Title);
        }
    }
}

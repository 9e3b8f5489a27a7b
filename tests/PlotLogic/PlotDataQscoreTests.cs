/*
 * Checks the Q-score histogram and heat map built from per-cycle Q-score counts, and the bin
 * schemes offered per instrument. Counts are summed over the kept cycles and tiles. The histogram
 * shows totals in millions per Q-score, and the heat map shows each cycle-and-Q-score cell as a
 * percent of the largest cell.
 */
using System.Collections.Generic;
using System.Linq;
using InterOp.Logic.Utils;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;
using InterOp.Plot.Logic;
using Xunit;

namespace Tests.PlotLogic
{
    public class PlotDataQscoreTests
    {
        private static InterOp.Model.RunMetrics RunWithQscores()
        {
            var run = PlotRun.New();
            var c1 = new QScoreMetric(1, 1101, 1);
            c1.QScoreHist[19] = 500000;   // Q20
            c1.QScoreHist[29] = 2000000;  // Q30
            var c2 = new QScoreMetric(1, 1101, 2);
            c2.QScoreHist[29] = 1000000;
            run.QscoreData.AddMetric(c1);
            run.QscoreData.AddMetric(c2);
            run.QscoreData.MaxCycle = 2;
            run.ExtractionData.MaxCycle = 2;
            return run;
        }

        [Fact]
        public void Histogram_GivesOneBarPerNonEmptyQscoreInMillions()
        {
            var plot = PlotDataQscoreHistogram.GetPlotData(RunWithQscores(), new FilterOptions());

            var bars = plot.Series.Single().DataPoints.Cast<Bar>().ToList();
            // Q20 gets 500000 from cycle 1, and Q30 gets 2000000 plus 1000000 from both cycles, so
            // the bars are 0.5 and 3 million tall.
            Assert.Equal(new float[] { 20, 30 }, bars.Select(b => b.XValue));
            Assert.Equal(new[] { 0.5f, 3f }, bars.Select(b => b.Height));
            Assert.All(bars, b => Assert.Equal(1f, b.Width));
            // X runs from 1 to 31 widened by a factor of 1.1.
            Assert.Equal(31 * 1.1f, plot.Axes.X.Max, 3);
            Assert.Equal(1f, plot.Axes.X.Min);
            Assert.Equal("Total (millions)", plot.Axes.Y.Title);
        }

        [Fact]
        public void Histogram_CycleFilterShortensTheRangeUnknownReadThrowsAndNoRunGivesNoPlot()
        {
            var plot = PlotDataQscoreHistogram.GetPlotData(RunWithQscores(), new FilterOptions { Cycle = 1 });
            // Keeping only cycle 1 drops cycle 2's million at Q30, leaving 2.
            Assert.Equal(new[] { 0.5f, 2f }, plot.Series.Single().DataPoints.Cast<Bar>().Select(b => b.Height));

            // A read number the run does not have is rejected with an ArgumentException.
            Assert.Throws<System.ArgumentException>(() => PlotDataQscoreHistogram.GetPlotData(RunWithQscores(), new FilterOptions { Read = 9 }));
            Assert.Null(PlotDataQscoreHistogram.GetPlotData(null, new FilterOptions()));
        }

        [Fact]
        public void Histogram_CompressedScoresAreDrawnAcrossTheirBins()
        {
            var run = PlotRun.New();
            var m = new QScoreMetric(1, 1101, 1, 3);
            // This metric has three bins, and its counts sit in the second and third.
            m.QScoreHist[1] = 2000000;
            m.QScoreHist[2] = 1000000;
            run.QscoreData.AddMetric(m);
            run.QscoreData.QScoreBins = new List<QScoreBin> { new QScoreBin(1, 19, 14), new QScoreBin(20, 29, 25), new QScoreBin(30, 40, 35) };
            run.QscoreData.MaxCycle = 1;
            run.ExtractionData.MaxCycle = 1;

            var bars = PlotDataQscoreHistogram.GetPlotData(run, new FilterOptions()).Series.Single().DataPoints.Cast<Bar>().ToList();

            // The second bin spans 20 to 29, so its bar starts at 20 and is 10 wide; the third
            // spans 30 to 40 and is 11 wide; heights are counts in millions.
            Assert.Equal(new float[] { 20, 30 }, bars.Select(b => b.XValue));
            Assert.Equal(new float[] { 10, 11 }, bars.Select(b => b.Width));
            Assert.Equal(new[] { 2f, 1f }, bars.Select(b => b.Height));
        }

        [Fact]
        public void BinningSchemes_OneForNextSeq500AndSevenCoarseningForOthers()
        {
            var nextSeq = PlotDataQscoreHistogram.GetBinningSchemes(InstrumentType.NextSeq500);
            var other = PlotDataQscoreHistogram.GetBinningSchemes(InstrumentType.HiSeq);

            Assert.Equal(6, nextSeq.Single().NumberBins);
            Assert.Equal(new[] { 7, 6, 5, 4, 3, 2, 1 }, other.Select(s => s.NumberBins));
            // Each scheme's bars cover 0..50 without gaps.
            Assert.All(other, s => Assert.Equal(50, s.Mappings.Last().LeftXValue + s.Mappings.Last().Width));
        }

        [Fact]
        public void Heatmap_GivesPercentOfPeakPerCycleAndQscore()
        {
            var heat = PlotDataQscoreHeatmap.GetPlotData(RunWithQscores(), new FilterOptions());

            Assert.Equal(2f, heat.Axes.X.Max);
            Assert.Equal(50f, heat.Axes.Y.Max);
            Assert.Equal(2, heat.Data.GetLength(0));
            // Rows are cycles counted from 0 and columns are Q-scores less one. The peak cell,
            // cycle 1 at Q30 with 2000000, is 100; cycle 1 at Q20 is 500000 / 2000000 = 25, and
            // cycle 2 at Q30 is 50.
            Assert.Equal(100f, heat.Data[0, 29]);
            Assert.Equal(25f, heat.Data[0, 19]);
            Assert.Equal(50f, heat.Data[1, 29]);
            Assert.Equal(0f, heat.Data[1, 19]);
            Assert.Equal("FC1 All Lanes", heat.Title);
        }
    }
}

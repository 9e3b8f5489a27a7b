/*
 * Covers what loading a run does to q-score data: cycle limits, each tile's latest cycles, the
 * cumulative histogram, the distribution over filtered tiles, and q-score bins taken from the
 * histogram size. BinnedRun loads only after it has swapped in a single record of numBins bins, so
 * the bins come from that record.
 */
using System.Collections.Generic;
using System.Linq;
using InterOp.Logic;
using InterOp.Logic.Metrics;
using InterOp.Logic.Utils;
using InterOp.Model;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;
using Xunit;

namespace Tests.Logic
{
    public class QScoreLogicTests
    {
        [Fact]
        public void LoadingSetsCycleLimitsAndCumulativeDistribution()
        {
            var rm = LogicTestRun.Build();

            Assert.Equal(3, rm.QscoreData.MaxCycle);
            Assert.Equal(2, rm.ErrorData.MaxCycle);
            var tile = rm.TileMetricData.GetMetric(1, 1101);
            Assert.Equal(3, tile.LatestExtractedCycle);
            Assert.Equal(3, tile.LatestQScoredCycle);
            Assert.Equal(2, tile.LatestErrorCycle);

            // Each cycle holds the running total up to itself.
            var cycle3 = rm.QscoreData.GetMetric(1, 1101, 3);
            // The cumulative counts grow by 80 and 20 a cycle, so cycle 3 reaches 80 * 3 = 240 at
            // Q30 and 20 * 3 = 60 at Q20.
            Assert.Equal(240f, cycle3.CumQScoreHist[29]);
            Assert.Equal(60f, cycle3.CumQScoreHist[19]);
            Assert.Equal(80f, rm.QscoreData.GetMetric(1, 1101, 1).CumQScoreHist[29]);

            var q30 = rm.GetCycleMetrics(MetricType.Q30, 3, new FilterOptions(), true).Single();
            // As percentages at cycle 3: 240 of 300 calls for tile 1101 is 80, and 180 of 300 for
            // tile 2102 is 60.
            Assert.Equal(new[] { 60f, 80f }, q30.OrderBy(v => v));
        }

        [Fact]
        public void DistributionSumsHistogramsOverTheFilteredTiles()
        {
            var rm = LogicTestRun.Build();

            var all = QScoreMetricLogic.GetDistribution(rm, new FilterOptions(), 1, 0);
            Assert.Equal(50, all.Count);
            // Three cycles over both tiles give (80 + 60) * 3 = 420 calls at Q30 and (20 + 40) * 3
            // = 180 at Q20, reported divided by one million.
            Assert.Equal(420e-6f, all[29], 9);
            Assert.Equal(180e-6f, all[19], 9);

            var top = QScoreMetricLogic.GetDistribution(rm, new FilterOptions { Surface = Surface.Top }, 1, 0);
            // Only tile 1101 is on the top surface, giving 80 * 3 = 240.
            Assert.Equal(240e-6f, top[29], 9);
        }

        static RunMetrics BinnedRun(InstrumentType instrument, int numBins)
        {
            var rm = LogicTestRun.Build(false);
            rm.Run.InstrumentType = instrument;
            rm.QscoreData = new QScoreMetricSet();
            var q = new QScoreMetric(1, 1101, 1, numBins);
            for (int i = 0; i < numBins; i++)
                q.QScoreHist[i] = i < 4 ? 1u : 2u;
            rm.QscoreData.AddMetric(q);
            RunMetricLogic.OnDataLoaded(rm);
            return rm;
        }

        [Fact]
        public void BinsComeFromTheDataAndDriveQ30()
        {
            var rm = BinnedRun(InstrumentType.Unknown, 7);
            Assert.Equal(new byte[] { 6, 15, 22, 27, 33, 37, 40 }, rm.QscoreData.QScoreBins.Select(b => b.Value));
            // Index 4 is the first bin valued 30 or more, the bin valued 33.
            Assert.Equal(4, QScoreMetricLogic.GetIndexForQValue(rm.QscoreData, 30));
            // Bins valued 33, 37 and 40 hold 6 of the 10 calls.
            Assert.Equal(60f, rm.GetCycleMetricValue(1, 1101, 1, MetricType.Q30, null, null, null), 3);

            // The test expects six bins for MiSeq and no bins for an 8-bin histogram.
            Assert.Equal(6, BinnedRun(InstrumentType.MiSeq, 7).QscoreData.QScoreBins.Count);
            Assert.Empty(BinnedRun(InstrumentType.Unknown, 8).QscoreData.QScoreBins);
        }
    }
}

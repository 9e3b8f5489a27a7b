/*
 * Checks SummaryLogic against values worked out by hand from LogicTestRun. It covers the run
 * summary per read and lane, the flowcell index summary, and a null index summary for a run with
 * no index read.
 */
using System;
using System.Linq;
using InterOp.Logic.Summary;
using InterOp.Model;
using InterOp.Model.Metrics;
using Xunit;

namespace Tests.Logic
{
    public class SummaryLogicTests
    {
        [Fact]
        public void RunSummaryGivesPerReadAndPerLaneFigures()
        {
            var summary = SummaryLogic.GetRunSummary(LogicTestRun.Build());

            var read1 = summary.SummaryByRead[0];
            var lane = read1.SummaryByLane.Single();
            Assert.Equal(1, read1.Read.Number);
            Assert.Equal(2, lane.NumTiles);
            // Each lane mean averages the two tiles, e.g. (200000 + 220000) / 2 and (90 + 80) / 2
            // = 85 % PF.
            Assert.Equal(210000f, lane.Density.Mean, 1);
            Assert.Equal(85f, lane.ClusterDensityPfPercent.Mean, 3);
            Assert.Equal(0.2f, lane.Phasing.Mean, 4);
            Assert.Equal(55f, lane.AlignedPercent.Mean, 3);
            Assert.Equal(1.25f, lane.ErrorRate.Mean, 4);
            // 2 useable cycles x 2 tiles x 100 calls, of which 80+80+60+60 at Q30 or above.
            Assert.Equal(70f, lane.PrcGtQ30, 3);
            // The same 400 calls, divided by 10^9, give the yield. ReadsPf is 900 + 800.
            Assert.Equal(400e-9f, lane.YieldG, 12);
            Assert.Equal(1700, lane.ReadsPf);
            Assert.Equal(2, lane.CycleStatus.ExtractedCycleRange.FirstCycle);
            Assert.Equal(2, lane.CycleStatus.QScoredCycleRange.FirstCycle);
            Assert.Equal(70f, read1.GtQ30Percent, 3);
            Assert.Equal(1.25f, read1.ErrorRate, 4);
            // Channel 0 reads 100 at cycle 1 in both tiles.
            Assert.Equal(100f, read1.IntensityC1, 3);
            Assert.Equal(400e-9f, summary.NonIndexedYieldTotalG, 12);
        }

        [Fact]
        public void IndexSummaryGivesFractionsAndSpreadPerIndex()
        {
            var rm = LogicTestRun.Build();
            var m1 = new IndexMetric(1, 1101, 2);
            // The test expects a name like "AAAA-CCCC" to be split at the hyphen into Index1 and
            // Index2.
            m1.Indexes["AAAA-CCCC"] = new IndexInfo("AAAA-CCCC", "S1", "P") { Count = 450 };
            m1.Indexes["GGGG-TTTT"] = new IndexInfo("GGGG-TTTT", "S2", "P") { Count = 270 };
            var m2 = new IndexMetric(1, 2102, 2);
            m2.Indexes["AAAA-CCCC"] = new IndexInfo("AAAA-CCCC", "S1", "P") { Count = 180 };
            rm.IndexData.AddMetric(m1);
            rm.IndexData.AddMetric(m2);

            var lane = SummaryLogic.GetFlowcellSummary(rm).LaneIndexSummaries.Single();

            var first = lane.IndexingCounts.Single(c => c.SampleID == "S1");
            Assert.Equal("AAAA", first.Index1);
            Assert.Equal("CCCC", first.Index2);
            // The count is 450 + 180 = 630, and 630 of the 1700 PF reads is 37.0588 %.
            Assert.Equal(630u, first.Count);
            Assert.Equal(37.0588f, first.FractionMapped, 4);
            // TotalReads adds the 1000 raw clusters of each tile. The 900 mapped reads are 52.9412
            // % of 1700.
            Assert.Equal(2000, lane.IndexingSummary.TotalReads);
            Assert.Equal(1700, lane.IndexingSummary.TotalPFReads);
            Assert.Equal(52.9412f, lane.IndexingSummary.TotalFractionMappedReads, 4);
            // Sample deviation over mean of the two fractions: sqrt(2) * 360 / 900.
            Assert.Equal(0.5657f, lane.IndexingSummary.MappedReadsCV, 4);
            // The smaller sample has 270 reads, and 270 / 1700 = 15.8824 %.
            Assert.Equal(15.8824f, lane.IndexingSummary.MinMappedReads, 4);
        }

        [Fact]
        public void IndexSummaryIsNullForRunWithoutIndexRead()
        {
            var rm = LogicTestRun.Build();
            // Removing read 2 leaves no index read.
            rm.Run.Reads.RemoveAt(1);
            Assert.Null(SummaryLogic.GetFlowcellSummary(rm));
        }
    }
}

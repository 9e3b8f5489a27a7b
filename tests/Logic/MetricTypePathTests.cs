/*
 * Verifies that each name a MetricType has for one metric reaches the same lane-level or
 * cycle-level computation, and that requests in the wrong form throw. Lane builds a fresh
 * LogicTestRun and returns the first lane's per-tile values in sorted order, so the assertions do
 * not depend on tile order.
 */
using System;
using System.Linq;
using InterOp.Logic;
using InterOp.Logic.Utils;
using InterOp.Model.Enums;
using Xunit;

namespace Tests.Logic
{
    /// <summary>
    /// The names views pass in for one metric reach the same computation.
    /// </summary>
    public class MetricTypePathTests
    {
        static float[] Lane(MetricType type, int? read = null)
        {
            return LogicTestRun.Build().GetLaneMetrics(type, new FilterOptions { Read = read })[0].OrderBy(v => v).ToArray();
        }

        [Fact]
        public void LaneMetricNamesReachTheirComputation()
        {
            foreach (var t in new[] { MetricType.Density, MetricType.ClusterDensityRaw, MetricType.CountDensity })
                Assert.Equal(new[] { 200f, 220f }, Lane(t));
            foreach (var t in new[] { MetricType.DensityPF, MetricType.Density_Pf, MetricType.PfDensity, MetricType.ClusterDensityPf })
                Assert.Equal(new[] { 160f, 180f }, Lane(t));
            // These are 800/1000 and 900/1000 clusters passing filter.
            Assert.Equal(new[] { 80f, 90f }, Lane(MetricType.PercentPf));
            // The PF cluster counts of 800 and 900 come back divided by one million.
            Assert.Equal(new[] { 0.0008f, 0.0009f }, Lane(MetricType.ClusterCount_Pf));
            Assert.Equal(new[] { 0.1f, 0.3f }, Lane(MetricType.PhasingRate, 1));
            Assert.Equal(new[] { 50f, 60f }, Lane(MetricType.PercentAligned, 1));
            // Yield is PF clusters times the aligned fraction of the read.
            Assert.Equal(new[] { 450f, 480f }, Lane(MetricType.Yield, 1));
        }

        [Fact]
        public void CycleMetricNamesReachTheirComputation()
        {
            var rm = LogicTestRun.Build();
            var intensity = rm.GetCycleMetrics(MetricType.Intensity, 1, new FilterOptions(), false);
            // With no channel filter there is one list per channel. intensity[3] is channel "t",
            // which has a value of 400 in both tiles.
            Assert.Equal(4, intensity.Count);
            Assert.Equal(new[] { 400f, 400f }, intensity[3]);
            // With a channel filter a single list comes back. FWHM reads the focus scores, which
            // are 2.6 for channel "c" in both tiles.
            Assert.Equal(new[] { 2.6f, 2.6f }, rm.GetCycleMetrics(MetricType.FWHM, 2, new FilterOptions { Channel = "c" }, false).Single());
            Assert.Equal(new[] { 0.5f, 2f }, rm.GetCycleMetrics(MetricType.ErrRate, 1, new FilterOptions(), false).Single().OrderBy(v => v));
            // The last cycle of a read has no error rate.
            Assert.Empty(rm.GetCycleMetrics(MetricType.ErrorRate, 3, new FilterOptions(), false).Single());

            // The maximum cycle is 3, the last extracted cycle, and not the 5 cycles of both
            // reads. Error data stop at 2.
            Assert.Equal(3, rm.GetMaxCycle());
            Assert.Equal(3, rm.GetMaxCycle(MetricType.FirstCycleIntensity));
            Assert.Equal(3, rm.GetMaxCycle(MetricType.QScoreHistogram));
            Assert.Equal(2, rm.GetMaxCycle(MetricType.ErrRate));
        }

        [Fact]
        public void MetricsAskedInTheWrongFormAreRejected()
        {
            var rm = LogicTestRun.Build();
            // Density is not a cycle metric, Intensity needs a channel, and "x" is not one of the
            // run's channel names.
            Assert.Throws<ArgumentException>(() => rm.GetCycleMetricValue(1, 1101, 1, MetricType.Density, null, null, null));
            Assert.Throws<ArgumentException>(() => rm.GetCycleMetricValue(1, 1101, 1, MetricType.Intensity, null, null, null));
            Assert.Throws<ArgumentException>(() => rm.GetCycleMetricValue(1, 1101, 1, MetricType.Intensity, "x", null, null));
            Assert.Throws<ArgumentException>(() => rm.GetMaxCycle(MetricType.Density));
            // Assert.Throws matches the exact exception type, so these expect a plain Exception
            // and not ArgumentException.
            Assert.Throws<Exception>(() => new FilterOptions { Channel = "a" }.Validate(MetricType.ErrorRate));
            Assert.Throws<Exception>(() => new FilterOptions { Cycle = 1 }.Validate(MetricType.Density));
            var ex = Assert.Throws<Exception>(() => FilterLogic.GetTilesForLane(rm, MetricType.RunIssues, 1));
            Assert.Contains("Unknown metric type", ex.Message);
        }
    }
}

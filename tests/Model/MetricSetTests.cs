/*
 * Exercises the cycle-keyed metric set through ErrorMetricSet. It covers adding and replacing
 * records, lookup by lane, tile and cycle, listing cycles, tiles and lanes, key distinctness, and
 * the cap on MaxCycle.
 */
using System.Linq;
using InterOp.Model.Metrics;
using Xunit;

namespace Tests.Model
{
    public class MetricSetTests
    {
        [Fact]
        public void CycleSetKeepsTilesLanesAndCycles()
        {
            var set = new ErrorMetricSet();
            set.AddMetric(new ErrorMetric(1, 1101, 3) { ErrorRate = 0.5f });
            set.AddMetric(new ErrorMetric(1, 1101, 1));
            set.AddMetric(new ErrorMetric(2, 1102, 2));
            // A second record under the same lane, tile and cycle replaces the first, leaving 3
            // records with rate 0.7.
            set.AddMetric(new ErrorMetric(1, 1101, 3) { ErrorRate = 0.7f });

            Assert.Equal(3, set.AllMetrics.Count());
            Assert.Equal(0.7f, set.GetMetric(1, 1101, 3).ErrorRate);
            Assert.Null(set.GetMetric(1, 1101, 2));
            Assert.Equal(new[] { 1, 2, 3 }, set.GetAllCycles());
            Assert.Equal(new[] { 1101 }, set.GetTiles(1));
            Assert.Empty(set.GetTiles(5));
            Assert.Equal(new[] { 1, 2 }, set.GetLanes().OrderBy(l => l));
            // Only cycles that have a record come back, so the missing cycle 2 is skipped.
            Assert.Equal(new[] { 3 }, set.GetMetricsByCycle(1, 1101, new[] { 2, 3 }).Select(m => m.Cycle));
            // The set expects a cycle, so the lane-and-tile lookup throws.
            Assert.Throws<System.NotSupportedException>(() => set.GetMetric(1, 1101));
        }

        [Fact]
        public void KeysKeepLaneTileCycleApartAndMaxCycleIsClamped()
        {
            var set = new ErrorMetricSet();
            Assert.NotEqual(set.GetKey(1, 2, 5), set.GetKey(2, 2, 5));
            Assert.NotEqual(set.GetKey(1, 2, 5), set.GetKey(1, 2, 5, 1));
            // The test expects values above 5000 to be clamped to 5000.
            set.MaxCycle = 6000;
            Assert.Equal(5000, set.MaxCycle);
        }
    }
}

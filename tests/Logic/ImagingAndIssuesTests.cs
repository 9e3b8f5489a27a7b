/*
 * Tests ImagingLogic.GetImagingTable and RunIssueLogic.GetRunIssues on the shared LogicTestRun
 * data. GetImagingTable takes a caller-made bool array with one flag per ImagingTableColumnOrder
 * value and sets the flags of the columns it fills. GetRunIssues returns issue rows per tile and
 * cycle, and hands back a similar per-column feasibility array through an out parameter.
 */
using System;
using System.Linq;
using InterOp.Logic;
using InterOp.Model;
using InterOp.Model.Metrics;
using Xunit;

namespace Tests.Logic
{
    public class ImagingAndIssuesTests
    {
        static bool[] NewFlags()
        {
            // The array has one slot per enum name, and the tests index it with each column value
            // cast to int.
            return new bool[Enum.GetNames(typeof(ImagingTableColumnOrder)).Length];
        }

        [Fact]
        public void ImagingTableFillsRowsAndFlagsFilledColumns()
        {
            var filled = NewFlags();
            var rows = ImagingLogic.GetImagingTable(LogicTestRun.Build(), filled).ToList();

            // Two tiles times three extracted cycles give 6 rows.
            Assert.Equal(6, rows.Count);
            var row = rows.Single(r => r.Tile == 1101 && r.Cycle == 1);
            // Densities are reported in thousands: 200000 becomes 200 and 180000 becomes 180.
            // Percent PF is 900 of 1000 clusters, which is 90.
            Assert.Equal(200f, row.DensityKPermm2);
            Assert.Equal(180f, row.DensityPfKPermm2);
            Assert.Equal(90f, row.PercentPassFilter);
            Assert.Equal(50f, row.PercentAligned);
            // Of tile 1101's 100 calls per cycle, 80 are at Q30 and all 100 are at Q20 or above.
            Assert.Equal(80f, row.PercentGreaterThanQ30);
            Assert.Equal(100f, row.PercentGreaterThanQ20);
            Assert.Equal(0.5f, row.ErrorRate);
            Assert.Equal(new ushort[] { 100, 200, 300, 400 }, row.P90);
            Assert.Equal(1, row.Read);
            Assert.Equal(1, row.Surface);
            Assert.Equal(1, row.Swath);
            Assert.Equal(1, row.TileNumber);
            // Tile 2102 starts with 2, so it lies on surface 2.
            Assert.Equal(2, rows.Single(r => r.Tile == 2102 && r.Cycle == 3).Surface);

            foreach (var col in new[] { ImagingTableColumnOrder.Lane, ImagingTableColumnOrder.DensityKPermm2, ImagingTableColumnOrder.DensityPfKPermm2,
                                        ImagingTableColumnOrder.PercentPassFilter, ImagingTableColumnOrder.PercentAligned, ImagingTableColumnOrder.PercentPhasing,
                                        ImagingTableColumnOrder.PercentGreaterThanQ30, ImagingTableColumnOrder.ErrorRate, ImagingTableColumnOrder.P90,
                                        ImagingTableColumnOrder.Fwhm, ImagingTableColumnOrder.TileNumber })
                Assert.True(filled[(int)col], col.ToString());
            // These columns are expected to stay false for this run.
            foreach (var col in new[] { ImagingTableColumnOrder.Section, ImagingTableColumnOrder.MinimumContrast, ImagingTableColumnOrder.PercentBase,
                                        ImagingTableColumnOrder.AffineTransform, ImagingTableColumnOrder.ColorMatrix, ImagingTableColumnOrder.PercentPhasingWeight })
                Assert.False(filled[(int)col], col.ToString());
        }

        [Fact]
        public void ImagingTableRejectsCycleBeyondTheReads()
        {
            var rm = LogicTestRun.Build();
            // The record is added after Build has already loaded the run, so MaxCycle is raised by
            // hand as well, to 9, beyond the 5 cycles of the two reads.
            rm.ErrorData.AddMetric(new ErrorMetric(1, 1101, 9));
            rm.ErrorData.MaxCycle = 9;
            var ex = Assert.Throws<Exception>(() => ImagingLogic.GetImagingTable(rm, NewFlags()));
            Assert.Contains("Cycle 9", ex.Message);
        }

        [Fact]
        public void RunIssuesFlagZeroIntensityAndTilesWithoutClusters()
        {
            var rm = LogicTestRun.Build();
            // GetMetric hands back the stored record, so setting one channel's intensity to zero
            // changes the run's data in place.
            rm.ExtractionData.GetMetric(1, 1101, 2).Intensities[3] = 0;
            rm.TileMetricData.GetMetric(1, 2102).ClusterCountPf = 0;

            bool[] feasible;
            var issues = RunIssueLogic.GetRunIssues(rm, out feasible).ToList();

            Assert.True(feasible[(int)IssueColumnOrder.ZeroP90]);
            Assert.True(feasible[(int)IssueColumnOrder.ZeroRawClusterCount]);
            Assert.True(feasible[(int)IssueColumnOrder.ZeroPfClusterCount]);
            // LogicTestRun adds no image metrics, and these two columns are expected to be
            // infeasible.
            Assert.False(feasible[(int)IssueColumnOrder.ZeroContrastMetrics]);
            Assert.False(feasible[(int)IssueColumnOrder.RegistrationFailure]);

            var zeroIntensity = issues.Single(i => i.Issues[(int)IssueColumnOrder.ZeroP90]);
            Assert.Equal(1101, zeroIntensity.Tile);
            Assert.Equal(2, zeroIntensity.Cycle);
            // A tile with no PF clusters is flagged on every extracted cycle.
            Assert.Equal(new[] { 1, 2, 3 }, issues.Where(i => i.Issues[(int)IssueColumnOrder.ZeroPfClusterCount]).Select(i => i.Cycle).OrderBy(c => c));
            Assert.All(issues.Where(i => i.Issues[(int)IssueColumnOrder.ZeroPfClusterCount]), i => Assert.Equal(2102, i.Tile));
        }
    }
}

/*
 * Checks how RunIssuesTable turns the test run into issue rows. Each test zeroes chosen metrics,
 * builds the table, and then reads back the feasible flags, the column names and single cells.
 */
using System.Linq;
using InterOp.Model;
using InterOp.Model.Enums;
using Ralnedex.InterOp.UI.WPF;
using Tests.Logic;
using Xunit;

namespace Tests.WPF
{
    public class RunIssuesTableTests
    {
        static string[] Names(RunIssuesTable table)
        {
            return Enumerable.Range(0, table.NumCols).Select(c => table.GetColumn(c).Name).ToArray();
        }

        [Fact]
        public void ConstructTableGivesIssueRowsAndFeasibleIssueColumns()
        {
            var rm = LogicTestRun.Build();
            // The zero intensity on tile 1101, set with cycle argument 2, yields the first row:
            // its Cycle cell is 2 and its Zero P90 cell is "True".
            rm.ExtractionData.GetMetric(1, 1101, 2).Intensities[3] = 0;
            rm.TileMetricData.GetMetric(1, 2102).ClusterCountPf = 0;

            var table = new RunIssuesTable();
            bool[] feasible;
            table.ConstructTable(rm, out feasible);

            Assert.Equal(new[] { true, true, false, true, false }, feasible);
            Assert.Equal(new[] { "Lane", "Tile", "Cycle", "Zero Raw Cluster Count", "Zero Pf Cluster Count", "Zero P90",
                                 "Surface", "Swath", "Tile Number" }, Names(table));
            // One row for the zero intensity on 1101 and one per extracted cycle of 2102, by tile then cycle.
            Assert.Equal(4, table.NumRows);
            Assert.Equal(new object[] { 1101, 2102, 2102, 2102 }, Enumerable.Range(0, 4).Select(r => table[r, 1]));
            Assert.Equal(2, table[0, 2]);
            // Flag cells read back as the strings "True" and "False", while the tile, cycle and
            // location cells stay ints.
            Assert.Equal("True", table[0, 5]);
            Assert.Equal("False", table[0, 4]);
            Assert.Equal("True", table[1, 4]);
            Assert.Equal(2, table[1, 6]);   // surface of tile 2102
            Assert.Equal(2, table[1, 8]);   // tile number of 2102
        }

        [Fact]
        public void FiveDigitTileNamesAddTheSectionColumn()
        {
            var rm = LogicTestRun.Build();
            // Five-digit tile naming inserts Section between Swath and Tile Number, and those
            // cells match the row's own Section and TileNumber properties.
            rm.Run.Flowcell.TileNamingMethod = TileNamingMethod.FiveDigit;
            rm.TileMetricData.GetMetric(1, 2102).ClusterCountPf = 0;

            var table = new RunIssuesTable();
            bool[] feasible;
            table.ConstructTable(rm, out feasible);

            var names = Names(table);
            Assert.Equal(new[] { "Surface", "Swath", "Section", "Tile Number" }, names.Skip(names.Length - 4));
            var row = table.Data[0];
            Assert.Equal(row.Section, table[0, names.Length - 2]);
            Assert.Equal(row.TileNumber, table[0, names.Length - 1]);
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using InterOp.Logic;
using InterOp.Model;
using InterOp.Model.Metrics;
using Ralnedex.InterOp;
using Ralnedex.Table;
using Tests.Logic;
using Xunit;

namespace Tests.WPF
{
    public class MetricsTableTests
    {
        /// <summary>The logic tests' one-lane run (channels a, c, g, t) with corrected intensities and a colour matrix on tile 1101, cycle 1.</summary>
        static RunMetrics Run()
        {
            var rm = LogicTestRun.Build(false);
            rm.CorrectedIntensityData.AddMetric(new CorrectedIntMetric(1, 1101, 1)
            {
                CorrectedIntCalled = new ushort[] { 11, 12, 13, 14 },
                CalledCounts = new uint[] { 0, 10, 20, 30, 40 }
            });
            rm.ColorMatrixData.AddMetric(new ColorMatrixMetric(1, 1101, 1) { ColorMatrix = new float[] { 1, 2, 3, 4, 5, 6, 7, 8 } });
            RunMetricLogic.OnDataLoaded(rm);
            return rm;
        }

        static int Col(ITable table, string name)
        {
            for (int c = 0; c < table.NumCols; c++)
                if (table.GetColumn(c).Name == name) return c;
            return -1;
        }

        static string[] SubNames(ITable table, string name)
        {
            return table.GetColumn(Col(table, name)).SubColumns.Select(s => s.Name).ToArray();
        }

        [Fact]
        public void ConstructTableGivesColumnsSubColumnsAndCells()
        {
            var table = new MetricsTable();
            table.ConstructTable(Run(), false);

            Assert.Equal(6, table.NumRows);
            // Rows are sorted by tile, then lane, then cycle.
            Assert.Equal(new[] { 1101, 1101, 1101, 2102, 2102, 2102 }, table.Data.Select(e => e.Tile));
            Assert.Equal(new[] { 1, 2, 3 }, table.Data.Take(3).Select(e => e.Cycle));

            Assert.Equal(new[] { " a", " c", " g", " t" }, SubNames(table, "P90"));
            Assert.Equal(new[] { " A", " C", " G", " T" }, SubNames(table, "Called"));
            Assert.Equal(new[] { " A", " C", " G", " T" }, SubNames(table, "% Base"));

            Assert.Equal(200f, table[0, Col(table, "Density(k/mm2)")]);
            Assert.Equal(1f, table[0, Col(table, "Cluster Count (k)")]);
            Assert.Equal(80f, table[0, Col(table, "%> Q30")]);
            Assert.Equal((ushort)300, table[0, Col(table, "P90"), 2]);
            Assert.Equal((ushort)12, table[0, Col(table, "Called"), 1]);
            Assert.Equal(30f, table[0, Col(table, "% Base"), 2]);
            // An array column holds no value of its own; its cells are the sub-columns'.
            Assert.Null(table[0, Col(table, "P90")]);
        }

        [Fact]
        public void InternalUseColumnsShowOnlyWithTheFlag()
        {
            var rm = Run();
            var table = new MetricsTable();
            table.ConstructTable(rm, false);
            Assert.Equal(-1, Col(table, "Color Matrix"));
            Assert.Equal(-1, Col(table, "Section"));   // four-digit tile names have no section

            table.ConstructTable(rm, true);
            // The cross-talk terms of channels a, c, g, t: upper-cased source channel then target.
            Assert.Equal(new[] { " Aa", " Ac", " Ca", " Cc", " Gg", " Gt", " Tg", " Tt" }, SubNames(table, "Color Matrix"));
            Assert.Equal(4f, table[0, Col(table, "Color Matrix"), 3]);

            // Two channels: the whole 2x2 matrix.
            rm.Run.Flowcell.ImageChannels = new List<string> { "red", "green" };
            table.ConstructTable(rm, true);
            Assert.Equal(new[] { " REDred", " REDgreen", " GREENred", " GREENgreen" }, SubNames(table, "Color Matrix"));
        }

        [Fact]
        public void EveryHeaderLeadsBackToItsValue()
        {
            // Each header is turned back into a TableEntry property name when a cell is read, so
            // every visible column and sub-column must be readable.
            var table = new MetricsTable();
            table.ConstructTable(Run(), true);
            var read = new List<object>();
            for (int c = 0; c < table.NumCols; c++)
            {
                var col = table.GetColumn(c);
                if (col.HasSubColumns)
                    for (int s = 0; s < col.SubColumns.Length; s++) read.Add(table[0, c, s]);
                else
                    read.Add(table[0, c]);
            }
            Assert.Contains(1101, read);
        }
    }
}

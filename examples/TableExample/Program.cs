using System;
using System.Windows.Forms;
using Ralnedex.Table;

namespace TableExample
{
    /// <summary>
    /// Shows a small imaging-style table in a TableControl, with the table's menus and dialogs.
    /// Until Ralnedex.InterOp (MetricsTable) is in the build, the rows are made here.
    /// </summary>
    internal static class Program
    {
        private class ExampleTable : ITable
        {
            public ExampleTable(IColumn[] columns) : base(columns) { }
            public override int NumRows { get { return ((SimpleTableColumn)_columns[0]).Data.Count; } }
        }

        [STAThread]
        private static void Main()
        {
            var lane = new SimpleTableColumn("Lane", TableColumnType.Int, 50, 0);
            var tile = new SimpleTableColumn("Tile", TableColumnType.Int, 60, 1);
            var cycle = new SimpleTableColumn("Cycle", TableColumnType.Int, 50, 2);
            var density = new SimpleTableColumn("Density (k/mm2)", TableColumnType.Float, 110, 3);
            var time = new SimpleTableColumn("Time", TableColumnType.DateTime, 140, 4);
            var random = new Random(1);
            for (int l = 1; l <= 2; l++)
                for (int t = 1101; t <= 1104; t++)
                    for (int c = 1; c <= 3; c++)
                    {
                        lane.Data.Add(l);
                        tile.Data.Add(t);
                        cycle.Data.Add(c);
                        density.Data.Add(200f + (float)random.NextDouble() * 50f);
                        time.Data.Add(new DateTime(2024, 1, 1).AddMinutes(c * 7 + t - 1101));
                    }

            var form = new Form { Text = "Imaging table", Width = 640, Height = 420 };
            var table = new TableControl { Dock = DockStyle.Fill };
            form.Controls.Add(table);
            table.ITable = new ExampleTable(new IColumn[] { lane, tile, cycle, density, time });
            Application.Run(form);
        }
    }
}

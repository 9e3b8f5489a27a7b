using System;
using System.Windows.Forms;
using InterOp.IO.Read;
using InterOp.IO.Read.Source;
using Ralnedex.InterOp;
using Ralnedex.Table;

namespace TableExample
{
    /// <summary>
    /// Loads the run folder given as the argument and shows its imaging table (MetricsTable) in a
    /// TableControl, as the Imaging view does.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            var runData = InterOpStreamReader.LoadRunData(new FileSystemSource(args[0], true), bytes => { }, false);
            var metricsTable = new MetricsTable();
            metricsTable.ConstructTable(runData, false);

            var form = new Form { Text = "Imaging table - " + runData.Run.Name, Width = 900, Height = 480 };
            var table = new TableControl { Dock = DockStyle.Fill };
            form.Controls.Add(table);
            table.ITable = metricsTable;
            Application.Run(form);
        }
    }
}

/*
 * Runs either a headless command-line export or the normal windowed application. With more than
 * three arguments, it attaches to the parent console and checks the run folder, output file and
 * mode switch. It then loads run metrics into the shared Globals.Flowcell and writes a run
 * summary, an imaging table as comma-separated text, or an index summary. Finally it shuts down
 * with an exit code. With fewer arguments it only applies an optional -iuo switch to the setting
 * and opens the main window.
 */
using System;
using System.Linq;
using System.Windows;
using Ralnedex.InterOp.UI.WPF;
using Ralnedex.Table;

namespace VelocityAnalysisPanelWPF
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// A process id of -1 tells AttachConsole to use the console of the parent process, so
        /// Console output reaches the shell that launched the program.
        /// </summary>
        private const int AttachParentProcess = -1;
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        static extern bool AttachConsole(int dwProcessId);

        public App()
        {
            var args = Environment.GetCommandLineArgs();
            if (args.Length > 3)
            {
                AttachConsole(AttachParentProcess);
                Console.WriteLine("");

                string runFolder = args[1];
                string outputFile = args[2];

                bool useIluminaOnly = VelocityAnalysisPanelWPF.Properties.Settings.Default.RalnedexUseOnly;
                // Holds the position of the mode switch, and -1 marks an unsupported argument
                // count. For example, "app run out.csv -iuo -t" gives five entries (args[0] is the
                // executable path), args[3] is -iuo, so index becomes 4.
                int index = -1;
                if (args.Length == 5 && args[3].ToLower() == "-iuo")
                {
                    useIluminaOnly = true;
                    index = 4;
                }
                else if (args.Length == 5 && args[4].ToLower() == "-iuo")
                {
                    useIluminaOnly = true;
                    index = 3;
                }
                else if (args.Length == 4)
                {
                    index = 3;
                }
                // An output file starting with '-' means a switch landed in the output slot. When
                // index is -1 the check short-circuits before args[index] could be read.
                if (index == -1 || outputFile[0] == '-' || (args[index].ToLower() != "-s" && args[index].ToLower() != "-t" && args[index].ToLower() != "-i"))
                {
                    Console.WriteLine("Incorrect arguments!\nArg 1: Run folder\nArg 2: Output file\nArg 3: -s for summary, -t for imaging table, -i for index table");
                    this.Shutdown(1);
                    return;
                }
                // Stores the chosen option in the in-memory setting, so code reading it sees the
                // same value that is passed to ConstructTable below.
                VelocityAnalysisPanelWPF.Properties.Settings.Default.RalnedexUseOnly = useIluminaOnly;
                // Remains 1 unless the selected export runs to completion.
                int exitCode = 1;
                if (!System.IO.Directory.Exists(runFolder))
                {
                    Console.WriteLine("Run folder does not exist, application is exiting");
                }
                else
                {
                    try
                    {
                        Console.WriteLine("Loading data...");
                        // Each case below calls LoadData on the shared Globals.Flowcell after
                        // RunFolder has been assigned here.
                        Globals.Flowcell.RunFolder = runFolder;
                        Console.WriteLine("Writing output...");
                        switch (args[index].ToLower())
                        {
                            case "-s":
                                Globals.Flowcell.LoadData(null, RunMetricsLoadOption.Summary);
                                var summary = InterOp.Logic.Summary.SummaryLogic.GetRunSummary(Globals.Flowcell.RunData);
                                summary.Save(outputFile);
                                break;
                            case "-t":
                                Globals.Flowcell.LoadData(null, RunMetricsLoadOption.Images);
                                var table = new Ralnedex.InterOp.MetricsTable();
                                table.ConstructTable(Globals.Flowcell.RunData, useIluminaOnly);
                                using (var writer = new System.IO.StreamWriter(outputFile))
                                {
                                    // A column with sub-columns produces one header cell per
                                    // sub-column, named "column sub-column", so the header lines
                                    // up with the data cells written for each row.
                                    for (int c = 0; c < table.NumCols; ++c)
                                    {
                                        IColumn col = table.GetColumn(c);
                                        if (col.HasSubColumns)
                                            foreach (IColumn sc in col.SubColumns)
                                                writer.Write(col.Name + " " + sc.Name + ",");
                                        else
                                            writer.Write(col.Name + ",");
                                    }
                                    writer.Write("\n");
                                    // Every cell, including the last in a row, is followed by a
                                    // comma, and each row ends with a bare "\n".
                                    for (int r = 0; r < table.NumRows; ++r)
                                    {
                                        for (int c = 0; c < table.NumCols; ++c)
                                        {
                                            IColumn col = table.GetColumn(c);
                                            if (col.HasSubColumns)
                                                for (int sc = 0; sc < col.SubColumns.Length; ++sc)
                                                    writer.Write(table.GetDataStr(r, c, sc) + ",");
                                            else
                                                writer.Write(table.GetDataStr(r, c) + ",");
                                        }
                                        writer.Write("\n");
                                    }
                                }
                                break;
                            case "-i":
                                Globals.Flowcell.LoadData(null, RunMetricsLoadOption.Index);
                                var indexesum = InterOp.Logic.Summary.SummaryLogic.GetFlowcellSummary(Globals.Flowcell.RunData);
                                // A null summary is turned into an exception so the catch below
                                // reports it and the exit code stays 1.
                                if (indexesum == null)
                                    throw new Exception("Run folder does not have index metrics");
                                indexesum.Save(outputFile);
                                break;
                        }
                        Console.WriteLine("Done!");
                        exitCode = 0;
                    }
                    catch (Exception err)
                    {
                        // Failures from loading, building or writing are reported by message only
                        // and are not rethrown.
                        Console.WriteLine("Unable to export to file: " + err.Message);
                    }
                }
                // Export mode exits with code 0 after a successful export and 1 otherwise, and
                // never opens the main window.
                this.Shutdown(exitCode);
                return;
            }
            // In windowed mode, -iuo is recognised only as the first or second argument. It can
            // only turn the setting on; without it the saved value is left as is.
            if ((args.Length > 1 && args[1] == "-iuo") || (args.Length > 2 && args[2] == "-iuo"))
                VelocityAnalysisPanelWPF.Properties.Settings.Default.RalnedexUseOnly = true;
            // Reached only in windowed mode, because the export path returns before this line.
            this.StartupUri = new Uri("src/MainWindow.xaml", UriKind.Relative);
        }
    }
}

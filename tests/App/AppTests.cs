/*
 * Exercises the program's non-UI paths against a run folder that TestRunFolder writes into a fresh
 * temporary directory. Load builds a Flowcell on that folder and loads one tab's metrics. Each
 * test then drives an export, a tab load, progress reporting, RunInfo validation, the indexing
 * view model, the folder history or the zip, and checks the files or objects that come out.
 * WriteImagingTable repeats the CSV layout of the -t export so the table can be checked as text,
 * and Dispose removes the directory after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using InterOp.IO.Read.Source;
using InterOp.IO.Utils;
using InterOp.Logic.Summary;
using Ralnedex.InterOp;
using Ralnedex.Table;
using Tests.IO;
using VelocityAnalysisPanelWPF;
using Xunit;
using MetricSets = VelocityAnalysisPanelWPF.MetricsToLoad.MetricSets;

namespace Tests.App
{
    /// <summary>
    /// The program's non-WPF work on a run folder written by TestRunFolder: the three exports as App
    /// does them, the tab loads MainWindow starts, the run folder history and the zip of the run data.
    /// </summary>
    public class AppTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder and nothing
        /// on disk is shared between tests.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        /// <summary>
        /// loadPercent is passed straight to LoadData along with the tab option.
        /// </summary>
        private Flowcell Load(int option, Action<float, string> loadPercent = null)
        {
            var flowcell = new Flowcell { RunFolder = TestRunFolder.Write(Path.Combine(_dir, "run")) };
            flowcell.LoadData(loadPercent, option);
            return flowcell;
        }

        /// <summary>
        /// The imaging table CSV written as App's -t export writes it.
        /// </summary>
        private static void WriteImagingTable(MetricsTable table, string outputFile)
        {
            using (var writer = new StreamWriter(outputFile))
            {
                // A column with sub-columns gives one header field per sub-column, made of the
                // column name, a space and the sub-column name. Every field, the last included, is
                // followed by a comma.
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
                // Rows follow the same column and sub-column order as the header, so each row has
                // as many fields as the header line.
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
        }

        [Fact]
        public void SummaryExportSavesTheRunSummary()
        {
            var flowcell = Load(RunMetricsLoadOption.Summary);
            var output = Path.Combine(_dir, "summary.xml");

            var summary = SummaryLogic.GetRunSummary(flowcell.RunData);
            summary.Save(output);

            var root = XDocument.Load(output).Root;
            Assert.Equal("RunSummary", root.Name.LocalName);
            Assert.Equal(2, root.Element("SummaryByRead").Elements("ReadSummary").Count());
            // The attribute is parsed with the invariant culture, so the comparison does not
            // depend on the machine's decimal separator.
            Assert.Equal(summary.ErrorRate, float.Parse(root.Attribute("ErrRate").Value, System.Globalization.CultureInfo.InvariantCulture));
            // 900 of the 1000 bases of each cycle are at Q30.
            Assert.Equal("90", root.Attribute("PrcGtQ30").Value);
        }

        [Fact]
        public void ImagingTableExportWritesHeaderAndOneRowPerTileAndCycle()
        {
            var flowcell = Load(RunMetricsLoadOption.Images);
            var table = new MetricsTable();
            table.ConstructTable(flowcell.RunData, false);
            var output = Path.Combine(_dir, "table.csv");

            WriteImagingTable(table, output);

            // The file ends with a newline, so the split leaves an empty last element; the Where
            // below drops it.
            var lines = File.ReadAllText(output).Split('\n');
            Assert.StartsWith("Lane,Tile,Cycle,", lines[0]);
            Assert.Contains(",Minimum Contrast  a,", lines[0]);
            var rows = lines.Skip(1).Where(l => l.Length > 0).ToList();
            // There is one row per lane, tile and cycle of the test run.
            Assert.Equal(TestRunFolder.Lanes.Length * TestRunFolder.Tiles.Length * TestRunFolder.Cycles, rows.Count);
            Assert.StartsWith("1,1101,1,", rows[0]);
            // Every row has exactly as many commas as the header, so no sub-column was skipped or
            // doubled.
            Assert.All(rows, r => Assert.Equal(lines[0].Count(ch => ch == ','), r.Count(ch => ch == ',')));
        }

        [Fact]
        public void IndexExportSavesTheIndexSummaryAndNonIndexedRunHasNone()
        {
            var flowcell = Load(RunMetricsLoadOption.Index);
            var output = Path.Combine(_dir, "index.xml");

            SummaryLogic.GetFlowcellSummary(flowcell.RunData).Save(output);

            var text = File.ReadAllText(output);
            // The saved index summary holds the sample name and one of its index sequences.
            Assert.Contains("Sample1", text);
            Assert.Contains("TGCATGCA", text);

            // Without an index read App reports "Run folder does not have index metrics".
            File.WriteAllText(Filenames.RunInfoPath(flowcell.RunFolder),
                File.ReadAllText(Filenames.RunInfoPath(flowcell.RunFolder)).Replace("IsIndexedRead=\"Y\"", "IsIndexedRead=\"N\""));
            // The same Flowcell is reloaded after RunInfo.xml is rewritten to mark the index read
            // as not indexed; the flowcell summary is then null.
            flowcell.LoadData(null, RunMetricsLoadOption.Index);
            Assert.Null(SummaryLogic.GetFlowcellSummary(flowcell.RunData));
        }

        [Fact]
        public void EachTabLoadsOnlyItsMetricSetsAndKnowsWhichOthersExist()
        {
            // The Index tab asks for the tile and index sets; the Images tab adds Registration
            // only when the second argument is true.
            Assert.Equal(MetricSets.Tile | MetricSets.Index, MetricsToLoad.GetAttributeFromTab(RunMetricsLoadOption.Index, false));
            Assert.Equal(MetricSets.None, MetricsToLoad.GetAttributeFromTab(RunMetricsLoadOption.Images, false) & MetricSets.Registration);
            Assert.Equal(MetricSets.Registration, MetricsToLoad.GetAttributeFromTab(RunMetricsLoadOption.Images, true) & MetricSets.Registration);

            var flowcell = Load(RunMetricsLoadOption.Summary);
            var run = flowcell.RunData;
            // The Summary tab loads tile, Q-score and error data but not image or index data.
            // DataSourceExists still reports that the index file is present and that the event
            // file is not.
            Assert.True(run.TileMetricData.HasData && run.QscoreData.HasData && run.ErrorData.HasData);
            Assert.False(run.ImageData.HasData);
            Assert.False(run.IndexData.HasData);
            Assert.True(run.IndexData.DataSourceExists);
            Assert.False(run.EventData.DataSourceExists);

            flowcell.LoadInterOpsForTab(RunMetricsLoadOption.Index, null);

            // Loading another tab fills the same RunMetrics object: index data is added and the
            // Q-score data loaded before stays.
            Assert.Same(run, flowcell.RunData);
            Assert.True(run.IndexData.HasData);
            Assert.True(run.QscoreData.HasData);
        }

        [Fact]
        public void ProgressReachesOneOverTheBytesOfTheTabsFiles()
        {
            var fractions = new List<float>();
            var flowcell = Load(RunMetricsLoadOption.Images, (f, msg) => fractions.Add(f));

            var files = new FileSystemSource(flowcell.RunFolder, true);
            var streams = MetricsToLoad.GetStreamsForTab(files, RunMetricsLoadOption.Images, false);
            // There is one progress report per stream that exists, and the largest reaches 1
            // within five decimal places.
            Assert.Equal(streams.Count(s => s != null), fractions.Count);
            Assert.Equal(1f, fractions.Max(), 5);
            // GetInterOpBytes for the Images tab is the sum of the sizes of these six files.
            Assert.Equal(new FileInfo(Filenames.ImageMetricsFilePath(flowcell.RunFolder)).Length
                + new FileInfo(Filenames.TileMetricsFilePath(flowcell.RunFolder)).Length
                + new FileInfo(Filenames.ExtractionMetricsFilePath(flowcell.RunFolder)).Length
                + new FileInfo(Filenames.QMetricsFilePath(flowcell.RunFolder)).Length
                + new FileInfo(Filenames.ErrorMetricsFilePath(flowcell.RunFolder)).Length
                + new FileInfo(Filenames.CorrectedIntMetricsFilePath(flowcell.RunFolder)).Length,
                Flowcell.GetInterOpBytes(streams));
            // The test opened these streams itself, so it closes them before Dispose deletes the
            // folder.
            streams.ForEach(s => { if (s != null) s.Dispose(); });
        }

        [Fact]
        public void IncompleteRunInfoIsRejected()
        {
            var folder = TestRunFolder.Write(Path.Combine(_dir, "run"));
            var runInfo = Filenames.RunInfoPath(folder);
            var xml = XDocument.Load(runInfo);
            // Removing FlowcellLayout leaves RunInfo.xml incomplete.
            xml.Descendants("FlowcellLayout").Remove();
            xml.Save(runInfo);
            var flowcell = new Flowcell { RunFolder = folder };
            var completed = 0;
            flowcell.FileAdapter.LoadCompleted += (s, e) => completed++;

            // LoadData throws, RunData stays null and LoadCompleted is still raised exactly once.
            Assert.ThrowsAny<Exception>(() => flowcell.LoadData(null, RunMetricsLoadOption.Summary));
            Assert.Null(flowcell.RunData);
            Assert.Equal(1, completed);

            var run = new InterOp.Model.RunMetrics();
            // ValidateData rejects a run with no reads, with the RunInfo message.
            run.Run.Reads = null;
            var e2 = Assert.Throws<Exception>(() => flowcell.ValidateData(run));
            Assert.Contains("RunInfo.xml is missing or incomplete", e2.Message);
        }

        [Fact]
        public void IndexingViewModelShowsTheSelectedLane()
        {
            var flowcell = Load(RunMetricsLoadOption.Index);
            var model = new IndexingPanelViewModel();
            var changed = new List<string>();
            model.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            model.InitializeData(flowcell.RunData);
            model.SelectedLane = 1;

            // InitializeData raises no PropertyChanged; only setting SelectedLane does.
            Assert.Equal(new[] { "SelectedLane" }, changed);
            Assert.Single(model.IndexingSummaryList);
            // Lane 1 has one summary row and two index counts. The sequences are sorted, so their
            // order in the list does not matter.
            Assert.Equal(new[] { "ACGTACGT", "TGCATGCA" }, model.IndexingCountList.Select(c => c.Index1).OrderBy(s => s));

            // A null run empties both lists.
            model.InitializeData(null);
            Assert.Empty(model.IndexingSummaryList);
            Assert.Empty(model.IndexingCountList);
        }

        [Fact]
        public void RunFolderHistoryKeepsTheLastTenUniqueFolders()
        {
            var saved = new RunFolderHistory();
            saved.Load();
            // The test saves the list found before it runs and writes it back in finally, so the
            // existing history is left as it was.
            var previous = saved.Folders.ToList();
            try
            {
                var folders = Enumerable.Range(0, 12).Select(i => "/runs/" + (char)('A' + i)).ToList();
                // Twelve folders, A to L, plus a repeat of L make 13 entries. After saving and
                // loading, the repeat is gone and only the last ten, C to L, remain.
                saved.Folders = folders.Concat(new[] { folders[11] }).ToList();
                saved.Save();

                var loaded = new RunFolderHistory();
                loaded.Load();

                Assert.Equal(folders.Skip(2), loaded.Folders);
            }
            finally
            {
                saved.Folders = previous;
                saved.Save();
            }
        }

        [Fact]
        public void RunDataZipHoldsReadmeAndRunFiles()
        {
            var folder = TestRunFolder.Write(Path.Combine(_dir, "run"));
            var zip = Path.Combine(_dir, "Run42.zip");

            VelocityAnalysisPanelWPF.RunDataExtractor.RunDataExtractor.SaveZip(zip, folder);

            using (var archive = new ZipArchive(File.OpenRead(zip)))
            {
                var names = archive.Entries.Select(e => e.FullName.Replace('\\', '/')).ToList();
                // The readme sits under a top folder named after the zip file, Run42. Backslashes
                // are turned into slashes first, so the check works with either separator.
                Assert.Contains("Run42/Readme.txt", names);
                Assert.Contains(names, n => n.EndsWith("RunInfo.xml"));
                Assert.Contains(names, n => n.EndsWith("InterOp/TileMetricsOut.bin"));
                var tile = archive.Entries.First(e => e.FullName.Replace('\\', '/').EndsWith("TileMetricsOut.bin"));
                // The tile metrics entry has the same uncompressed length as the file on disk.
                Assert.Equal(new FileInfo(Filenames.TileMetricsFilePath(folder)).Length, tile.Length);
            }
        }
    }
}

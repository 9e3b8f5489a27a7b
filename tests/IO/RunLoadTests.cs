/*
 * Builds a sample run folder on disk, loads it through InterOpStreamReader and checks the
 * resulting RunMetrics: run details, flowcell layout, per-kind record counts, values completed
 * after loading and the byte count reported while reading. Other tests add a metric set to an
 * already loaded run, write the loaded run out as text files, and check the errors raised when
 * RunInfo.xml is missing or a file has an unreadable version. Each test writes into its own
 * temporary folder, which Dispose removes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InterOp.IO.Read;
using InterOp.IO.Read.Source;
using InterOp.IO.TextWrite;
using InterOp.IO.Utils;
using InterOp.Model;
using InterOp.Model.Enums;
using Xunit;

namespace Tests.IO
{
    /// <summary>
    /// A run folder written by TestRunFolder, loaded and written back out as the program does.
    /// </summary>
    public class RunLoadTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance keeps tests from sharing a folder; xUnit builds one
        /// instance per test and calls Dispose after it.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "io-tests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        /// <summary>
        /// When loaders is given, the factory passed to LoadRunData ignores its arguments and
        /// returns that list, so only those loaders run; a null list passes null and leaves the
        /// choice of loaders to the reader.
        /// </summary>
        private static RunMetrics Load(string runFolder, List<Action<RunMetrics, IMetricsSource>> loaders = null, Action<int> onLoad = null)
        {
            return InterOpStreamReader.LoadRunData(new FileSystemSource(runFolder, true), onLoad, true,
                loaders == null ? null : (Func<RunMetrics, IMetricsSource, Action<int>, List<Action<RunMetrics, IMetricsSource>>>)((r, s, a) => loaders));
        }

        [Fact]
        public void LoadRunDataGivesRunReadsFlowcellAndMetricSets()
        {
            var folder = TestRunFolder.Write(_dir);
            var bytesRead = 0;
            // Interlocked keeps the total right if the callback is invoked from several threads at
            // once.
            var run = Load(folder, onLoad: n => System.Threading.Interlocked.Add(ref bytesRead, n));

            Assert.Equal(TestRunFolder.RunId, run.Run.Name);
            Assert.Equal(InstrumentType.MiSeq, run.Run.InstrumentType);
            Assert.Equal("TestExperiment", run.Run.ExperimentName);
            Assert.Equal(new[] { "1:1-3:False", "2:4-5:True" },
                run.Run.Reads.Select(r => r.Number + ":" + r.FirstCycle + "-" + r.LastCycle + ":" + r.IsIndexed));
            var flowcell = run.Run.Flowcell;
            Assert.Equal(TestRunFolder.FlowcellBarcode, flowcell.Barcode);
            // Two lanes of one surface with two tiles each give the four tiles counted below.
            Assert.Equal(new[] { 2, 1, 2 }, new[] { flowcell.LaneCount, flowcell.SurfaceCount, flowcell.TileCount });
            Assert.Equal(new[] { "a", "c", "g", "t" }, flowcell.ImageChannels);
            Assert.Equal(TileNamingMethod.FourDigit, flowcell.TileNamingMethod);

            var tile = run.TileMetricData.GetMetric(2, 1102);
            Assert.Equal(new[] { TestRunFolder.Density(2), TestRunFolder.DensityPf(2), TestRunFolder.Clusters(2), TestRunFolder.ClustersPf(2) },
                new[] { tile.ClusterDensity, tile.ClusterDensityPf, tile.ClusterCount, tile.ClusterCountPf });
            Assert.Equal(TestRunFolder.PercentAlignedRead1, tile.PercentAligned[1]);
            // Per-cycle kinds give 4 tiles × 5 cycles = 20 records; error metrics only reach cycle
            // 3 (4 × 3 = 12) and index metrics hold one record per tile.
            Assert.Equal(new[] { 4, 20, 20, 12, 20, 4, 20 }, new[] { run.TileMetricData.AllMetrics.Count(), run.ExtractionData.AllMetrics.Count(),
                run.QscoreData.AllMetrics.Count(), run.ErrorData.AllMetrics.Count(), run.CorrectedIntensityData.AllMetrics.Count(),
                run.IndexData.AllMetrics.Count(), run.ImageData.AllMetrics.Count() });
            Assert.Equal(TestRunFolder.Intensity(4, 2), run.ExtractionData.GetMetric(1, 1101, 4).Intensities[2]);
            Assert.Equal(TestRunFolder.ErrorRate(3), run.ErrorData.GetMetric(2, 1101, 3).ErrorRate);
            Assert.Equal(600u, run.IndexData.GetMetric(1, 1102, TestRunFolder.IndexRead).Indexes["ACGTACGT"].Count);

            // OnDataLoaded finished the model: latest cycles on the tiles and cumulative Q-scores.
            Assert.Equal(new[] { 5, 5, 3 }, new[] { tile.LatestExtractedCycle, tile.LatestCalledCycle, tile.LatestErrorCycle });
            // Each cycle puts 900 reads at Q30 (slot 29), so the cumulative histogram at cycle 5
            // holds 5 × 900.
            Assert.Equal(5 * 900f, run.QscoreData.GetMetric(1, 1101, 5).CumQScoreHist[29]);

            Assert.True(run.IndexData.DataSourceExists);
            // Kinds without a file report no source and no data rather than failing the load.
            Assert.False(run.PfGridData.DataSourceExists || run.FwhmGridData.DataSourceExists || run.EventData.DataSourceExists);
            Assert.False(run.PfGridData.HasData);
            // The bytes reported through onLoad equal the total size of the InterOp folder, so
            // every file there was read to its end.
            Assert.Equal(new DirectoryInfo(Filenames.InterOpFolderName(folder)).GetFiles().Sum(f => f.Length), bytesRead);
        }

        [Fact]
        public void LoadInterOpsAddsASetToALoadedRun()
        {
            var folder = TestRunFolder.Write(_dir);
            // Only the tile loader runs here, so the Q-score set stays empty until the next call.
            var run = Load(folder, new List<Action<RunMetrics, IMetricsSource>> { (r, s) => RunHelper.LoadTileMetrics(r, s, null) });
            Assert.False(run.QscoreData.HasData);

            // LoadInterOps adds Q-scores to the same RunMetrics; tile records stay and gain their
            // latest Q-scored cycle.
            InterOpStreamReader.LoadInterOps(run, new FileSystemSource(folder, true), true,
                new List<Action<RunMetrics, IMetricsSource>> { (r, s) => RunHelper.LoadQualityMetrics(r, s, null) });

            Assert.True(run.QscoreData.DataSourceExists);
            Assert.Equal(20, run.QscoreData.AllMetrics.Count());
            Assert.Equal(4, run.TileMetricData.AllMetrics.Count());
            Assert.Equal(5, run.TileMetricData.GetMetric(1, 1101).LatestQScoredCycle);
            Assert.Equal(5 * 900f, run.QscoreData.GetMetric(2, 1102, 5).CumQScoreHist[29]);
        }

        [Fact]
        public void WriteToTextWritesAFilePerLoadedKind()
        {
            var run = Load(TestRunFolder.Write(_dir));
            var textFolder = Directory.CreateDirectory(Path.Combine(_dir, "text")).FullName;

            InterOpTextWriter.WriteToText(new TextFileSystemSource(textFolder), run);

            // One text file per loaded kind; the kinds whose files were absent get none.
            Assert.Equal(new[] { "CorrectedIntMetrics.txt", "ErrorMetrics.txt", "ExtractionMetrics.txt", "ImageMetrics.txt",
                    "IndexMetrics.txt", "QMetrics.txt", "TileMetrics.txt" },
                Directory.GetFiles(textFolder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            var tileLines = File.ReadAllLines(TextFilenames.TileMetricsFilePath(textFolder));
            // A header line plus one line per tile; the extraction file below has a header plus 20
            // lines.
            Assert.Equal(5, tileLines.Length);
            Assert.StartsWith("Lane\tTile\tClusterDensity\tClusterDensityPf\tClusterCount\tClusterCountPf\tPercentAligned_R1", tileLines[0]);
            Assert.Contains(tileLines, l => l.StartsWith("2\t1101\t220000\t176000\t1200000\t960000\t90\t"));
            var extractionLines = File.ReadAllLines(TextFilenames.ExtractionMetricsFilePath(textFolder));
            Assert.Equal(21, extractionLines.Length);
            Assert.Equal("Lane\tTile\tCycle\tP90_a\tP90_c\tP90_g\tP90_t\tFWHM_a\tFWHM_c\tFWHM_g\tFWHM_t\tTime", extractionLines[0]);
        }

        [Fact]
        public void RunFolderWithoutRunInfoIsRejected()
        {
            var folder = TestRunFolder.Write(_dir);
            File.Delete(Filenames.RunInfoPath(folder));

            // The check for RunInfo.xml surfaces as a plain Exception carrying this message.
            var e = Assert.Throws<Exception>(() => Load(folder));
            Assert.Contains("No RunInfo.xml found", e.Message);
        }

        [Fact]
        public void UnsupportedFileVersionFailsTheLoad()
        {
            var folder = TestRunFolder.Write(_dir);
            var path = Filenames.CorrectedIntMetricsFilePath(folder);
            var bytes = File.ReadAllBytes(path);
            // The first byte of the file holds its version; 7 is one the reader can't read.
            bytes[0] = 7;
            File.WriteAllBytes(path, bytes);

            var e = Assert.Throws<Exception>(() => Load(folder));
            Assert.StartsWith("Unable to load data for run " + TestRunFolder.RunId, e.Message);
            // The outer message names the run, and the version detail sits in an inner exception,
            // which e.ToString() includes.
            Assert.Contains("Error cannot read version [7] of corrected int metrics file", e.ToString());
        }
    }
}

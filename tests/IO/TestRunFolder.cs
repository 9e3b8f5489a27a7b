/*
 * Writes a synthetic MiSeq run folder to disk for the IO tests, and exposes the constants and
 * formulas the tests compare the read-back data against. Write first creates the InterOp folder.
 * It then writes RunInfo.xml and RunParameters.xml as literal XML text. Last, it writes one binary
 * file per metric kind through InterOpStreamWriter. Every metric file goes through WriteMetrics,
 * which opens the file, visits each lane of Lanes and each tile of Tiles in that order, and passes
 * a true header flag only on its first callback. WriteCycleMetrics adds an inner cycle loop and
 * narrows that flag further, to cycle 1 of the first tile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using InterOp.IO.Utils;
using InterOp.IO.Write;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;
using TileMetricsType = InterOp.Model.Enums.TileMetricsType;

namespace Tests.IO
{
    /// <summary>
    /// Writes a small run folder with the project's own writer: a MiSeq run of two lanes of two tiles,
    /// read 1 of 3 cycles and index read 2 of 2 cycles, four channels. RunInfo.xml has no tile set and
    /// no image channels, so both come from the data and RunParameters.xml. The metric files are the
    /// Out files of tile, extraction, quality, error, corrected-intensity, index and image metrics.
    /// </summary>
    public static class TestRunFolder
    {
        /// <summary>
        /// Write splices RunId and FlowcellBarcode into RunInfo.xml, so a test can compare the
        /// parsed values with these constants.
        /// </summary>
        public const string RunId = "200101_M00001_0001_000000000-TEST1";
        public const string FlowcellBarcode = "000000000-TEST1";
        public static readonly int[] Lanes = { 1, 2 };
        public static readonly int[] Tiles = { 1101, 1102 };
        /// <summary>
        /// Cycles covers both reads. Read 1 has Read1Cycles = 3, and Write gives read 2 the
        /// remaining 5 - 3 = 2, so changing either constant keeps the reads adding up to Cycles.
        /// </summary>
        public const int Cycles = 5;
        public const int Read1Cycles = 3;
        /// <summary>
        /// Extraction records are stamped Start plus 5 minutes per cycle, so cycle 3 is stamped 15
        /// minutes after Start.
        /// </summary>
        public static readonly DateTime Start = new DateTime(2020, 1, 1, 8, 0, 0, DateTimeKind.Utc);

        // Per tile: density is 200000 + 10000 * lane, PF 80 % of it; clusters likewise.
        public static float Density(int lane) { return 200000f + 10000f * lane; }
        /// <summary>
        /// Lane 2 gives a density of 220000 and a PF density of 0.8 * 220000 = 176000. The cluster
        /// pair follows the same pattern, 1200000 raw and 960000 PF for lane 2.
        /// </summary>
        public static float DensityPf(int lane) { return 0.8f * Density(lane); }
        public static float Clusters(int lane) { return 1000000f + 100000f * lane; }
        public static float ClustersPf(int lane) { return 0.8f * Clusters(lane); }
        public const float Phasing = 0.001f;      // read back as 0.1 %
        public const float Prephasing = 0.002f;   // read back as 0.2 %
        public const float PercentAlignedRead1 = 90f;

        /// <summary>Per tile and cycle: 20 bases at Q10, 80 at Q20 and 900 at Q30 (histogram index q - 1).</summary>
        public static uint[] QHistogram()
        {
            // There are fifty bins, and the 1000 calls per tile and cycle put 900 of them (90 %)
            // at Q30 or above and 980 of them (98 %) at Q20 or above.
            var hist = new uint[50];
            hist[9] = 20;
            hist[19] = 80;
            hist[29] = 900;
            return hist;
        }

        /// <summary>
        /// Every error record is given these same five counts, which sum to 1000.
        /// </summary>
        public static readonly uint[] ReadErrors = { 900, 50, 30, 15, 5 };
        /// <summary>
        /// Error records exist only for cycles 1 to Read1Cycles, so the rates run from 0.1 to 0.3.
        /// </summary>
        public static float ErrorRate(int cycle) { return 0.1f * cycle; }
        /// <summary>
        /// Each value differs by cycle and channel, e.g. Intensity(3, 2) = 1000 + 300 + 2 = 1302.
        /// The largest, Intensity(5, 3) = 1503, fits easily in a ushort.
        /// </summary>
        public static ushort Intensity(int cycle, int channel) { return (ushort)(1000 + 100 * cycle + channel); }
        /// <summary>
        /// Channels 0 to 3 give focus values of 2.0, 2.25, 2.5 and 2.75.
        /// </summary>
        public static float Focus(int channel) { return 2.0f + 0.25f * channel; }
        public static readonly ushort[] CalledIntensities = { 500, 501, 502, 503 };
        /// <summary>
        /// There are five counts against four channel intensities, and the counts sum to 1000.
        /// </summary>
        public static readonly uint[] CalledCounts = { 10, 240, 250, 250, 250 };
        public static readonly ushort[] MinContrast = { 100, 101, 102, 103 };
        public static readonly ushort[] MaxContrast = { 4000, 4001, 4002, 4003 };
        /// <summary>
        /// This matches read 2 in RunInfo.xml, the read marked IsIndexedRead="Y".
        /// </summary>
        public const int IndexRead = 2;

        /// <summary>
        /// Each call builds a fresh dictionary keyed by index sequence, so no two tiles share one
        /// instance. The two counts total 900.
        /// </summary>
        public static Dictionary<string, IndexInfo> Indexes()
        {
            return new Dictionary<string, IndexInfo>
            {
                { "ACGTACGT", new IndexInfo("ACGTACGT", "Sample1", "Project1") { Count = 600 } },
                { "TGCATGCA", new IndexInfo("TGCATGCA", "Sample2", "Project1") { Count = 300 } }
            };
        }

        /// <summary>
        /// Writes the run folder into dir (created if missing) and returns dir.
        /// </summary>
        public static string Write(string dir)
        {
            // Directory.CreateDirectory creates every missing directory on the path and does
            // nothing when it already exists. It must run before the File.Create calls below,
            // which fail on a missing folder.
            Directory.CreateDirectory(Filenames.InterOpFolderName(dir));
            File.WriteAllText(Filenames.RunInfoPath(dir),
@"<?xml version=""1.0""?>
<RunInfo Version=""2"">
  <Run Id=""" + RunId + @""" Number=""1"">
    <Flowcell>" + FlowcellBarcode + @"</Flowcell>
    <Instrument>M00001</Instrument>
    <Date>200101</Date>
    <Reads>
      <Read Number=""1"" NumCycles=""" + Read1Cycles + @""" IsIndexedRead=""N"" />
      <Read Number=""2"" NumCycles=""" + (Cycles - Read1Cycles) + @""" IsIndexedRead=""Y"" />
    </Reads>
    <FlowcellLayout LaneCount=""2"" SurfaceCount=""1"" SwathCount=""1"" TileCount=""2"" />
  </Run>
</RunInfo>");
            File.WriteAllText(Filenames.RunParametersPath(dir),
@"<?xml version=""1.0""?>
<RunParameters>
  <Setup>
    <ApplicationName>MiSeq Control Software</ApplicationName>
  </Setup>
  <ExperimentName>TestExperiment</ExperimentName>
  <Chemistry>Amplicon</Chemistry>
</RunParameters>");

            // Each tile gets seven records. Only the first of them forwards header; the other six
            // pass false themselves, because WriteMetrics clears header only after the whole
            // callback returns.
            WriteMetrics(Filenames.TileMetricsFilePath(dir), (s, header, lane, tile) =>
            {
                InterOpStreamWriter.LogTileMetrics(s, header, lane, tile, TileMetricsType.ClusterDensity, Density(lane), 1);
                InterOpStreamWriter.LogTileMetrics(s, false, lane, tile, TileMetricsType.ClusterDensityPf, DensityPf(lane), 1);
                InterOpStreamWriter.LogTileMetrics(s, false, lane, tile, TileMetricsType.ClusterCount, Clusters(lane), 1);
                InterOpStreamWriter.LogTileMetrics(s, false, lane, tile, TileMetricsType.ClusterCountPf, ClustersPf(lane), 1);
                InterOpStreamWriter.LogTileMetrics(s, false, lane, tile, TileMetricsType.Phasing, Phasing, 1);
                InterOpStreamWriter.LogTileMetrics(s, false, lane, tile, TileMetricsType.Prephasing, Prephasing, 1);
                InterOpStreamWriter.LogTileMetrics(s, false, lane, tile, TileMetricsType.PercentAligned, PercentAlignedRead1, 1);
            });
            // Each record carries four focus values and four intensities, one per channel 0 to 3.
            WriteCycleMetrics(Filenames.ExtractionMetricsFilePath(dir), Cycles, (s, header, lane, tile, cycle) =>
                InterOpStreamWriter.LogExtractionMetrics(s, header, lane, tile, cycle,
                    new[] { Focus(0), Focus(1), Focus(2), Focus(3) },
                    new[] { Intensity(cycle, 0), Intensity(cycle, 1), Intensity(cycle, 2), Intensity(cycle, 3) },
                    Start.AddMinutes(5 * cycle)));
            // Every lane, tile and cycle gets the same 50-bin histogram from QHistogram.
            WriteCycleMetrics(Filenames.QMetricsFilePath(dir), Cycles, (s, header, lane, tile, cycle) =>
                InterOpStreamWriter.LogQualityMetrics(s, header, lane, tile, cycle, QHistogram(), false, 0, null, null, null));
            // The loop runs only over Read1Cycles, so index-read cycles 4 and 5 have no error
            // records.
            WriteCycleMetrics(Filenames.ErrorMetricsFilePath(dir), Read1Cycles, (s, header, lane, tile, cycle) =>
                InterOpStreamWriter.LogErrorMetrics(s, header, lane, tile, cycle, ErrorRate(cycle), ReadErrors));
            // Every cycle gets the same called intensities and counts, with a zero-filled
            // four-element array passed before them.
            WriteCycleMetrics(Filenames.CorrectedIntMetricsFilePath(dir), Cycles, (s, header, lane, tile, cycle) =>
                InterOpStreamWriter.LogCorrectedIntMetrics(s, header, lane, tile, cycle, 0, new ushort[4], CalledIntensities, CalledCounts, 0f));
            // Index metrics are written once per lane and tile, not per cycle, under read number
            // IndexRead.
            WriteMetrics(Filenames.IndexMetricsFilePath(dir), (s, header, lane, tile) =>
                InterOpStreamWriter.LogIndexMetrics(s, header, lane, tile, IndexRead, Indexes()));
            // The channel count of 4 matches the lengths of MinContrast and MaxContrast.
            WriteCycleMetrics(Filenames.ImageMetricsFilePath(dir), Cycles, (s, header, lane, tile, cycle) =>
                InterOpStreamWriter.LogImageMetrics(s, header, lane, tile, cycle, 4, MinContrast, MaxContrast));
            return dir;
        }

        private static void WriteMetrics(string path, Action<Stream, bool, int, int> log)
        {
            // File.Create replaces an existing file, so a second Write into the same dir
            // overwrites the metric files rather than appending to them.
            using (var stream = File.Create(path))
            {
                var header = true;
                foreach (var lane in Lanes)
                    foreach (var tile in Tiles)
                    {
                        log(stream, header, lane, tile);
                        header = false;
                    }
            }
        }

        private static void WriteCycleMetrics(string path, int cycles, Action<Stream, bool, int, int, int> log)
        {
            WriteMetrics(path, (stream, header, lane, tile) =>
            {
                // For 2 lanes, 2 tiles and 5 cycles this gives 20 records. The expression header
                // && cycle == 1 is true only for lane 1, tile 1101, cycle 1.
                for (var cycle = 1; cycle <= cycles; cycle++)
                    log(stream, header && cycle == 1, lane, tile, cycle);
            });
        }
    }
}

/*
 * Writes every metric kind with InterOpStreamWriter (event metrics with Event.LogEventMetrics)
 * into a MemoryStream and loads it back with the matching Load* method, checking values survive
 * the trip and every byte is reported to the load callback. In each stream the flag after the
 * stream is true only for the first record written and false for later ones. Further tests cover
 * version 3 Q-score records written by hand, ConvertQualityMetrics splitting one Q-score stream
 * into collapsed and per-lane forms, and streams cut short in the middle of a record.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InterOp.IO.Read;
using InterOp.IO.Write;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;
using Xunit;

namespace Tests.IO
{
    /// <summary>
    /// Each metric kind written by InterOpStreamWriter reads back through its Load* method.
    /// </summary>
    public class StreamWriterTests
    {
        /// <summary>
        /// Writes into memory, loads it back and checks the loader reported every byte.
        /// </summary>
        private static T RoundTrip<T>(Action<Stream> write, Func<Stream, Action<int>, T> load)
        {
            // The loader reads from the same stream, so it must be rewound after writing; the
            // length is taken first so the reported byte count can be checked against it.
            var stream = new MemoryStream();
            write(stream);
            var length = stream.Length;
            stream.Position = 0;
            var bytesRead = 0;
            var set = load(stream, n => bytesRead += n);
            Assert.Equal(length, bytesRead);
            return set;
        }

        [Fact]
        public void TileMetricsReadBackUnderTheirCodes()
        {
            // Every code targets lane 1 tile 1101, so the records merge into the one metric that
            // Single picks out.
            var set = RoundTrip(s =>
            {
                InterOpStreamWriter.LogTileMetrics(s, true, 1, 1101, TileMetricsType.ClusterDensity, 250000f, 1);
                InterOpStreamWriter.LogTileMetrics(s, false, 1, 1101, TileMetricsType.ClusterDensityPf, 200000f, 1);
                InterOpStreamWriter.LogTileMetrics(s, false, 1, 1101, TileMetricsType.ClusterCount, 1000f, 1);
                InterOpStreamWriter.LogTileMetrics(s, false, 1, 1101, TileMetricsType.ClusterCountPf, 800f, 1);
                InterOpStreamWriter.LogTileMetrics(s, false, 1, 1101, TileMetricsType.Phasing, 0.5f, 1);
                InterOpStreamWriter.LogTileMetrics(s, false, 1, 1101, TileMetricsType.Prephasing, 0.25f, 1);
                InterOpStreamWriter.LogTileMetrics(s, false, 1, 1101, TileMetricsType.PercentAligned, 90f, 1);
                InterOpStreamWriter.LogTileMetrics(s, false, 1, 1101, TileMetricsType.PercentAligned, 85f, 2);
                InterOpStreamWriter.LogTileMetrics(s, false, 1, 1101, TileMetricsType.ControlLane, 1f, 1);
            }, InterOpStreamReader.LoadTileMetrics);

            var m = set.AllMetrics.Single();
            Assert.Equal(new object[] { 1, 1101, 250000f, 200000f, 1000f, 800f },
                new object[] { m.Lane, m.Tile, m.ClusterDensity, m.ClusterDensityPf, m.ClusterCount, m.ClusterCountPf });
            // Phasing and prephasing are written as fractions and read back as percentages of read
            // 1: 0.5 becomes 50 and 0.25 becomes 25.
            Assert.Equal(50f, m.PercentPhasing[1]);
            Assert.Equal(25f, m.PercentPrephasing[1]);
            // PercentAligned is keyed by the read number passed last, so reads 1 and 2 keep
            // separate values.
            Assert.Equal(new Dictionary<int, float> { { 1, 90f }, { 2, 85f } }, m.PercentAligned);
        }

        [Fact]
        public void ExtractionMetricsReadBack()
        {
            var time = new DateTime(2020, 1, 1, 8, 0, 0, DateTimeKind.Utc);
            var m = RoundTrip(s => InterOpStreamWriter.LogExtractionMetrics(s, true, 2, 1102, 3,
                    new[] { 2f, 2.25f, 2.5f, 2.75f }, new ushort[] { 10, 20, 30, 40 }, time),
                InterOpStreamReader.LoadExtractionMetrics).GetMetric(2, 1102, 3);

            Assert.Equal(new[] { 2f, 2.25f, 2.5f, 2.75f }, m.FocusScores);
            Assert.Equal(new ushort[] { 10, 20, 30, 40 }, m.Intensities);
            Assert.Equal(time, m.Time);
        }

        [Fact]
        public void QualityMetricsReadBackPlainAndBinned()
        {
            var hist = new uint[50];
            hist[13] = 5; hist[20] = 15; hist[37] = 80;

            var plain = RoundTrip(s => InterOpStreamWriter.LogQualityMetrics(s, true, 1, 1101, 4, hist, false, 0, null, null, null),
                InterOpStreamReader.LoadQualityMetrics);
            // A plain histogram comes back as all 50 counts, and MaxCycle follows the highest
            // cycle read, here 4.
            Assert.Equal(hist, plain.GetMetric(1, 1101, 4).QScoreHist);
            Assert.False(plain.IsBinned);
            Assert.Equal(4, plain.MaxCycle);

            var binned = RoundTrip(s => InterOpStreamWriter.LogQualityMetrics(s, true, 1, 1101, 4, hist, true, 3,
                    new byte[] { 1, 20, 30 }, new byte[] { 19, 29, 40 }, new byte[] { 14, 21, 38 }),
                InterOpStreamReader.LoadQualityMetrics);
            // Binned records keep one count per bin: Q13 falls in bin 1–19 (5), Q20 in 20–29 (15)
            // and Q37 in 30–40 (80).
            Assert.Equal(new uint[] { 5, 15, 80 }, binned.GetMetric(1, 1101, 4).QScoreHist);
            Assert.Equal(new byte[] { 1, 20, 30 }, binned.QScoreBins.Select(b => b.Lower));
            Assert.Equal(new byte[] { 19, 29, 40 }, binned.QScoreBins.Select(b => b.Upper));
            Assert.Equal(new byte[] { 14, 21, 38 }, binned.QScoreBins.Select(b => b.Value));

            // Version 3: 206-byte records, the 50 bins straight after lane, tile and cycle.
            var version3 = RoundTrip(s =>
            {
                var w = new BinaryWriter(s);
                // The header is the version byte then the record size: 2 + 2 + 2 bytes of lane,
                // tile and cycle plus 50 × 4-byte counts is 206.
                w.Write((byte)3); w.Write((byte)206);
                w.Write((ushort)1); w.Write((ushort)1101); w.Write((ushort)4);
                foreach (var count in hist) w.Write(count);
                // The BinaryWriter is flushed so its bytes are in the stream before RoundTrip
                // reads its length.
                w.Flush();
            }, InterOpStreamReader.LoadQualityMetrics);
            Assert.Equal(hist, version3.GetMetric(1, 1101, 4).QScoreHist);
        }

        [Fact]
        public void ErrorMetricsReadBack()
        {
            var m = RoundTrip(s => InterOpStreamWriter.LogErrorMetrics(s, true, 1, 1101, 2, 0.75f, new uint[] { 90, 5, 3, 1, 1 }),
                InterOpStreamReader.LoadErrorMetrics).GetMetric(1, 1101, 2);

            Assert.Equal(0.75f, m.ErrorRate);
            Assert.Equal(new uint[] { 90, 5, 3, 1, 1 }, m.ReadErrors);
        }

        [Fact]
        public void CorrectedIntensityMetricsReadBack()
        {
            // Only the called intensities and the five called counts are checked here.
            var m = RoundTrip(s => InterOpStreamWriter.LogCorrectedIntMetrics(s, true, 1, 1101, 2, 0, new ushort[4],
                    new ushort[] { 500, 501, 502, 503 }, new uint[] { 10, 240, 250, 251, 252 }, 0f),
                InterOpStreamReader.LoadCorrectedIntMetrics).GetMetric(1, 1101, 2);

            Assert.Equal(new ushort[] { 500, 501, 502, 503 }, m.CorrectedIntCalled);
            Assert.Equal(new uint[] { 10, 240, 250, 251, 252 }, m.CalledCounts);
        }

        [Fact]
        public void IndexMetricsReadBack()
        {
            var set = RoundTrip(s =>
            {
                InterOpStreamWriter.LogIndexMetrics(s, true, 1, 1101, 2, TestRunFolder.Indexes());
                // A second record for the same lane, tile and cycle merges into the first:
                // ACGTACGT becomes 600 + 4 = 604.
                InterOpStreamWriter.LogIndexMetrics(s, false, 1, 1101, 2, new Dictionary<string, IndexInfo>
                    { { "ACGTACGT", new IndexInfo("ACGTACGT", "Sample1", "Project1") { Count = 4 } } });
            }, InterOpStreamReader.LoadIndexMetrics);

            var indexes = set.AllMetrics.Single().Indexes;
            // Indices lists each sequence seen once, even though ACGTACGT appears in both records.
            Assert.Equal(new[] { "ACGTACGT", "TGCATGCA" }, set.Indices);
            Assert.Equal(604u, indexes["ACGTACGT"].Count);
            Assert.Equal(new[] { "TGCATGCA", "Sample2", "Project1" },
                new[] { indexes["TGCATGCA"].IndexSeq, indexes["TGCATGCA"].SampleId, indexes["TGCATGCA"].SampleProject });
        }

        [Fact]
        public void ImageMetricsReadBack()
        {
            var m = RoundTrip(s => InterOpStreamWriter.LogImageMetrics(s, true, 1, 1101, 1, 4,
                    new ushort[] { 1, 2, 3, 4 }, new ushort[] { 11, 12, 13, 14 }),
                InterOpStreamReader.LoadImageMetrics).GetMetric(1, 1101, 1);

            Assert.Equal(new ushort[] { 1, 2, 3, 4 }, m.MinContrast);
            Assert.Equal(new ushort[] { 11, 12, 13, 14 }, m.MaxContrast);
        }

        [Fact]
        public void ColorMatrixMetricsReadBack()
        {
            // Sixteen values 0, 0.5 … 7.5, so any swapped element would show.
            var matrix = Enumerable.Range(0, 16).Select(i => i * 0.5f).ToArray();
            var m = RoundTrip(s => InterOpStreamWriter.LogColorMatrixMetrics(s, true, 1, 1101, 1, matrix),
                InterOpStreamReader.LoadColorMatrixMetrics).GetMetric(1, 1101, 1);

            Assert.Equal(matrix, m.ColorMatrix);
        }

        [Fact]
        public void FwhmGridMetricsReadBack()
        {
            var fwhm = new[] { new[] { 1f, 2f, 3f, 4f, 5f, 6f }, new[] { 7f, 8f, 9f, 10f, 11f, 12f } };
            var set = RoundTrip(s => InterOpStreamWriter.LogFwhmGridMetrics(s, true, 1, 1101, 1, 3, 2, fwhm),
                InterOpStreamReader.LoadFwhmGridMetrics);

            // The grid size 3 × 2 is kept on the set, and each of the two channels holds 3 × 2 = 6
            // values.
            Assert.Equal(new byte[] { 3, 2 }, new[] { set.NumberOfGridsX, set.NumberOfGridsY });
            Assert.Equal(fwhm, set.GetMetric(1, 1101, 1).Fwhm);
        }

        [Fact]
        public void PfGridMetricsReadBack()
        {
            var clusters = new uint[,] { { 1, 2, 3 }, { 4, 5, 6 } };
            var pf = new uint[,] { { 11, 12, 13 }, { 14, 15, 16 } };
            var set = RoundTrip(s => InterOpStreamWriter.LogPfGridMetrics(s, true, 1, 1101, clusters, pf, 0.5f),
                InterOpStreamReader.LoadPfGridMetrics);

            var m = set.GetMetric(1, 1101);
            // The bin counts follow the array dimensions: 2 rows give NumBinsX 2 and 3 columns
            // give NumBinsY 3.
            Assert.Equal(new object[] { (ushort)2, (ushort)3, 0.5f }, new object[] { set.NumBinsX, set.NumBinsY, set.LocsAreaInMm });
            Assert.Equal(clusters, m.ClusterCount);
            Assert.Equal(pf, m.PfClusterCount);
        }

        [Fact]
        public void RegistrationMetricsReadBack()
        {
            // One region per channel: three offset values (x, y, score) and six affine values.
            var offsets = new[] { new[] { 1f, 2f, 3f }, new[] { 4f, 5f, 6f } };
            var affine = new[] { new[] { 1f, 0f, 1f, 1f, 0f, 0f }, new[] { 2f, 0f, 1f, 1f, 0.5f, 0f } };
            // Both channels' offset and affine arrays must come back unchanged.
            var m = RoundTrip(s => InterOpStreamWriter.LogRegistrationMetrics(s, true, 1, 1101, 3, 2, 1, offsets, affine),
                InterOpStreamReader.LoadRegistrationMetrics).GetMetric(1, 1101, 3);

            Assert.Equal(offsets, m.SubTileOffsets);
            Assert.Equal(affine, m.AffineTransform);
        }

        [Fact]
        public void EmpiricalPhasingMetricsReadBack()
        {
            var m = RoundTrip(s => InterOpStreamWriter.LogEmpiricalPhasingMetrics(s, true, 1, 1101, 2, 0.1f, 0.2f),
                InterOpStreamReader.LoadEmpiricalPhasingMetrics).GetMetric(1, 1101, 2);

            // Unlike tile metrics, these values come back as written, not scaled to percentages.
            Assert.Equal(new[] { 0.1f, 0.2f }, new[] { m.Phasing, m.Prephasing });
        }

        [Fact]
        public void DistortionCurvesReadBack()
        {
            var set = RoundTrip(s =>
            {
                InterOpStreamWriter.LogDistortionCurve(s, true, new[] { 1f, 2f }, new[] { 3f, 4f }, 1, 0, 2);
                // The last three arguments are type, camera and channel, as the set[1] check
                // shows: 0, 1 and 3.
                InterOpStreamWriter.LogDistortionCurve(s, false, new[] { 5f, 6f }, new[] { 7f, 8f }, 0, 1, 3);
            }, InterOpStreamReader.LoadDistortionCurves);

            Assert.Equal(2, set.Count);
            var c = set[1];
            // Curves load into a list in write order, so set[1] is the second curve written.
            Assert.Equal(new object[] { 1, 3, (DistortionType)0 }, new object[] { c.Camera, c.Channel, c.Type });
            Assert.Equal(new[] { 5f, 6f }, c.XValues);
            Assert.Equal(new[] { 7f, 8f }, c.YValues);
        }

        [Fact]
        public void EventMetricsReadBack()
        {
            var time = new DateTime(2020, 1, 1, 8, 0, 0, DateTimeKind.Utc);
            var m = RoundTrip(s => Event.LogEventMetrics(s, true, 1, 1101, 4, time, 123L, EventType.CycleStarted, 1, 2.5, 456L),
                InterOpStreamReader.LoadEventMetrics).AllMetrics.Single();

            // Every field round-trips, including both tick counts and the elapsed milliseconds as
            // a double.
            Assert.Equal(new object[] { 1, 1101, 4, EventType.CycleStarted, time, 123L, 1, 2.5, 456L },
                new object[] { m.Lane, m.Tile, m.Cycle, m.EType, m.PointTime, m.PointTicks, m.Value, m.ElapsedMilliseconds, m.ElapsedTicks });
        }

        [Fact]
        public void ConvertQualityMetricsSplitsIntoCollapsedForms()
        {
            // Plain histograms, two tiles of lane 1: 20 at Q10, 80 at Q20, 900 at Q30 each.
            var plain = new MemoryStream();
            InterOpStreamWriter.LogQualityMetrics(plain, true, 1, 1101, 1, TestRunFolder.QHistogram(), false, 0, null, null, null);
            InterOpStreamWriter.LogQualityMetrics(plain, false, 1, 1102, 1, TestRunFolder.QHistogram(), false, 0, null, null, null);
            plain.Position = 0;
            Stream fs2030, fsByLane;
            // The stream must be at its start; both outputs come back positioned at their ends,
            // hence the rewinds below.
            InterOpStreamWriter.ConvertQualityMetrics(plain, out fs2030, out fsByLane);

            fs2030.Position = 0;
            var collapsed = InterOpStreamReader.LoadCollapsedQualityMetrics(fs2030, null).GetMetric(1, 1102, 1);
            // Per tile, Q20 or better is 80 + 900 = 980, Q30 or better is 900, the total is 1000
            // and the median falls at Q30.
            Assert.Equal(new uint[] { 980, 900 }, collapsed.Over2030);
            Assert.Equal(1000u, collapsed.Total);
            Assert.Equal(30f, collapsed.MedianQScore);
            fsByLane.Position = 0;
            var byLane = InterOpStreamReader.LoadQualityMetrics(fsByLane, null).AllMetrics.Single();
            // The per-lane form uses tile 0 and sums both tiles: 2 × 20, 2 × 80 and 2 × 900.
            Assert.Equal(new[] { 1, 0, 1 }, new[] { byLane.Lane, byLane.Tile, byLane.Cycle });
            Assert.Equal(new uint[] { 40, 160, 1800 }, new[] { byLane.QScoreHist[9], byLane.QScoreHist[19], byLane.QScoreHist[29] });

            // Binned histograms keep their bins, and counts land on the bin values.
            var hist = new uint[50];
            hist[13] = 5; hist[20] = 15; hist[37] = 80;
            var binned = new MemoryStream();
            InterOpStreamWriter.LogQualityMetrics(binned, true, 1, 1101, 1, hist, true, 3,
                new byte[] { 1, 20, 30 }, new byte[] { 19, 29, 40 }, new byte[] { 14, 21, 38 });
            binned.Position = 0;
            InterOpStreamWriter.ConvertQualityMetrics(binned, out fs2030, out fsByLane);

            fs2030.Position = 0;
            collapsed = InterOpStreamReader.LoadCollapsedQualityMetrics(fs2030, null).GetMetric(1, 1101, 1);
            // With counts placed on bin values 14, 21 and 38, Q20 or better is 15 + 80 = 95 and
            // Q30 or better is 80.
            Assert.Equal(new uint[] { 95, 80 }, collapsed.Over2030);
            Assert.Equal(100u, collapsed.Total);
            fsByLane.Position = 0;
            var binnedByLane = InterOpStreamReader.LoadQualityMetrics(fsByLane, null);
            Assert.Equal(new byte[] { 14, 21, 38 }, binnedByLane.QScoreBins.Select(b => b.Value));
            // The per-lane binned form keeps the three bins and the counts of the only tile.
            Assert.Equal(new uint[] { 5, 15, 80 }, binnedByLane.AllMetrics.Single().QScoreHist);
        }

        [Fact]
        public void TruncatedRecordIsDropped()
        {
            // Fixed-length records (error metrics) and variable-length ones (index metrics).
            var errors = new MemoryStream();
            InterOpStreamWriter.LogErrorMetrics(errors, true, 1, 1101, 1, 0.5f, new uint[5]);
            InterOpStreamWriter.LogErrorMetrics(errors, false, 1, 1101, 2, 0.5f, new uint[5]);
            // Cutting five bytes leaves the second record incomplete; the loader keeps cycle 1 and
            // drops it instead of throwing, and a null callback is accepted.
            var errorSet = InterOpStreamReader.LoadErrorMetrics(new MemoryStream(errors.ToArray(), 0, (int)errors.Length - 5), null);
            Assert.Equal(new[] { 1 }, errorSet.AllMetrics.Select(m => m.Cycle));

            var index = new MemoryStream();
            InterOpStreamWriter.LogIndexMetrics(index, true, 1, 1101, 2, TestRunFolder.Indexes());
            // In the variable-length case the index record's last entry is cut, so only the first
            // sequence is kept.
            var indexSet = InterOpStreamReader.LoadIndexMetrics(new MemoryStream(index.ToArray(), 0, (int)index.Length - 3), null);
            Assert.Equal(new[] { "ACGTACGT" }, indexSet.AllMetrics.Single().Indexes.Keys);
        }
    }
}

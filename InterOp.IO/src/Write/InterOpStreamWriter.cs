using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using InterOp.IO.Read;
using InterOp.IO.Read.Source;
using InterOp.IO.Write;
using InterOp.Logic.Metrics;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;

namespace InterOp.IO.Write
{
    /// <summary>
    /// Provides methods to write InterOp metrics to a data stream.
    /// </summary>
    public class InterOpStreamWriter
    {
        /// <summary>
        /// Distortion metric version
        /// </summary>
        private const int DistortionVersion = 1;
        /// <summary>
        /// Ushort byte size
        /// </summary>
        private const byte UshortByteSize = 2; //bytes
        /// <summary>
        /// Float byte size
        /// </summary>
        private const byte FloatByteSize = 4; //bytes
        /// <summary>
        /// Int byte size
        /// </summary>
        private const byte UintByteSize = 4; //bytes
        /// <summary>
        /// Long byte size
        /// </summary>
        private const byte LongByteSize = 8; //bytes
        
        /// <summary>
        /// Convert a given data stream into two data streams
        /// </summary>
        /// <param name="fs">Data stream of run metrics</param>
        /// <param name="fs2030">2030 formatted quality metrics</param>
        /// <param name="fsByLane">Quality metric histograms collapsed by lane</param>
        public static void ConvertQualityMetrics(Stream fs, out Stream fs2030, out Stream fsByLane)
        {
            //Keep track of by-lane quality metrics
            var hashByLane = new Dictionary<int, Dictionary<int, uint[]>>();
            // A null input yields null for both outputs rather than empty streams, so callers must
            // null-check fs2030 and fsByLane.
            if (fs != null)
            {
                // Reads the whole source stream into memory, and the header written below depends
                // on its bin schema.
                QScoreMetricSet source = InterOpStreamReader.LoadQualityMetrics(fs, null);

                //Prepare 2030 quality metric stream
                fs2030 = new MemoryStream();
                //Prepare quality metric output stream, collapsed by lane
                fsByLane = new MemoryStream();

                //Write headers to both 2030 and by-lane quality metric output streams
                WriteQualityMetricsHeader(fs2030, 22, 2, source.QScoreBins);
                // The by-lane stream uses 206-byte records: 6 bytes of lane, tile and cycle plus
                // 50 uint counts (6 + 50 * 4 = 206).
                WriteQualityMetricsHeader(fsByLane, 206, 4, source.QScoreBins);

                // An empty source still produces both streams, each holding only its header.
                if(source.HasData)
                {
                    foreach (var metric in source.AllMetrics)
                    {
                        // Every per-tile record and every by-lane sum is keyed on these three
                        // values, truncated to ushort when written.
                        int laneKey = metric.Lane;
                        int tileKey = metric.Tile;
                        int cycleKey = metric.Cycle;
                        // Always 50 slots, indexed by q-score minus one, whether or not the source
                        // is binned, so the 2030 sums can use fixed thresholds.
                        uint[] metricHistForByTile = new uint[50];

                        //Add any values that are missing for by-lane quality metrics
                        if (!hashByLane.ContainsKey(laneKey))
                        {
                            // Lanes are created on first sight, so only lanes present in the
                            // source produce collapsed records.
                            hashByLane[laneKey] = new Dictionary<int, uint[]>();
                        }
                        if (!hashByLane[laneKey].ContainsKey(cycleKey))
                        {
                            // Cycles are summed across all tiles of a lane into this one array.
                            hashByLane[laneKey][cycleKey] = new uint[50]; //50 is the max binning setting for qscores, so we default to that
                        }

                        //Make sure we're not using binning to write uncollapsed data
                        if (!source.IsCompressed)
                        {
                            //For each QScore value, if not using qscore binning
                            for (int i = 0; i < 50; i++)
                            {
                                // Reads QScoreHist at indices 0 to 49, so an unbinned source
                                // histogram must hold at least 50 entries.
                                metricHistForByTile[i] = metric.QScoreHist[i];
                                hashByLane[laneKey][cycleKey][i] += metric.QScoreHist[i];
                            }
                        }
                        else
                        {
                            //For each QScore value, if using qscore binning
                            for (int i = 0; i < source.QScoreBins.Count; i++)
                            {
                                //If we're using qscore binning, remap qscore to output qscore value
                                metricHistForByTile[source.QScoreBins[i].Value - 1] = metric.QScoreHist[i];
                                // Bin values are one-based q-scores, so value 25 lands in slot 24;
                                // two bins sharing a value add their counts together into that
                                // slot.
                                hashByLane[laneKey][cycleKey][source.QScoreBins[i].Value - 1] += metric.QScoreHist[i];
                            }
                        }

                        //Write a 2030 quality metrics for the current tile
                        LogQualityMetrics2030(laneKey, tileKey, cycleKey, metricHistForByTile, fs2030, 22);
                    }
                }

                //Log quality metrics, collapsed and sorted by lane
                foreach (var lane in hashByLane.Keys)
                {
                    // Records follow dictionary enumeration order, not sorted lane or cycle
                    // numbers.
                    foreach (var cycle in hashByLane[lane].Keys)
                    {
                        // Tile is written as 0 in each collapsed record, marking it as a
                        // whole-lane sum.
                        LogQualityMetricsCollapsed(lane, cycle, hashByLane[lane][cycle], fsByLane, 206);
                    }
                }
            }
            else
            {
                fs2030 = null;
                fsByLane = null;
            }
        }

        /// <summary>
        /// Write the file header for a quality metrics stream
        /// </summary>
        /// <param name="fs">Quality metric data stream</param>
        /// <param name="recordLength">Length of each record, in bytes</param>
        /// <param name="originalVersion">Original version byte to use if binning is not used</param>
        /// <param name="qScoreBins">Binning schema [Optional]</param>
        public static void WriteQualityMetricsHeader(Stream fs, byte recordLength, byte originalVersion, List<QScoreBin> qScoreBins)
        {
            // The header must come first in an empty stream, because readers take the version byte
            // at offset 0.
            if (fs == null)
            {
                // Raised as ArgumentException rather than ArgumentNullException.
                throw new ArgumentException("Cannot write header for 2030 qmetrics, filestream is null");
            }
            // Rejects a stream that is not at offset 0, so this header cannot be appended after
            // records.
            if (fs.Position != 0)
            {
                throw new ArgumentException("Cannot write header for 2030 qmetrics, filestream has already been written to");
            }

            //Do not write number of bins, or bin data if quality score binning is turned off. Version 1 is set for qm2 files (assuming recordLength = 402)
            if (qScoreBins == null || qScoreBins.Count == 0)
            {
                // With no bins the header is just two bytes: version, then record length.
                fs.WriteByte(originalVersion); //Qmetrics.bin v1.4, Qmetrics.bin (2030 file) v2, Qmetrics.bin (colectJobMetrics.py) v4
                fs.WriteByte(recordLength);
                return;
            }
            else
            {
                // A binned header uses version 5, then the record length, a flag of 1, the bin
                // count, and three arrays of bin count bytes each.
                fs.WriteByte(5);
                fs.WriteByte(recordLength);
                fs.WriteByte(1);
                // The bin count is written as a single byte, so more than 255 bins would be
                // truncated.
                var numbins = qScoreBins.Count;
                fs.WriteByte((byte)numbins);

                // All lower bounds are written first, then all upper bounds, then all values;
                // readers depend on this grouped order rather than one triple per bin.
                for (int i = 0; i < numbins; ++i)
                {
                    fs.WriteByte(qScoreBins[i].Lower);
                }
                for (int i = 0; i < numbins; ++i)
                {
                    fs.WriteByte(qScoreBins[i].Upper);
                }
                for (int i = 0; i < numbins; ++i)
                {
                    fs.WriteByte(qScoreBins[i].Value);
                }
            }
        }

        /// <summary>
        /// Log quality metrics to a lane-sorted in-memory stream 
        /// </summary>
        /// <param name="lane">Flowcell lane</param>
        /// <param name="cycle">Flowcell lane</param>
        /// <param name="qScoreHistogram">QScore counts for given tile, lane, cycle</param>
        /// <param name="fs">Collapse qmetrics output stream</param>
        /// <param name="recordLength">Expected length of each record in the output stream</param>
        public static void LogQualityMetricsCollapsed(int lane, int cycle, uint[] qScoreHistogram, Stream fs, byte recordLength)
        {
            //Validate input
            if (fs == null)
            {
                // The tile field is written as 0 because the histogram is summed over every tile
                // in the lane.
                throw new ArgumentException("Cannot log by lane qmetrics, filestream is null");
            }

            // One spare byte is allocated but only recordLength bytes are written, so a 50-entry
            // histogram must fit within recordLength - 6 bytes.
            byte[] record2029 = new byte[recordLength + sizeof(byte)];

            //Lane
            Array.Copy(BitConverter.GetBytes((ushort)lane), 0, record2029, 0, 2);
            //Tile number
            Array.Copy(BitConverter.GetBytes((ushort)0), 0, record2029, 2, 2);
            //Cycle number
            Array.Copy(BitConverter.GetBytes((ushort)cycle), 0, record2029, 4, 2);
            //Q metrics histogram
            for (int i = 0; i < qScoreHistogram.Length; ++i)
            {
                // Each count sits at offset 6 + 4 * index; a 50-entry histogram ends exactly at
                // 206.
                Array.Copy(BitConverter.GetBytes(qScoreHistogram[i]), 0, record2029, 6 + i * UintByteSize, UintByteSize);
            }

            //Write the record to file
            fs.Write(record2029, 0, recordLength);
        }

        /// <summary>
        /// Log quality metrics for (lane, tile, cycle) in 2030 format
        /// </summary>
        /// <param name="lane">Metric's lane</param>
        /// <param name="tile">Metric's tile</param>
        /// <param name="cycle">Metric's cycle</param>
        /// <param name="qScoreHistogram">Q-Score histogram for metric</param>
        /// <param name="fs">Data stream to write to</param>
        /// <param name="recordLength">Expected length of each record in the output stream</param>
        public static void LogQualityMetrics2030(int lane, int tile, int cycle, uint[] qScoreHistogram, Stream fs, byte recordLength)
        {
            //Validate input
            if (fs == null)
            {
                // Only 22 bytes are written: 6 bytes of keys, three uint sums and a float median.
                throw new ArgumentException("Cannot log 2030 qmetrics, filestream is null");
            }

            //Initialization
            uint sumAllQscoreGe10 = 0;
            // The Ge10 sum is not filtered by the loop below, so it counts every base in the
            // histogram.
            uint sumAllQscoreGe20 = 0;
            // Slot i holds q-score i + 1, so q30 and above starts at index 29.
            uint sumAllQscoreGe30 = 0;

            /*
            * NOTE that qScoreHistogram 'bins' are hardcoded to be a max of 50 regardless of binning qmetrics
            * eg Q25 is at qScoreHistogram[24]
            * 
            * For this reason, some results are different between quality metrics 2029 and 2030
            */
            for (int i = 0; i < qScoreHistogram.Length; ++i)
            {
                // Added for every index with no threshold test, so this is the total count across
                // all q-scores.
                sumAllQscoreGe10 += qScoreHistogram[i];

                // With 50 slots, indices 19 to 49 count toward the q20 sum.
                if (i + 1 >= 20)       //Threshold q score >= 20, actual q score is i + 1
                {
                    sumAllQscoreGe20 += qScoreHistogram[i];
                }

                // Indices 29 to 49 count toward the q30 sum.
                if (i + 1 >= 30)  //Threshold q score >= 30, actual q score is i + 1
                {
                    sumAllQscoreGe30 += qScoreHistogram[i];
                }
            }

            //Calculate the median score of the current qscore histogram
            var dummyMetric = new QScoreMetric(0, 0, 0, 50) {QScoreHist = qScoreHistogram};
            // The median comes from QScoreMetric, and the histogram is passed in with a size of 50
            // to match the fixed layout.
            float average = dummyMetric.GetMedianScore(null);

            //Construct metric stream
            byte[] record = new byte[recordLength + sizeof(byte)];

            //Lane
            Array.Copy(BitConverter.GetBytes((ushort)lane), 0, record, 0, UshortByteSize);
            //Tile number
            Array.Copy(BitConverter.GetBytes((ushort)tile), 0, record, 2, UshortByteSize);
            //Cycle number
            Array.Copy(BitConverter.GetBytes((ushort)cycle), 0, record, 4, UshortByteSize);

            // Pf read 1 values
            Array.Copy(BitConverter.GetBytes(sumAllQscoreGe20), 0, record, 6, UintByteSize);
            // Stored order is q20, q30, all, then median, which differs from the order the sums
            // are computed in.
            Array.Copy(BitConverter.GetBytes(sumAllQscoreGe30), 0, record, 10, UintByteSize);
            // Offsets 6, 10, 14 and 18 each advance by 4 bytes.
            Array.Copy(BitConverter.GetBytes(sumAllQscoreGe10), 0, record, 14, UintByteSize);
            // The float median occupies the last 4 bytes, ending at offset 22.
            Array.Copy(BitConverter.GetBytes(average), 0, record, 18, UintByteSize);

            //Write to stream
            fs.Write(record, 0, recordLength);
        }

        /// <summary>
        /// Calculate the color matrix for a tile and
        /// write the color matrix to the ColorMatrixOut stream.
        /// 
        /// Input file: ColorMatrixOut.bin
        /// </summary>
        public static void LogColorMatrixMetrics(Stream stream, bool writeHeader, int lane, int tile, int cycle, float[] colorMatrix)
        {
            // The element count is stored as a byte in the header, so a matrix above 255 elements
            // would wrap.
            byte elementsInColorMatrix = (byte)colorMatrix.Length;
            // For example, a 16-element matrix gives 6 + 16 * 4 = 70 bytes per record.
            ushort recordSize = (ushort)(3 * UshortByteSize + elementsInColorMatrix * FloatByteSize);

            // The record layout is lane, tile and cycle as ushorts, followed by the float matrix
            // elements.
            byte[] record = new byte[recordSize];
            int recordIndex = 0;

            Array.Copy(BitConverter.GetBytes((ushort)lane), 0, record, 0, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)tile), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)cycle), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            foreach (var matrixValue in colorMatrix)
            {
                var finalValue = (float)matrixValue;
                Array.Copy(BitConverter.GetBytes(finalValue), 0, record, recordIndex, FloatByteSize);
                recordIndex += FloatByteSize;
            }

            // leaveOpen is true so the caller's stream remains usable for later records.
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                // The header is version 1, the element count, and the record size as a ushort; it
                // should only be written before the first record.
                if (writeHeader)
                {
                    writer.Write((byte)1);
                    writer.Write(elementsInColorMatrix);
                    // Writes the low two bytes of the ushort's byte array.
                    writer.Write(BitConverter.GetBytes(recordSize), 0, UshortByteSize);
                }
                writer.Write(record, 0, recordSize);
            }
        }

        /// <summary>
        /// Calculate the corrected intensity for a tile
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="writeHeader">Write run header with file version and record length</param>
        /// <param name="lane"></param>
        /// <param name="tile"></param>
        /// <param name="cycle"></param>
        /// <param name="averageCycleIntensity"></param>
        /// <param name="correctedIntAll"></param>
        /// <param name="correctedIntCalled"></param>
        /// <param name="calledCounts"></param>
        /// <param name="signalToNoise"></param>
        public static void LogCorrectedIntMetrics(Stream stream, bool writeHeader, int lane, int tile, int cycle, ushort averageCycleIntensity, ushort[] correctedIntAll, ushort[] correctedIntCalled, uint[] calledCounts, float signalToNoise)
        {
            // 34 bytes equals 6 bytes of keys, 4 ushorts and 5 uints (6 + 8 + 20).
            byte[] record = new byte[34];
            // This is a byte index, so the arrays must keep the total within 34; larger arrays
            // overflow the record.
            byte recordIndex = 0;

            Array.Copy(BitConverter.GetBytes((ushort)lane), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)tile), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)cycle), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;

            // Only the called intensities are stored in this record.
            foreach (var value in correctedIntCalled)
            {
                Array.Copy(BitConverter.GetBytes(value), 0, record, recordIndex, UshortByteSize);
                recordIndex += UshortByteSize;
            }

            // calledCounts fills 20 bytes when it has 5 entries, ending at offset 34.
            foreach (var value in calledCounts)
            {
                Array.Copy(BitConverter.GetBytes(value), 0, record, recordIndex, UintByteSize);
                recordIndex += UintByteSize;
            }

            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                if (writeHeader)
                {
                    // Version 3 with a fixed record length of 34.
                    writer.Write((byte)3);
                    writer.Write((byte)34);
                }
                writer.Write(record, 0, 34);
            }
        }

        /// <summary>
        /// Log distortion/decay metrics for a tile t
        /// </summary>
        /// <param name="stream">Data stream to write to</param>
        /// <param name="writeHeader">Write run header with file version and record length</param>
        /// <param name="xValues">x values for the distortion curve</param>
        /// <param name="yValues">y values for the distortion curve</param>
        /// <param name="type">Type of curve being added</param>
        /// <param name="camera">Camera where data was taken</param>
        /// <param name="channel">Dye channel metric is being computed from</param>
        public static void LogDistortionCurve(Stream stream, bool writeHeader, float[] xValues, float[] yValues, int type, int camera, int channel)
        {
            // The record stores X values then Y values, so both arrays must be the same length.
            if (xValues.Length != yValues.Length)
            {
                throw new Exception("X and Y value arrays must be same length!");
            }
            // For example, 10 points give 4 * 10 + 4 * 10 + 4 = 84 bytes.
            int record_size = (FloatByteSize * yValues.Length + FloatByteSize * xValues.Length + 2 * UshortByteSize);

            byte[] record = new byte[record_size];
            int recordIndex = 0;

            // The first two bytes hold the camera and channel truncated to bytes, followed by the
            // type as a ushort.
            record[0] = (byte)camera;
            ++recordIndex; //1 byte
            record[1] = (byte)channel;
            ++recordIndex;
            Array.Copy(BitConverter.GetBytes((ushort)type), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;

            foreach (var value in xValues)
            {
                var finalValue = (float)value;
                Array.Copy(BitConverter.GetBytes(finalValue), 0, record, recordIndex, FloatByteSize);
                recordIndex += FloatByteSize;
            }
            foreach (var value in yValues)
            {
                var finalValue = (float)value;
                Array.Copy(BitConverter.GetBytes(finalValue), 0, record, recordIndex, FloatByteSize);
                recordIndex += FloatByteSize;
            }

            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                if (writeHeader)
                {
                    // Unlike the other headers, this writes the record size and both counts as
                    // 4-byte ints.
                    writer.Write((byte)DistortionVersion);
                    writer.Write(BitConverter.GetBytes(record_size));
                    writer.Write(BitConverter.GetBytes(xValues.Length));
                    writer.Write(BitConverter.GetBytes(yValues.Length));
                }

                // Each call writes one curve record after the optional header.
                writer.Write(record, 0, record_size);
            }
        }

        /// <summary>
        /// Calculate and write the error rate for a tile
        /// </summary>
        /// <param name="stream">Write to stream</param>
        /// <param name="writeHeader">Write run header with file version and record length</param>
        /// <param name="lane"></param>
        /// <param name="tile"></param>
        /// <param name="cycle"></param>
        /// <param name="errorRate"></param>
        /// <param name="readErrorCount"></param>
        public static void LogErrorMetrics(Stream stream, bool writeHeader, int lane, int tile, int cycle, float errorRate, uint[] readErrorCount)
        {
            // 30 bytes equals 6 bytes of keys, a 4-byte rate and 5 uint counts (6 + 4 + 20).
            byte[] record = new byte[30];
            byte recordIndex = 0;

            Array.Copy(BitConverter.GetBytes((ushort)lane), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)tile), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)cycle), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            // The error rate comes immediately after the keys at offset 6.
            Array.Copy(BitConverter.GetBytes(errorRate), 0, record, recordIndex, FloatByteSize);
            recordIndex += FloatByteSize;

            // readErrorCount must hold at most 5 entries to fit inside 30 bytes.
            foreach (var value in readErrorCount)
            {
                Array.Copy(BitConverter.GetBytes(value), 0, record, recordIndex, UintByteSize);
                recordIndex += UintByteSize;
            }

           
            // The stream is left open for the caller.
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                if (writeHeader)
                {
                    // Version 3 with a record length of 30.
                    writer.Write((byte)3);
                    writer.Write((byte)30);
                }
                writer.Write(record, 0, 30);
            }
        }

        /// <summary>
        /// Calculate the extraction values for a tile
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="writeHeader">Write run header with file version and record length</param>
        /// <param name="lane"></param>
        /// <param name="tile"></param>
        /// <param name="cycle"></param>
        /// <param name="focusValue"></param>
        /// <param name="averageIntensity"></param>
        /// <param name="timestamp"></param>
        public static void LogExtractionMetrics(Stream stream, bool writeHeader, int lane, int tile, int cycle, float[] focusValue, ushort[] averageIntensity, DateTime timestamp)
        {
            // 38 bytes equals 6 bytes of keys, 4 floats, 4 ushorts and an 8-byte time (6 + 16 + 8
            // + 8).
            byte[] record = new byte[38];
            byte recordIndex = 0;

            // recordIndex is a byte, which is enough for a 38-byte record.
            Array.Copy(BitConverter.GetBytes((ushort)lane), 0, record, 0, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)tile), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)cycle), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;

            foreach (var fv in focusValue)
            {
                var finalValue = (float)fv;
                Array.Copy(BitConverter.GetBytes(finalValue), 0, record, recordIndex, FloatByteSize);
                recordIndex += FloatByteSize;
            }

            // Resetting to offset 22 keeps the intensity block fixed even if fewer than 4 focus
            // values were given.
            recordIndex = 4 * FloatByteSize + 3 * UshortByteSize;
            foreach (var value in averageIntensity)
            {
                Array.Copy(BitConverter.GetBytes(value), 0, record, recordIndex, UshortByteSize);
                recordIndex += UshortByteSize;
            }

            // The time field sits at offset 30 regardless of how many intensities were written.
            recordIndex = 7 * UshortByteSize + 4 * FloatByteSize;
            // DateTime.ToBinary keeps the Kind, so the reader should restore it with FromBinary.
            Array.Copy(BitConverter.GetBytes(timestamp.ToBinary()), 0, record, recordIndex, LongByteSize);

            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                if (writeHeader)
                {
                    // Version 2 with a record length of 38.
                    writer.Write((byte)2);
                    writer.Write((byte)38);
                }
                writer.Write(record, 0, 38);
            }
        }

        /// <summary>
        /// Log FWHM grid metrics for a tile
        /// </summary>
        /// <param name="stream">Write to stream</param>
        /// <param name="writeHeader">Write run header with file version and record length</param>
        /// <param name="lane"></param>
        /// <param name="tile"></param>
        /// <param name="cycle"></param>
        /// <param name="numberOfGridsX"></param>
        /// <param name="numberOfGridsY"></param>
        /// <param name="fwhm"></param>
        public static void LogFwhmGridMetrics(Stream stream, bool writeHeader, int lane, int tile, int cycle, byte numberOfGridsX, byte numberOfGridsY, float[][] fwhm)
        {
            // The channel count is the number of outer arrays, and it is stored in the header as a
            // byte.
            var numberOfChannels = (byte)fwhm.Length;
            // For example, 4 channels on a 3x3 grid give 6 + 4 * 4 * 9 = 150 bytes; the size must
            // fit in a ushort.
            var recordSize = (ushort)((3 * UshortByteSize) + (FloatByteSize * numberOfChannels * numberOfGridsX * numberOfGridsY));

            var record = new byte[recordSize];
            var recordIndex = 0;

            Array.Copy(BitConverter.GetBytes((ushort)lane), 0, record, 0, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)tile), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)cycle), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;

            // Channels are written in order, each channel's grid values written in its own order;
            // each inner array must hold X*Y values.
            for (int c = 0; c < numberOfChannels; ++c)
            {
                foreach (var value in fwhm[c])
                {
                    Array.Copy(BitConverter.GetBytes(value), 0, record, recordIndex, FloatByteSize);
                    recordIndex += FloatByteSize;
                }
            }

            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                if (writeHeader)
                {
                    // The header is the version, the grid X and Y sizes, the channel count, and
                    // the record size as a ushort.
                    writer.Write((byte)1);
                    writer.Write(numberOfGridsX);
                    writer.Write(numberOfGridsY);
                    writer.Write(numberOfChannels);
                    writer.Write(BitConverter.GetBytes(recordSize), 0, UshortByteSize);
                }
                writer.Write(record, 0, recordSize);
            }
        }

        /// <summary>
        /// Calculate the min and max countrast of a tile
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="writeHeader">Write run header with file version and record length</param>
        /// <param name="lane"></param>
        /// <param name="tile"></param>
        /// <param name="cycle"></param>
        /// <param name="numberOfChannels"></param>
        /// <param name="minContrast"></param>
        /// <param name="maxContrast"></param>
        public static void LogImageMetrics(Stream stream, bool writeHeader, int lane, int tile, int cycle, byte numberOfChannels, ushort[] minContrast, ushort[] maxContrast)
        {
            // For example, 4 channels give 2 * (3 + 8) = 22 bytes; the byte size caps this at 126
            // channels.
            byte recordSize = (byte)(2 * (3 + 2 * numberOfChannels));

            byte[] record = new byte[recordSize];
            byte recordIndex = 0;

            Array.Copy(BitConverter.GetBytes((ushort)lane), 0, record, 0, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)tile), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)cycle), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;

            // All minimum values come first, then all maximum values; each array needs
            // numberOfChannels entries.
            foreach (var value in minContrast)
            {
                Array.Copy(BitConverter.GetBytes(value), 0, record, recordIndex, UshortByteSize);
                recordIndex += UshortByteSize;
            }

            foreach (var value in maxContrast)
            {
                Array.Copy(BitConverter.GetBytes(value), 0, record, recordIndex, UshortByteSize);
                recordIndex += UshortByteSize;
            }

            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                if (writeHeader)
                {
                    // Version 2 followed by the byte record size and the channel count.
                    writer.Write((byte)2);
                    writer.Write(recordSize);
                    writer.Write(numberOfChannels);
                }
                writer.Write(record, 0, recordSize);
            }
        }

        /// <summary>
        /// Calculate and write the index values for a tile.
        /// Index values are unique numbers assigned to a tile that
        /// identify the sample on that tile.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="writeHeader">Write run header with file version and record length</param>
        /// <param name="lane"></param>
        /// <param name="tile"></param>
        /// <param name="read"></param>
        /// <param name="indexes"></param>
        public static void LogIndexMetrics(Stream stream, bool writeHeader, int lane, int tile, int read, Dictionary<string, IndexInfo> indexes)
        {
            // UTF8Encoding without a BOM, so GetBytes writes no preamble.
            UTF8Encoding utf8 = new UTF8Encoding();
            // The header is a version byte only, because records here have variable length.
            if (writeHeader)
            {
                stream.WriteByte(1);
            }

            // One record is written per index key, and an empty dictionary writes nothing beyond
            // the header.
            foreach (var kvIndex in indexes)
            {
                stream.Write(BitConverter.GetBytes((ushort)lane), 0, UshortByteSize);
                stream.Write(BitConverter.GetBytes((ushort)tile), 0, UshortByteSize);
                stream.Write(BitConverter.GetBytes((ushort)read), 0, UshortByteSize);

                // Each string is prefixed by its UTF-8 byte length as a ushort, not by its
                // character count.
                var indexBytes = utf8.GetBytes(kvIndex.Key);
                stream.Write(BitConverter.GetBytes((ushort)indexBytes.Length), 0, UshortByteSize);
                stream.Write(indexBytes, 0, indexBytes.Length);

                var countIndex1 = kvIndex.Value.Count;
                // The count is written as 4 bytes, matching the uint size used elsewhere in this
                // record.
                stream.Write(BitConverter.GetBytes(countIndex1), 0, UintByteSize);

                // A null sample id or project is written as a zero-length string.
                var sampleIdBytes = utf8.GetBytes(kvIndex.Value.SampleId ?? "");
                stream.Write(BitConverter.GetBytes((ushort)sampleIdBytes.Length), 0, UshortByteSize);
                stream.Write(sampleIdBytes, 0, sampleIdBytes.Length);

                var sampleProjectBytes = utf8.GetBytes(kvIndex.Value.SampleProject ?? "");
                stream.Write(BitConverter.GetBytes((ushort)sampleProjectBytes.Length), 0, UshortByteSize);
                stream.Write(sampleProjectBytes, 0, sampleProjectBytes.Length);
            }
        }

        /// <summary>
        /// Calculate the overall cluster density over the entire tile, pass-filter clusters and pass-filter cluster count
        /// </summary>
        /// <param name="stream">Write to stream</param>
        /// <param name="writeHeader">Write run header with file version and record length</param>
        /// <param name="lane">Lane identifier</param>
        /// <param name="tile">Tile identifier</param>
        /// <param name="clusterCount">Individual raw cluster counts organized with the coordinate streams of clusterPerAreaX and clusterPerAreaY</param>
        /// <param name="pfClusterCount">Individual pass-filter cluster counts organized with the  coordinate streams of clusterPerAreaX and clusterPerAreaY</param>
        /// <param name="locsAreaInMm"></param>
        public static void LogPfGridMetrics(Stream stream, bool writeHeader, int lane, int tile, uint[,] clusterCount, uint[,] pfClusterCount, float locsAreaInMm)
        {
            // Both grids are written, so for a 2x2 grid the size is 4 + 4 * 2 * 4 = 36 bytes.
            ushort recordSize = (ushort)(2 * UshortByteSize + clusterCount.Length * 2 * UintByteSize);

            byte[] record = new byte[recordSize];
            int recordIndex = 0;

            Array.Copy(BitConverter.GetBytes((ushort)lane), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)tile), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;

            // Rows are outer and columns inner, so values are laid out row-major.
            for (var x = 0; x < clusterCount.GetLength(0); x++)
            {
                for (var y = 0; y < clusterCount.GetLength(1); y++)
                {
                    Array.Copy(BitConverter.GetBytes(clusterCount[x, y]), 0, record, recordIndex, UintByteSize);
                    recordIndex += UintByteSize;
                }
            }
            // The PF grid is looped with clusterCount's dimensions, so both grids must have the
            // same shape.
            for (int x = 0; x < clusterCount.GetLength(0); x++)
            {
                for (var y = 0; y < clusterCount.GetLength(1); y++)
                {
                    Array.Copy(BitConverter.GetBytes(pfClusterCount[x, y]), 0, record, recordIndex, UintByteSize);
                    recordIndex += UintByteSize;
                }
            }

            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                if (writeHeader)
                {
                    // The header holds the version, the record size, both grid dimensions and the
                    // locs area as a float.
                    writer.Write((byte)1);
                    writer.Write(BitConverter.GetBytes(recordSize), 0, UshortByteSize);
                    writer.Write(BitConverter.GetBytes((ushort)clusterCount.GetLength(0)), 0, UshortByteSize);
                    writer.Write(BitConverter.GetBytes((ushort)clusterCount.GetLength(1)), 0, UshortByteSize);
                    writer.Write(BitConverter.GetBytes(locsAreaInMm), 0, FloatByteSize);
                }
                writer.Write(record, 0, recordSize);
            }
        }

        /// <summary>
        /// Calculate the phasing and prephasing rates for a tile from the phasing
        /// components of the tile.
        /// </summary>
        /// <param name="stream">Write to stream</param>
        /// <param name="writeHeader">Write run header with file version and record length</param>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <param name="cycle">Cycle number</param>
        /// <param name="phasing"></param>
        /// <param name="prephasing"></param>
        public static void LogEmpiricalPhasingMetrics(Stream stream, bool writeHeader, int lane, int tile, int cycle, float phasing, float prephasing)
        {
            // 14 bytes equals 6 bytes of keys and 2 floats.
            byte[] record = new byte[14];
            int recordIndex = 0;

            Array.Copy(BitConverter.GetBytes((ushort)lane), 0, record, 0, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)tile), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)cycle), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes(phasing), 0, record, recordIndex, FloatByteSize);
            recordIndex += FloatByteSize;
            Array.Copy(BitConverter.GetBytes(prephasing), 0, record, recordIndex, FloatByteSize);

            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                if (writeHeader)
                {
                    // Version 1 with a record length of 14.
                    writer.Write((byte)1);
                    writer.Write((byte)14);
                }
                writer.Write(record, 0, 14);
            }
        }

        /// <summary>
        /// Write Q-Score histogram, which is the number of the number of bases at q-score from 0-49.
        /// 
        /// Optionally, you can write Qscore-binned histogram, in which the number of bases are counted for each specified bin range 
        /// (e.g., 8 value pairs of lower/upper ranges), assigning a numeric value to that range and 
        /// remapping all q-scores to this set of values.
        /// </summary>
        /// <param name="stream">Write to stream</param>
        /// <param name="writeHeader">Write run header with file version and record length</param>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <param name="cycle">Cycle number</param>
        /// <param name="qScoreHistogram">Q-Score histogram (contains counts of q0-q49 for the specified lane, tile and cycle)</param>
        /// <param name="qScoreBinning">Q-Score binning, in which histogram values are binned according to the bin range in qScoreBinLowerBoundaries and qScoreBinUpperBoundaries.  In addition, Q-scores are remapped to qScoreBinRemappedQScores</param>
        /// <param name="qScoreBinNumber">Total number of Q-score bins.  Corresponds to the number of elements in the qScoreBinLowerBoundaries, qScoreBinUpperBoundaries and qScoreBinRemappedQScores parameters</param>
        /// <param name="qScoreBinLowerBoundaries">Lower bin ranges (e.g., X-Y)</param>
        /// <param name="qScoreBinUpperBoundaries">Upper bin ranges (e.g., X-Y)</param>
        /// <param name="qScoreBinRemappedQScores">New values used to remap qscores</param>
        public static void LogQualityMetrics(Stream stream, bool writeHeader, int lane, int tile, int cycle, uint[] qScoreHistogram, 
            bool qScoreBinning, byte qScoreBinNumber, byte[] qScoreBinLowerBoundaries, 
            byte[] qScoreBinUpperBoundaries, byte[] qScoreBinRemappedQScores)
        {
            //Do not write actual q0, q1 assigned values if quality score binning is turned off.
            int numValues = qScoreBinning ? qScoreBinRemappedQScores.Length : qScoreHistogram.Length;

            // For example, 50 unbinned values give 6 + 200 = 206 bytes; above 62 values the byte
            // size wraps.
            byte recordSize = (byte)(3 * UshortByteSize + numValues * UintByteSize);

            byte[] record = new byte[recordSize];
            int recordIndex = 0;

            Array.Copy(BitConverter.GetBytes((ushort)lane), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)tile), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)cycle), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;

            // When binning is on, one count is written per remapped q-score.
            if (qScoreBinning) //write qualityscores remapped for the first 8 columns only
            {
                //Write qualityscore remapped
                foreach (var qScoreRemapped in qScoreBinRemappedQScores)
                {
                    //Q0 counts are equal to histogram[0], Q1 counts = histogram[1],...
                    Array.Copy(BitConverter.GetBytes(qScoreHistogram[qScoreRemapped - 1]), 0, record, recordIndex, UintByteSize);
                    // The count is read at index value minus one, so every remapped value must be
                    // between 1 and the histogram length.
                    recordIndex += UintByteSize;
                }
            }
            else
            {
                // When binning is off, every histogram entry is written in order.
                foreach (var value in qScoreHistogram)
                {
                    Array.Copy(BitConverter.GetBytes(value), 0, record, recordIndex, UintByteSize);
                    recordIndex += UintByteSize;
                }
            }

            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                if (writeHeader)
                {
                    // Version 6; the flag byte after the record size tells readers whether bin
                    // arrays follow.
                    writer.Write((byte)6);
                    writer.Write(recordSize);
                    writer.Write(qScoreBinning ? (byte)1 : (byte)0); //bins used 1 or 0

                    if (qScoreBinning)
                    {
                        // qScoreBinNumber is written as given, and the three arrays below are
                        // written at their own lengths, so all four must agree.
                        writer.Write(qScoreBinNumber);

                        foreach (var lower in qScoreBinLowerBoundaries)
                        {
                            writer.Write(lower);
                        }
                        foreach (var upper in qScoreBinUpperBoundaries)
                        {
                            writer.Write(upper);
                        }
                        foreach (var qScore in qScoreBinRemappedQScores)
                        {
                            writer.Write(qScore);
                        }
                    }
                }
                writer.Write(record, 0, recordSize);
            }
        }

        /// <summary>
        /// Log registration metrics
        /// </summary>
        /// <param name="stream">Write to stream</param>
        /// <param name="writeHeader">Write run header with file version and record length</param>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <param name="cycle">Cycle number</param>
        /// <param name="numberOfChannels">Number of channel</param>
        /// <param name="numberOfRegions">Number of regions</param>
        /// <param name="subTileOffsets">?</param>
        /// <param name="affineTransform">?</param>
        public static void LogRegistrationMetrics(Stream stream, bool writeHeader, int lane, int tile, int cycle, byte numberOfChannels, byte numberOfRegions, float[][] subTileOffsets, float[][] affineTransform)
        {
            // 6 bytes of keys plus, for each channel, 4 bytes per offset and per transform value;
            // every channel uses channel 0's lengths.
            ushort recordSize = (ushort)(6 + 4 * numberOfChannels * (subTileOffsets[0].Length + affineTransform[0].Length));

            byte[] record = new byte[recordSize];
            int recordIndex = 0;

            Array.Copy(BitConverter.GetBytes((ushort)lane), 0, record, 0, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)tile), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)cycle), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            // For each channel, its offsets are written first, then its transform.
            for (int ch = 0; ch < numberOfChannels; ch++)
            {
                foreach (var value in subTileOffsets[ch])
                {
                    Array.Copy(BitConverter.GetBytes(value), 0, record, recordIndex, FloatByteSize);
                    recordIndex += FloatByteSize;
                }
                foreach (var value in affineTransform[ch])
                {
                    Array.Copy(BitConverter.GetBytes(value), 0, record, recordIndex, FloatByteSize);
                    recordIndex += FloatByteSize;
                }
            }

            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                if (writeHeader)
                {
                    // numberOfRegions appears only in the header and does not affect the record
                    // size.
                    writer.Write((byte)1);
                    writer.Write(BitConverter.GetBytes(recordSize), 0, UshortByteSize);
                    writer.Write(numberOfChannels);
                    writer.Write(numberOfRegions);
                }
                writer.Write(record, 0, recordSize);
            }
        }

        /// <summary>
        /// Log tile metrics. Does not apply to instrument version prior to NextSeq (1.3).
        /// </summary>
        /// <param name="stream">Write to stream</param>
        /// <param name="writeHeader">Write run header with file version and record length</param>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <param name="metric">Metric to write</param>
        /// <param name="value">Value of metric</param>
        /// <param name="read">If the metric value has a read number associated with it (e.g. Density),
        /// specifies the read.  if -1 is passed, the read is ignored.</param>
        public static void LogTileMetrics(Stream stream, bool writeHeader, int lane, int tile, TileMetricsType metric, float value, int read)
        {
            // The code is the enum value, shifted by read below and stored as a ushort.
            int rtv = (int)metric;

            if (metric == TileMetricsType.ClusterDensity) //Scale up metrics for each read
            {
                // Density codes step by 2 per read, so read 2 adds 2; read numbered 0 or -1 would
                // subtract from the code.
                rtv += (read - 1) * 2;
            }
            else if (metric == TileMetricsType.ClusterDensityPf)
            {
                // Shares the same step of 2 per read as cluster density.
                rtv += (read - 1) * 2;
            }

            // Percent aligned codes step by 1 per read.
            if (metric == TileMetricsType.PercentAligned) //Scale up metrics for each read
            {
                rtv += (read - 1);
            }

            // 10 bytes: lane, tile, code and the float value.
            byte[] record = new byte[3 * UshortByteSize + FloatByteSize];
            byte recordIndex = 0;

            Array.Copy(BitConverter.GetBytes((ushort)lane), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)tile), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes((ushort)rtv), 0, record, recordIndex, UshortByteSize);
            recordIndex += UshortByteSize;
            Array.Copy(BitConverter.GetBytes(value), 0, record, recordIndex, FloatByteSize);

            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                if (writeHeader)
                {
                    // Version 2 with a record length of 10.
                    writer.Write((byte)2);
                    writer.Write((byte)10);
                }
                writer.Write(record, 0, 10);
            }
        }
    }
}

/*
 * Builds the imaging table: one row per lane/tile/cycle key, merged from every metric set of a
 * run, while a caller-supplied bool array, indexed by ImagingTableColumnOrder, records which
 * columns got data. GetImagingTable walks the extraction, image, error, q-score,
 * corrected-intensity, empirical-phasing, registration and color-matrix sets in that order. The
 * first set holding a key creates its row through NewTableEntry, and later sets add their fields
 * to that row. NewTableEntry fills the tile layout, the read and the per-tile values, and marks
 * those columns itself. Flags are only ever set to true here, never cleared, so the caller
 * supplies the starting state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InterOp.Logic.Metrics;
using InterOp.Model;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;

namespace InterOp.Logic
{
    /// <summary>
    /// Class to produce the imagining table from the metrics
    /// </summary>
    public static class ImagingLogic
    {
        /// <summary>
        /// Action for error handling
        /// </summary>
        public static Action<string> ErrorMsghandler { get; set; }

        /// <summary>
        /// Logic for creating a new table entry for providing consistency among the imaging metrics
        /// </summary>
        /// <param name="runData">Current run</param>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <param name="cycle">Cycle number</param>
        /// <param name="filledColumns">Array of columns that are to be filled from the metric</param>
        /// <returns>The current table entry</returns>
        private static TableEntry NewTableEntry(RunMetrics runData, int lane, int tile, int cycle, bool[] filledColumns)
        {
            // Tile metrics are per lane and tile, not per cycle, so every cycle row of a tile
            // repeats the same density, count and per-read values.
            var tileMetrics = runData.TileMetricData.GetMetric(lane, tile);
            // Per-read tile values below are looked up by this read number; the guard in
            // GetImagingTable keeps the cycle within the run's total cycles before this call.
            int read = runData.GetReadByCycle(cycle).Number;
            TableEntry c = new TableEntry(lane, tile, cycle)
            {
                Swath = TileLogic.GetSwath(tile, runData.Run.Flowcell.TileNamingMethod),
                Section = TileLogic.GetSection(tile, runData.Run.Flowcell.TileNamingMethod),
                Surface = TileLogic.GetSurface(tile, runData.Run.Flowcell.TileNamingMethod),
                TileNumber = TileLogic.GetTileNumber(tile),
                Read = read
            };
            // With no tile metric, none of the fields below is set and none of their columns is
            // marked by this row.
            if (tileMetrics != null)
            {
                if (!(Single.IsNaN(tileMetrics.ClusterDensity)))
                {
                    filledColumns[(int)ImagingTableColumnOrder.DensityKPermm2] = true;
                    // Density is shown in thousands rounded to one decimal, e.g. 153456 becomes
                    // 153.5.
                    c.DensityKPermm2 = (float)Math.Round(tileMetrics.ClusterDensity / 1000.0, 1);
                }
                if (!(Single.IsNaN(tileMetrics.ClusterDensityPf)))
                {
                    filledColumns[(int)ImagingTableColumnOrder.DensityPfKPermm2] = true;
                    c.DensityPfKPermm2 = (float)Math.Round(tileMetrics.ClusterDensityPf / 1000.0, 1);
                }
                if (!(Single.IsNaN(tileMetrics.ClusterCount)))
                {
                    filledColumns[(int)ImagingTableColumnOrder.ClusterCountK] = true;
                    c.ClusterCountK = (float)Math.Round(tileMetrics.ClusterCount / 1000.0, 1);
                }
                if (!(Single.IsNaN(tileMetrics.ClusterCountPf)))
                {
                    filledColumns[(int)ImagingTableColumnOrder.ClusterCountPfK] = true;
                    // Percent pass filter is the PF count over the total count, e.g. 800 of 1000
                    // gives 80.0; both columns are marked by the PF check alone.
                    filledColumns[(int)ImagingTableColumnOrder.PercentPassFilter] = true;
                    c.ClusterCountPfK = (float) Math.Round(tileMetrics.ClusterCountPf / 1000.0, 1);
                    c.PercentPassFilter = (float)Math.Round(100.0 * tileMetrics.ClusterCountPf / tileMetrics.ClusterCount, 1);
                }
                if (tileMetrics.PercentAligned.ContainsKey(read))
                {
                    filledColumns[(int)ImagingTableColumnOrder.PercentAligned] = true;
                    c.PercentAligned = (float)Math.Round(tileMetrics.PercentAligned[read], 1);
                }
                else
                {
                    // A missing read gets float.MinValue as a marker value and leaves the column
                    // unmarked by this row; another row may still mark it.
                    c.PercentAligned = float.MinValue;
                }
                if (tileMetrics.PercentPrephasing.ContainsKey(read))
                {
                    filledColumns[(int)ImagingTableColumnOrder.PercentPrephasing] = true;
                    // Phasing values keep three decimals, against one for the other tile values.
                    c.PercentPrephasing = (float)Math.Round(tileMetrics.PercentPrephasing[read], 3);
                }
                else
                {
                    c.PercentPrephasing = float.MinValue;
                }
                if (tileMetrics.PercentPhasing.ContainsKey(read))
                {
                    filledColumns[(int)ImagingTableColumnOrder.PercentPhasing] = true;
                    c.PercentPhasing = (float)Math.Round(tileMetrics.PercentPhasing[read], 3);
                }
            }

            return c;
        }

        /// <summary>
        /// Function to produce the tabular entries for the imaging page
        /// </summary>
        /// <param name="runData">Run of interest</param>
        /// <param name="filledColumns">Array of columns that are to be filled from the metric</param>
        /// <returns>List of table entries that are created determined on runinfo</returns>
        public static IEnumerable<TableEntry> GetImagingTable(RunMetrics runData, bool[] filledColumns)
        {
            // Rows are keyed by the long key each metric set yields; a key shared across sets
            // merges into one row.
            Dictionary<long, TableEntry> dicEntries = new Dictionary<long, TableEntry>();
            bool imageIsPresent = false;
            bool errorIsPresent = false;
            bool extractionIsPresent = false;
            bool correctedIntensityIsPresent = false;
            bool qScoreDataIsPresent = false;
            bool empiricalIsPresent = false;
            bool registrationIsPresent = false;
            bool colorMatrixIsPresent = false;


            // Stops before building anything if any metric cycle lies past the run's total cycles,
            // so later read lookups by cycle stay within the run's reads.
            if (runData.GetMaxCycle(MetricType.Any) > runData.TotalCycles)
            {
                throw new Exception("Cycle " + runData.GetMaxCycle(MetricType.Any) + " does not belong to any read. Please check RunInfo.xml");
            }

            // Extraction runs first and assigns rows by indexer, so each of its keys gets a fresh
            // row; the later loops only add a row for a key not yet present.
            foreach (var key in runData.ExtractionData.AllKeys)
            {
                var metric = runData.ExtractionData.GetMetric(key);
                TableEntry newEntry = NewTableEntry(runData, metric.Lane, metric.Tile, metric.Cycle, filledColumns);
                extractionIsPresent = true;
                newEntry.Time = metric.Time;
                newEntry.P90 = metric.Intensities;
                // Focus scores are rounded per channel to two decimals.
                newEntry.Fwhm = metric.FocusScores.Select(t => (float) Math.Round(t, 2)).ToArray();
                dicEntries[key] = newEntry;
            }
            foreach (var key in runData.ImageData.AllKeys)
            {
                imageIsPresent = true;
                var metric = runData.ImageData.GetMetric(key);
                if (!dicEntries.ContainsKey(key))
                {
                    dicEntries.Add(key, NewTableEntry(runData, metric.Lane, metric.Tile, metric.Cycle, filledColumns));
                }
                dicEntries[key].MinimumContrast = metric.MinContrast;
                dicEntries[key].MaximumContrast = metric.MaxContrast;
            }
            foreach (var key in runData.ErrorData.AllKeys)
            {
                errorIsPresent = true;
                var metric = runData.ErrorData.GetMetric(key);
                if (!dicEntries.ContainsKey(key))
                {
                    dicEntries.Add(key, NewTableEntry(runData, metric.Lane, metric.Tile, metric.Cycle, filledColumns));
                }
                dicEntries[key].ErrorRate = (float) Math.Round(metric.ErrorRate, 3);
            }

            // Both bin indices are looked up once for the whole q-score set, so every histogram is
            // read with the same binning.
            int indexOfQ30 = QScoreMetricLogic.GetIndexForQValue(runData.QscoreData, 30);
            int indexOfQ20 = QScoreMetricLogic.GetIndexForQValue(runData.QscoreData, 20);
            foreach (var key in runData.QscoreData.AllKeys)
            {
                qScoreDataIsPresent = true;
                var percentQ30 = 0.0f;
                var percentQ20 = 0.0f;

                var metric = runData.QscoreData.GetMetric(key);
                if (!dicEntries.ContainsKey(key))
                {
                    dicEntries.Add(key, NewTableEntry(runData, metric.Lane, metric.Tile, metric.Cycle, filledColumns));
                }

                float q30 = 0.0f;
                // Sums the histogram from the top bin down, so at the Q20 and Q30 indices the
                // running sum is the count at or above that bin, and after the loop q30 holds the
                // total. E.g. bins [10, 30, 60] with Q20 at 1 and Q30 at 2: 60 at i=2, 90 at i=1,
                // total 100, giving 60.00 and 90.00 percent. An index that matches no bin leaves
                // its percentage at 0.
                for (int i = metric.QScoreHist.Length-1; i >= 0; i--)
                {
                    q30 += metric.QScoreHist[i];
                    if (i == indexOfQ20)
                    {
                        percentQ20 = q30;
                    }
                    if (i == indexOfQ30)
                    {
                        percentQ30 = q30;
                    }
                }
                dicEntries[key].PercentGreaterThanQ30 = (float)Math.Round(percentQ30 * 100.0 / q30, 2);
                dicEntries[key].PercentGreaterThanQ20 = (float)Math.Round(percentQ20 * 100.0 / q30, 2);
            }

            foreach (var key in runData.CorrectedIntensityData.AllKeys)
            {
                correctedIntensityIsPresent = true;
                var metric = runData.CorrectedIntensityData.GetMetric(key);
                if (!dicEntries.ContainsKey(key))
                {
                    dicEntries.Add(key, NewTableEntry(runData, metric.Lane, metric.Tile, metric.Cycle, filledColumns));
                }

                // Index 0 of CalledCounts holds no-calls and the rest hold bases, so base
                // percentages use only called bases while the no-call percentage uses all counts.
                // E.g. [5, 20, 30, 25, 20]: called total 95, first base 21.1, no-calls 5 of 100 =
                // 5.0.
                int numBases = metric.CalledCounts.Length - 1; // remove unknown, N bases
                float[] percentBase = new float[numBases];
                float totalCntCalled = 0;
                for (int i = 0; i < numBases; i++)
                    totalCntCalled += metric.CalledCounts[i + 1];

                for (int i = 0; i < numBases; i++)
                    percentBase[i] = (float)Math.Round(metric.CalledCounts[i + 1] * 100.0 / totalCntCalled, 1);

                dicEntries[key].PercentNoCalls = (float)Math.Round(metric.CalledCounts[0] * 100.0 / (totalCntCalled + metric.CalledCounts[0]), 1);
                dicEntries[key].PercentBase = percentBase;
                // Intensity arrays and signal-to-noise are stored as given, without rounding.
                dicEntries[key].Corrected = metric.CorrectedIntAll;
                dicEntries[key].Called = metric.CorrectedIntCalled;
                dicEntries[key].SignalToNoise = metric.SignalToNoise;
            }


            foreach (var key in runData.EmpiricalPhasingData.AllKeys)
            {
                empiricalIsPresent = true;

                var metric = runData.EmpiricalPhasingData.GetMetric(key);
                if (!dicEntries.ContainsKey(key))
                {
                    dicEntries.Add(key, NewTableEntry(runData, metric.Lane, metric.Tile, metric.Cycle, filledColumns));
                }

                dicEntries[key].PercentPhasingWeight = (float)Math.Round(metric.Phasing, 3);
                dicEntries[key].PercentPrephasingWeight = (float)Math.Round(metric.Prephasing, 3);
            }

            foreach (var key in runData.RegistrationData.AllKeys)
            {
                registrationIsPresent = true;

                var metric = runData.RegistrationData.GetMetric(key);
                if (!dicEntries.ContainsKey(key))
                {
                    dicEntries.Add(key, NewTableEntry(runData, metric.Lane, metric.Tile, metric.Cycle, filledColumns));
                }

                // Flattens the per-channel arrays: channel i's six transform values land at 6i to
                // 6i+5 and its twelve offsets at 12i to 12i+11. Each channel's arrays must hold at
                // least that many values, and SubTileOffsets needs at least as many channels as
                // AffineTransform, or Array.Copy or the indexer throws.
                int numChannels = metric.AffineTransform.Length;

                dicEntries[key].AffineTransform = new float[6 * numChannels];
                dicEntries[key].SubtileOffsets = new float[12 * numChannels];

                for (int i = 0; i < numChannels; i++)
                {
                    Array.Copy(metric.AffineTransform[i], 0, dicEntries[key].AffineTransform, 6 * i, 6);
                    Array.Copy(metric.SubTileOffsets[i], 0, dicEntries[key].SubtileOffsets, 12 * i, 12);
                }
            }

            foreach (var key in runData.ColorMatrixData.AllKeys)
            {
                colorMatrixIsPresent = true;

                var metric = runData.ColorMatrixData.GetMetric(key);
                if (!dicEntries.ContainsKey(key))
                {
                    dicEntries.Add(key, NewTableEntry(runData, metric.Lane, metric.Tile, metric.Cycle, filledColumns));
                }

                // The color matrix array is stored by reference, as the metric holds it.
                dicEntries[key].ColorMatrix = metric.ColorMatrix;
            }

            // Layout columns are marked only when some row exists; Section is judged on the first
            // row the dictionary yields alone, and int.MinValue there leaves it unmarked for the
            // whole table.
            if (dicEntries.Count > 0)
            {
                if (dicEntries.Values.First().Section != int.MinValue)
                {
                    filledColumns[(int)ImagingTableColumnOrder.Section] = true;
                }
                filledColumns[(int)ImagingTableColumnOrder.Lane] = true;
                filledColumns[(int)ImagingTableColumnOrder.Tile] = true;
                filledColumns[(int)ImagingTableColumnOrder.Cycle] = true;
                filledColumns[(int)ImagingTableColumnOrder.Surface] = true;
                filledColumns[(int)ImagingTableColumnOrder.Swath] = true;
                filledColumns[(int)ImagingTableColumnOrder.Read] = true;
                filledColumns[(int)ImagingTableColumnOrder.TileNumber] = true;
            }

            // Each set's own columns are marked once that set had at least one key, whatever the
            // values were.
            if (registrationIsPresent)
            {
                filledColumns[(int)ImagingTableColumnOrder.AffineTransform] = true;
                filledColumns[(int)ImagingTableColumnOrder.SubtileOffsets] = true;
            }

            if (qScoreDataIsPresent)
            {
                filledColumns[(int)ImagingTableColumnOrder.PercentGreaterThanQ20] = true;
                filledColumns[(int)ImagingTableColumnOrder.PercentGreaterThanQ30] = true;
            }

            if (extractionIsPresent)
            {
                filledColumns[(int)ImagingTableColumnOrder.P90] = true;
                filledColumns[(int)ImagingTableColumnOrder.Fwhm] = true;
                filledColumns[(int)ImagingTableColumnOrder.Time] = true;
            }

            if (errorIsPresent)
            {
                filledColumns[(int)ImagingTableColumnOrder.ErrorRate] = true;
            }

            if (empiricalIsPresent)
            {
                filledColumns[(int)ImagingTableColumnOrder.PercentPhasingWeight] = true;
                filledColumns[(int)ImagingTableColumnOrder.PercentPrephasingWeight] = true;
            }

            if (imageIsPresent)
            {
                filledColumns[(int)ImagingTableColumnOrder.MaximumContrast] = true;
                filledColumns[(int)ImagingTableColumnOrder.MinimumContrast] = true;
            }

            if (correctedIntensityIsPresent)
            {
                filledColumns[(int)ImagingTableColumnOrder.PercentBase] = true;
                filledColumns[(int)ImagingTableColumnOrder.PercentNoCalls] = true;
                filledColumns[(int)ImagingTableColumnOrder.Called] = true;
                filledColumns[(int)ImagingTableColumnOrder.Corrected] = true;
                filledColumns[(int)ImagingTableColumnOrder.SignalToNoise] = true;
            }

            if (colorMatrixIsPresent)
            {
                filledColumns[(int)ImagingTableColumnOrder.ColorMatrix] = true;
            }

            // Returns the dictionary's live Values view in its enumeration order, not sorted by
            // lane, tile or cycle.
            return dicEntries.Values;
        }


    }
}

/*
 * Turns per-cycle Q-score histograms into three derived forms: running cumulative histograms
 * written back onto each metric, a distribution summed over a cycle range, and a cycle-by-Q
 * heatmap scaled to percent. Each routine reads either the by-lane set, which keys each lane under
 * tile 0, or the per-tile set. The by-lane set is chosen when no surface filter is given and it
 * has data; otherwise tiles are walked through FilterLogic. Compressed sets keep one histogram
 * slot per bin, so slots are mapped to Q values through QScoreBins, and the heatmap then spreads
 * each bin's value across its Q range.
 */
using System.Collections.Generic;
using System.Linq;
using InterOp.Model;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;
using InterOp.Logic.Utils;

namespace InterOp.Logic.Metrics
{
    public static class QScoreMetricLogic
    {

        /// <summary>
        /// Populates the cumulative distribution structures in the QScoreSet and Q2030Set
        /// </summary>
        public static void PopulateCumQscoreDist(QScoreMetricSet qScoreSet, QScoreMetricSet qScoreByLaneSet, CollapsedQScoreMetricSet qScore2030Set, int lanes, int tiles, int maxCycles) {

            // For each tile, histograms are summed cycle by cycle, and the running total is copied
            // into that cycle's CumQScoreHist, so cycle n holds the sum of every present cycle up
            // to n. For example, [2,3] at cycle 1 and [1,0] at cycle 2 give [3,3] at cycle 2.
            // Missing cycles are skipped, and the total carries past them.
            int numQVals = qScoreSet.NumQVals();
            int numQValsByLane = qScoreByLaneSet.NumQVals();
            for (int lane = 1; lane <= lanes; lane++) {
                List<int> firstTiles = qScoreSet.GetTiles(lane);
                // If the per-tile set has no tiles for this lane, the tiles come from the
                // collapsed 2030 set; this single list drives the loops over both sets below.
                if (firstTiles.Count == 0) {
                    firstTiles = qScore2030Set.GetTiles(lane);
                }
                foreach (int tile in firstTiles) {
                    // Accumulators reset for each tile and are allocated only at the first cycle
                    // that has a metric, so a tile with no metrics allocates nothing.
                    float[] totalQScore = null;
                    ulong[] total2030 = null;
                    ulong total2030Counts = 0;

                    for (int cycle = 1; cycle <= maxCycles; cycle++) {

                        //Qscore handling
                        QScoreMetric qScore = qScoreSet.GetMetric(lane, tile, cycle);
                        if (qScore != null) {
                            if (totalQScore == null) {
                                totalQScore = new float[numQVals];
                            }
                            for (int qValIndex = 0; qValIndex < numQVals; qValIndex++) {
                                totalQScore[qValIndex] += qScore.QScoreHist[qValIndex];
                            }
                            // CopyTo writes into the metric's existing CumQScoreHist array, which
                            // must hold at least numQVals entries or the copy throws.
                            totalQScore.CopyTo(qScore.CumQScoreHist, 0);
                        }

                        //Q2030 Handling
                        CollapsedQScoreMetric qScore2030 = qScore2030Set.GetMetric(lane, tile, cycle);
                        if (qScore2030 != null) {
                            if (total2030 == null) {
                                // Two running sums that match Over2030; CumTotal receives the
                                // running sum of Total alongside them.
                                total2030 = new ulong[2];
                            }
                            for (int idx = 0; idx < total2030.Length; idx++) {
                                total2030[idx] += qScore2030.Over2030[idx];
                            }
                            total2030Counts += qScore2030.Total;
                            total2030.CopyTo(qScore2030.CumOver2030, 0);
                            qScore2030.CumTotal = total2030Counts;
                        }
                    }
                }

                // The by-lane set holds one metric per lane and cycle under tile 0 and is
                // accumulated the same way, using its own slot count.
                float[] total = null;
                for (int cycle = 1; cycle <= maxCycles; cycle++) {
                    QScoreMetric qScore = qScoreByLaneSet.GetMetric(lane, 0, cycle);
                    if (qScore != null) {
                        if (total == null) {
                            total = new float[numQValsByLane];
                        }
                        for (int qValIndex = 0; qValIndex < total.Length; qValIndex++) {
                            total[qValIndex] += qScore.QScoreHist[qValIndex];
                        }
                        total.CopyTo(qScore.CumQScoreHist, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Prefers the by-lane bins whenever that set has data and otherwise falls back to the
        /// per-tile set's bins.
        /// </summary>
        public static List<QScoreBin> GetBins(RunMetrics runMetrics) {
            if (!runMetrics.QscoreByLaneData.HasData) {
                return runMetrics.QscoreData.QScoreBins;
            } else {
                return runMetrics.QscoreByLaneData.QScoreBins;
            }
        }

        /// <summary>
        /// Uncompressed sets map a Q value to index Q minus one. Compressed sets return the first
        /// bin whose Value is at least qValue; with bin Values 7, 15 and 25, a qValue of 10 gives
        /// index 1.
        /// </summary>
        public static int GetIndexForQValue(QScoreMetricSet metricSet, int qValue) {
            if (!metricSet.IsCompressed) {
                return qValue - 1; //Remapping q-value (which is 1 based) to index (which is 0 based
            } else {
                int index = 0;
                while (metricSet.QScoreBins[index].Value < qValue) {
                    index++;
                }
                return index;
            }
        }

        public static List<QScoreBin> GetBinsFromData(QScoreMetricSet metricSet, InstrumentType instrumentType) {
            // Collects every histogram slot that is nonzero in any metric. The number of distinct
            // slots then selects a legacy binning scheme; a set with no data returns an empty
            // list.
            List<int> foundBins = new List<int>();
            if (!metricSet.HasData) {
                return new List<QScoreBin>();
            }

            int numQVals = metricSet.NumQVals();
            foreach (QScoreMetric metric in metricSet.AllMetrics) {
                for(int qValIndex = 0; qValIndex < numQVals; qValIndex++) {
                    if (metric.QScoreHist[qValIndex] > 0 && !foundBins.Contains(qValIndex)) {
                        foundBins.Add(qValIndex);
                    }
                }
            }

            // More than seven occupied slots returns an empty list instead of a scheme.
            if (foundBins.Count > 7) {
                return new List<QScoreBin>();
            }

            return LegacyBinning.GetBinningSchemes(instrumentType, foundBins.Count);//foundBins.Count sets the binning scheme
        }

        /// <summary>
        /// Sums histogram counts over cycles startCycleIndex through numCycles inclusive, giving
        /// one entry per Q slot. An endCycleIndex of 0 means up to the run's extraction max cycle.
        /// Both paths start from a zero-filled list, so a range with no metrics returns all zeros.
        /// </summary>
        public static List<float> GetDistribution(RunMetrics runMetrics, FilterOptions filterOptions, int startCycleIndex, int endCycleIndex) {
            List<float> tVal = new List<float>();

            int numCycles = endCycleIndex == 0 ? runMetrics.GetMaxCycle(MetricType.Extraction) : endCycleIndex;

            if (filterOptions.Surface == null && runMetrics.QscoreByLaneData.HasData) {
                int numQVals = runMetrics.QscoreByLaneData.NumQVals();
                for (int idx = 0; idx < numQVals; idx++) {
                    tVal.Add(0);
                }

                List<int> cycleIndices = new List<int>();
                for (int cycleIndex = startCycleIndex; cycleIndex <= numCycles; cycleIndex++) {
                    cycleIndices.Add(cycleIndex);
                }

                IEnumerable<QScoreMetric> metrics = runMetrics.QscoreByLaneData.GetMetricsByCycle(cycleIndices);
                // A null lane filter keeps lanes 1 through the flowcell's lane count; otherwise
                // only metrics whose lane equals the filter lane count.
                foreach (QScoreMetric metric in metrics.Where(metric => (filterOptions.Lane == null && metric.Lane >= 1 && metric.Lane <= runMetrics.Run.Flowcell.LaneCount) || metric.Lane == filterOptions.Lane)) {
                    for (int idx = 0; idx < numQVals; idx++) {
                        // Dividing by 1e6 keeps the totals in millions; a slot of 2,500,000 adds
                        // 2.5.
                        float val = (float)metric.QScoreHist[idx] / 1e6f;
                        tVal[idx] += val;
                    }
                }
                return tVal;
            } else {
                QScoreMetricSet metricSet = runMetrics.QscoreData;
                int numQVals = metricSet.NumQVals();
                for (int qValIndex = 0; qValIndex < numQVals; qValIndex++) {
                    tVal.Add(0);
                }
                // Per-tile path: each filtered (lane, tile) pair adds every cycle in the range
                // that has a metric, and missing cycles add nothing.
                foreach (KeyValuePair<int, int> laneTilePair in FilterLogic.GetFilteredTileSet(runMetrics, MetricType.QScore, filterOptions)) {
                    int lane = laneTilePair.Key;
                    int tile = laneTilePair.Value;
                    for (int cycleIndex = startCycleIndex; cycleIndex <= numCycles; cycleIndex++) {
                        QScoreMetric qscoreMetric = metricSet.GetMetric(lane, tile, cycleIndex);
                        if (qscoreMetric != null) {
                            for (int qValIndex = 0; qValIndex < numQVals; qValIndex++) {
                                float val = (float)qscoreMetric.QScoreHist[qValIndex] / 1e6f;
                                tVal[qValIndex] += val;
                            }
                        }
                    }
                }
                return tVal;
            }
        }

        /// <summary>
        /// Populates an array of data that can be displayed a heatmap.
        /// </summary>
        public static float[,] PopulateQscoreHeatmapData(this RunMetrics runMetrics, FilterOptions filterOptions) {
            // Builds a maxCycle-by-Q grid of summed counts, rescales each cell to a percent of the
            // largest cell, and then copies each bin's value across its Q range.
            int maxCycle = runMetrics.GetMaxCycle(MetricType.QScore);
            float maxVal = 0;

            // Same source choice as GetDistribution: by-lane data when no surface filter is set
            // and that set has data, otherwise per-tile data filtered through FilterLogic.
            QScoreMetricSet qscoreSet = filterOptions.Surface == null && runMetrics.QscoreByLaneData.HasData ? runMetrics.QscoreByLaneData : runMetrics.QscoreData;

            int numQVals = qscoreSet.NumQVals();
            bool isCompressed = qscoreSet.IsCompressed;

            // A compressed set needs one column per Q value up to the last bin's Upper, not one
            // per stored slot, because each slot's counts land in column Value-1 of its bin.
            int maxBinValue = isCompressed ? qscoreSet.QScoreBins[qscoreSet.QScoreBins.Count - 1].Upper : numQVals;

            float[,] tVal = new float[maxCycle, maxBinValue];

            if (filterOptions.Surface == null && runMetrics.QscoreByLaneData.HasData) {
                // The by-lane path applies only the lane filter; a null lane takes the metrics of
                // every lane.
                IEnumerable<QScoreMetric> metrics = filterOptions.Lane == null ? runMetrics.QscoreByLaneData.AllMetrics : runMetrics.QscoreByLaneData.GetMetricsInLane(filterOptions.Lane.Value);

                foreach (QScoreMetric metric in metrics) {
                    for (int idx = 0; idx < numQVals; idx++) {
                        if (isCompressed) {
                            tVal[metric.Cycle - 1, qscoreSet.QScoreBins[idx].Value - 1] += metric.QScoreHist[idx];
                        } else {
                            tVal[metric.Cycle - 1, idx] += metric.QScoreHist[idx];
                        }
                    }
                }
            } else {
                foreach (KeyValuePair<int, int> laneTilePair in FilterLogic.GetFilteredTileSet(runMetrics, MetricType.QScore, filterOptions)) {
                    int lane = laneTilePair.Key;
                    int tile = laneTilePair.Value;
                    for (int cycle = 1; cycle <= maxCycle; cycle++) {
                        QScoreMetric metric = qscoreSet.GetMetric(lane, tile, cycle);
                        if (metric != null) {
                            uint[] qScoreHist = metric.QScoreHist;
                            if (qScoreHist != null) {
                                for (int qValIndex = 0; qValIndex < numQVals; qValIndex++) {
                                    if (isCompressed) {
                                        tVal[cycle - 1, qscoreSet.QScoreBins[qValIndex].Value - 1] += metric.QScoreHist[qValIndex];
                                    } else {
                                        tVal[cycle - 1, qValIndex] += qScoreHist[qValIndex];
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The maximum is taken over the whole grid after every metric is summed, so
            // normalising has to wait until this point.
            for (int cycle = 1; cycle <= maxCycle; cycle++) {
                for (int qVal = 0; qVal < maxBinValue; qVal++) {
                    maxVal = System.Math.Max(maxVal, tVal[cycle - 1, qVal]);
                }
            }

            for (int cycle = 1; cycle <= maxCycle; cycle++) {
                for (int qVal = 0; qVal < maxBinValue; qVal++) {
                    // Each cell becomes a percent of the largest cell; with a maximum of 200, a
                    // cell of 50 becomes 25.
                    tVal[cycle - 1, qVal] = 100.0f * tVal[cycle - 1, qVal] / maxVal;
                }
            }

            List<QScoreBin> qScoreBins = GetBins(runMetrics);
            if (qScoreBins != null) {
                // Remapping runs after scaling, so the copied cells already hold percentages.
                tVal = RemapHeatMapData(tVal, maxCycle, qScoreBins);
            }
			return tVal;
		}

		/// <summary>
		/// Changes pData in place and returns that same array. For each bin, every column from
		/// max(1, Lower) to Upper takes column Value-1 for all cycles; a bin with Lower 10, Upper
		/// 19 and Value 15 fills columns 9 through 18 from column 14.
		/// </summary>
		private static float[,] RemapHeatMapData(float[,] pData, int maxCycle, List<QScoreBin> qScoreBins)
        {
            float[,] tVal = pData;

            foreach (QScoreBin bin in qScoreBins)
            {
                for (int cycle = System.Math.Max(1, (int)bin.Lower); cycle <= bin.Upper; cycle++)
                {
                    for (int cycleIndex = 0; cycleIndex < maxCycle; cycleIndex++)
                    {
                        tVal[cycleIndex, cycle - 1] = tVal[cycleIndex, bin.Value - 1];
                    }
                }
            }
            
            return tVal;
        }
    }
}

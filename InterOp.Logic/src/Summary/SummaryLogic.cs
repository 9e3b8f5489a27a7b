/*
 * Builds summary objects from a RunMetrics: per-lane index tables, ranges of cycle progress, and
 * quality and yield totals for the run, each read and each lane. GetFlowcellSummary calls
 * GetIndexSummary once per lane, and GetIndexSummary turns the tuple from GetIndexStatistics into
 * a LaneIndexSummary. GetRunSummary builds a TempRunData holding one TempReadData per read, each
 * with one TempLaneData per lane, and fills every lane through AddTileData, AddExtractionData,
 * AddErrorData and AddQualityData. It then calls Summarize, which works down from run to read to
 * lane and calls the GetCycleSummary overloads along the way. All working state lives in these
 * temporary objects for a single call, and the static class keeps none.
 */
namespace InterOp.Logic.Summary
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using InterOp.Model;
    using InterOp.Model.Metrics;
    using InterOp.Model.Summary;
    using InterOp.Logic.Metrics;
    using InterOp.Logic.Utils;

    /// <summary> Class SummaryLogic. A summary data structure for rendering the Summary Pane. </summary>
    public static class SummaryLogic
    {
        /// <summary> Gets the flowcell summary. </summary>
        /// <param name="runMetrics"> The run metrics. </param>
        /// <returns> FlowcellIndexSummary. </returns>
        public static FlowcellIndexSummary GetFlowcellSummary(RunMetrics runMetrics)
        {
            //Handle the case where the run is non-indexed
            if (!runMetrics.IsIndexed)
            {
                // A non-indexed run yields null rather than an empty summary, so callers must
                // check for null before reading LaneIndexSummaries.
                return null;
            }

            //Create the Item
            var laneIndexSummaryList = new List<LaneIndexSummary>();

            //Loop through the lanes
            for (int lane = 1; lane <= runMetrics.Run.Flowcell.LaneCount; lane++)
            {
                //Add the lane summary.         
                laneIndexSummaryList.Add(SummaryLogic.GetIndexSummary(runMetrics, lane));
            }

            //Create & store the Summary
            var summary = new FlowcellIndexSummary { LaneIndexSummaries = laneIndexSummaryList };

            //Return the Summary
            return summary;
        }

        /// <summary> Gets the index summary. </summary>
        /// <param name="runMetrics"> The run metrics. </param>
        /// <param name="lane"> The lane. </param>
        /// <returns> LaneIndexSummary. </returns>
        public static LaneIndexSummary GetIndexSummary(RunMetrics runMetrics, int lane)
        {
            //Handle the case where the run is non-indexed
            if (!runMetrics.IsIndexed)
            {
                // The same null rule as the flowcell method holds here, because this method is
                // public and can be called directly for one lane.
                return null;
            }

            //Get the stats in a Tuple
            var stats = SummaryLogic.GetIndexStatistics(runMetrics, lane);

            //Convert the Tuple Item into a LaneIndexSummary object
            var summary = new LaneIndexSummary { LaneNumber = lane, IndexingCounts = stats.Item1, IndexingSummary = stats.Item2[0], MappedReads = stats.Item3 };

            //Return the data
            return summary;
        }
        /// <summary> Gets the index statistics. </summary>
        /// <param name="runMetrics"> The run metrics. </param>
        /// <param name="lane"> The lane of interest. </param>
        /// <returns> Tuple&lt;List&lt;IndexingCount&gt;, List&lt;IndexingSummary&gt;, List&lt;Single&gt;&gt;. </returns>
        private static Tuple<List<IndexingCount>, List<IndexingSummary>, List<float>> GetIndexStatistics(RunMetrics runMetrics, int lane)
        {
            // These three lists become Item1, Item2 and Item3 of the returned tuple.
            var lstIndexCounts = new List<IndexingCount>();
            // This list only ever gets one IndexingSummary, added near the end, which
            // GetIndexSummary reads as element 0.
            var lstIndexData = new List<IndexingSummary>();
            var lstMappedReads = new List<float>();

            // A null RunMetrics returns null instead of a tuple, and the caller then reads
            // stats.Item1 from it.
            if (runMetrics == null)
                return null;

            // Keyed by the index sequence string, so the same index seen on many tiles merges into
            // one IndexingCount.
            var countsDict = new Dictionary<string, IndexingCount>();

            #region Count (Reads) Specific

            // Sum of all index read counts in the lane, used as the numerator of
            // TotalFractionMappedReads.
            uint totalReads = 0;
            // Sum of ClusterCount over the tiles that pass the lane and tile-metric checks below.
            double totalClusters = 0;

            #endregion

            // Sum of PF clusters over the same tiles, used as the denominator for every
            // mapped-read percentage.
            var totalClustersPf = 0d;
            double totalClusterCount = 0;
            // Ids are handed out from 1 in the order each index is first seen.
            var countId = 1;
            foreach (var indexMetric in runMetrics.IndexData.AllMetrics)
            {
                // Only the index metrics of the requested lane take part.
                if (lane != indexMetric.Lane)
                {
                    continue;
                }

                // Looks up the tile's cluster counts for the same lane and tile as the index
                // metric.
                var metric = runMetrics.TileMetricData.GetMetric(indexMetric.Lane, indexMetric.Tile);
                if (metric == null)
                {
                    // A tile with index data but no tile metric is skipped whole, so its index
                    // counts are added to neither the reads nor the cluster totals.
                    continue;
                }

                // Holds only this tile's count, and the next line does the accumulation.
                totalClusterCount = metric.ClusterCount;
                totalClusters += totalClusterCount;
                totalClustersPf += metric.ClusterCountPf;

                foreach (var info in indexMetric.Indexes)
                {
                    // The first time an index key is seen, it creates an entry whose project and
                    // sample id come from that occurrence. Later occurrences only add to its
                    // Count.
                    if (!countsDict.ContainsKey(info.Key))
                    {
                        var tempCount = new IndexingCount
                        {
                            Id = countId,
                            Count = info.Value.Count,
                            ProjectName = info.Value.SampleProject,
                            SampleID = info.Value.SampleId
                        };
                         // Incremented only when a new key is added, so Ids run 1, 2, 3 with no
                         // gaps.
                         countId++;
                       
                        // A dual index key such as "AAA-CCC" gives Index1 "AAA" and Index2 "CCC".
                        // A key with no dash fills only Index1 and leaves Index2 unset.
                        var indexes = info.Key.Split('-');
                        tempCount.Index1 = indexes[0];
                        if (indexes.Length > 1)
                            tempCount.Index2 = indexes[1];
                        
                        countsDict[info.Key] = tempCount;
                    }
                    else
                    {
                        // A repeated key adds this tile's count to the entry created earlier.
                        countsDict[info.Key].Count += info.Value.Count;
                    }

                    // Every index count goes into totalReads, whether its key is new or repeated.
                    totalReads += info.Value.Count;
                }
            }

            lstIndexCounts.Clear();
            lstIndexData.Clear();
            lstMappedReads.Clear();

            // The extreme float values start the search, so the first FractionMapped replaces both
            // the minimum and the maximum.
            var minMappedReads = float.MaxValue;
            var maxMappedReads = float.MinValue;

            foreach (var countPair in countsDict)
            {
                var count = countPair.Value;
                // Percent of the lane's PF clusters that carry this index. For example, a Count of
                // 250,000 against 1,000,000 PF clusters gives 25, and zero PF clusters gives 0
                // instead of dividing by zero.
                var reads = totalClustersPf == 0 ? 0 : countPair.Value.Count / totalClustersPf * 100;
                // Rounded to four decimal places and stored on the IndexingCount, which is also
                // added to the list of counts.
                count.FractionMapped = (float)Math.Round(reads, 4);

                lstIndexCounts.Add(count);
                // lstMappedReads holds one value per distinct index, in the dictionary's
                // enumeration order, and feeds the CV below.
                lstMappedReads.Add(count.FractionMapped);

                // Tracks the smallest and largest per-index percentages for MinMappedReads and
                // MaxMappedReads.
                if (count.FractionMapped < minMappedReads)
                {
                    minMappedReads = count.FractionMapped;
                }
                if (count.FractionMapped > maxMappedReads)
                {
                    maxMappedReads = count.FractionMapped;
                }
            }

            var data = new IndexingSummary();

            // The cluster totals are doubles and are truncated to int for the summary.
            data.TotalReads = (int)totalClusters;
            data.TotalPFReads = (int)totalClustersPf;

            // Percent of PF clusters that have any index count. For example, a totalReads of
            // 900,000 against 1,000,000 PF clusters gives 90, and zero PF gives 0.
            var unmatchedReads = totalClustersPf == 0 ? 0 : (float)totalReads / totalClustersPf * 100;
            data.TotalFractionMappedReads = (float)Math.Round(unmatchedReads, 4);

            /* Standard Dev / Mean */
            var cv = MathSupportFunctions.stdev(lstMappedReads.ToArray()) / MathSupportFunctions.mean(lstMappedReads.ToArray());
            // The ratio of the standard deviation to the mean of the per-index percentages,
            // rounded to four decimal places.
            data.MappedReadsCV = (float)Math.Round(cv, 4);

            // When the lane had no clusters, both extremes are reported as 0 instead of the
            // starting values from the search.
            data.MaxMappedReads = totalClusters == 0 ? 0 : maxMappedReads;
            data.MinMappedReads = totalClusters == 0 ? 0 : minMappedReads;

            lstIndexData.Add(data);
            
            // Item2 always holds exactly one element at this point, which GetIndexSummary relies
            // on.
            return new Tuple<List<IndexingCount>, List<IndexingSummary>, List<float>>(lstIndexCounts, lstIndexData, lstMappedReads);
        }

        /// <summary> Gets the cycle summary. </summary>
        /// <param name="runMetrics"> The run metrics. </param>
        /// <returns> CycleStatusSummary. </returns>
        public static CycleStatusSummary GetCycleSummary(RunMetrics runMetrics)
        {
            // Covers every tile in every lane, with no filter by read.
            var tileMetrics = runMetrics.TileMetricData.AllMetrics;
            // With no tile metrics at all, the result is null rather than a summary with empty
            // ranges.
            if (!tileMetrics.Any())
                return null;

            var cycleSummary = new CycleStatusSummary();

            // FirstCycle is the lowest latest cycle over all tiles, which is the tile that lags
            // most. For example, tiles at 50, 52 and 51 give FirstCycle 50.
            cycleSummary.ExtractedCycleRange.FirstCycle = tileMetrics.Min(m => m.LatestExtractedCycle);
            cycleSummary.ErrorCycleRange.FirstCycle = tileMetrics.Min(m => m.LatestErrorCycle);
            cycleSummary.CalledCycleRange.FirstCycle = tileMetrics.Min(m => m.LatestCalledCycle);
            cycleSummary.QScoredCycleRange.FirstCycle = tileMetrics.Min(m => m.LatestQScoredCycle);

            // LastCycle is the highest latest cycle over all tiles, so the same tiles at 50, 52
            // and 51 give LastCycle 52.
            cycleSummary.ExtractedCycleRange.LastCycle = tileMetrics.Max(m => m.LatestExtractedCycle);
            cycleSummary.ErrorCycleRange.LastCycle = tileMetrics.Max(m => m.LatestErrorCycle);
            cycleSummary.CalledCycleRange.LastCycle = tileMetrics.Max(m => m.LatestCalledCycle);
            cycleSummary.QScoredCycleRange.LastCycle = tileMetrics.Max(m => m.LatestQScoredCycle);


            return cycleSummary;
        }
        /// <summary>  Gets the cycle summary for a given filter&amp; lane. </summary>
        /// <param name="runMetrics"> The run metrics. </param>
        /// <param name="readFilter"> The read filter. </param>
        /// <param name="laneFilter"> The lane filter. </param>
        /// <returns> CycleStatusSummary. </returns>
        public static CycleStatusSummary GetCycleSummary(RunMetrics runMetrics, int readFilter, int laneFilter)
        {
            // This overload works on one lane and one read, and reports positions through
            // GetNumCyclesOverlap instead of the raw cycle numbers.
            var cycleSummary = new CycleStatusSummary();
            var tileMetrics = runMetrics.TileMetricData.AllMetrics;
            // The filter is deferred and runs again on each enumeration, first in Any and then in
            // the foreach.
            tileMetrics = tileMetrics.Where(t => t.Lane == laneFilter);

            // A lane with no tile metrics returns null, and that null is then passed on as the
            // lane's CycleStatus.
            if (!tileMetrics.Any())
                return null;

            // readFilter is 1-based, so Reads[readFilter - 1] must be that read; ReadSummary
            // passes the read's Number here. FirstCycle starts at UseableCycles so that Math.Min
            // below can only lower it.
            cycleSummary.ErrorCycleRange.FirstCycle = runMetrics.Run.Reads[readFilter - 1].UseableCycles; // Start w/ the max possible cycle
            cycleSummary.ExtractedCycleRange.FirstCycle = runMetrics.Run.Reads[readFilter - 1].UseableCycles;
            cycleSummary.CalledCycleRange.FirstCycle = runMetrics.Run.Reads[readFilter - 1].UseableCycles;
            cycleSummary.QScoredCycleRange.FirstCycle = runMetrics.Run.Reads[readFilter - 1].UseableCycles;

            foreach (var metric in tileMetrics)
            {
                // Requests the absolute cycles FirstCycle through FirstCycle + UseableCycles - 1.
                // For example, FirstCycle 102 with 150 useable cycles gives cycles 102 to 251.
                var errorMetrics = runMetrics.ErrorData.GetMetricsByCycle(metric.Lane, metric.Tile, Enumerable.Range(runMetrics.Run.Reads[readFilter - 1].FirstCycle, runMetrics.Run.Reads[readFilter - 1].UseableCycles));

                // A tile with no error metrics in the read forces FirstCycle to 0. Later tiles
                // can't raise it again, because Math.Min keeps the lowest value.
                if (!errorMetrics.Any())
                {
                    cycleSummary.ErrorCycleRange.FirstCycle = 0;
                }
                else
                {
                    // The tile's highest cycle, after GetNumCyclesOverlap, updates both ends. The
                    // lowest value over tiles becomes FirstCycle and the highest becomes
                    // LastCycle.
                    cycleSummary.ErrorCycleRange.FirstCycle = Math.Min(cycleSummary.ErrorCycleRange.FirstCycle, runMetrics.Run.Reads[readFilter - 1].GetNumCyclesOverlap(errorMetrics.Max(m => m.Cycle), true));
                    cycleSummary.ErrorCycleRange.LastCycle = Math.Max(cycleSummary.ErrorCycleRange.LastCycle, runMetrics.Run.Reads[readFilter - 1].GetNumCyclesOverlap(errorMetrics.Max(m => m.Cycle), true));
                }

                // The same range rule is applied to extraction metrics.
                var extractedMetrics = runMetrics.ExtractionData.GetMetricsByCycle(metric.Lane, metric.Tile, Enumerable.Range(runMetrics.Run.Reads[readFilter - 1].FirstCycle, runMetrics.Run.Reads[readFilter - 1].UseableCycles));

                // A tile with no extraction metrics in the read pins
                // ExtractedCycleRange.FirstCycle to 0.
                if (!extractedMetrics.Any())
                {
                    cycleSummary.ExtractedCycleRange.FirstCycle = 0;
                }
                else
                {
                    // Lowest and highest per-tile extraction progress for this read and lane.
                    cycleSummary.ExtractedCycleRange.FirstCycle = Math.Min(cycleSummary.ExtractedCycleRange.FirstCycle, runMetrics.Run.Reads[readFilter - 1].GetNumCyclesOverlap(extractedMetrics.Max(m => m.Cycle), true));
                    cycleSummary.ExtractedCycleRange.LastCycle = Math.Max(cycleSummary.ExtractedCycleRange.LastCycle, runMetrics.Run.Reads[readFilter - 1].GetNumCyclesOverlap(extractedMetrics.Max(m => m.Cycle), true));
                }

                // CalledCycleRange is taken from corrected intensity metrics.
                var intensityMetrics = runMetrics.CorrectedIntensityData.GetMetricsByCycle(metric.Lane, metric.Tile, Enumerable.Range(runMetrics.Run.Reads[readFilter - 1].FirstCycle, runMetrics.Run.Reads[readFilter - 1].UseableCycles));

                // A tile with no corrected intensity metrics pins CalledCycleRange.FirstCycle to
                // 0.
                if (!intensityMetrics.Any())
                {
                    cycleSummary.CalledCycleRange.FirstCycle = 0;
                }
                else
                {
                    // Lowest and highest per-tile called progress, on the same GetNumCyclesOverlap
                    // scale.
                    cycleSummary.CalledCycleRange.FirstCycle = Math.Min(cycleSummary.CalledCycleRange.FirstCycle, runMetrics.Run.Reads[readFilter - 1].GetNumCyclesOverlap(intensityMetrics.Max(m => m.Cycle), true));
                    cycleSummary.CalledCycleRange.LastCycle = Math.Max(cycleSummary.CalledCycleRange.LastCycle, runMetrics.Run.Reads[readFilter - 1].GetNumCyclesOverlap(intensityMetrics.Max(m => m.Cycle), true));
                }

                // The full Q-score set is used when QscoreData has data, and the collapsed set
                // otherwise.
                if (runMetrics.QscoreData.HasData)
                {
                    // Same cycle window as the other metric types for this read.
                    var qscoreMetrics = runMetrics.QscoreData.GetMetricsByCycle(metric.Lane, metric.Tile, Enumerable.Range(runMetrics.Run.Reads[readFilter - 1].FirstCycle, runMetrics.Run.Reads[readFilter - 1].UseableCycles));

                    // A tile with no Q-score metrics pins QScoredCycleRange.FirstCycle to 0.
                    if (!qscoreMetrics.Any())
                    {
                        cycleSummary.QScoredCycleRange.FirstCycle = 0;
                    }
                    else
                    {
                        // Lowest and highest per-tile Q-scored progress from the full Q-score set.
                        cycleSummary.QScoredCycleRange.FirstCycle = Math.Min(cycleSummary.QScoredCycleRange.FirstCycle, runMetrics.Run.Reads[readFilter - 1].GetNumCyclesOverlap(qscoreMetrics.Max(m => m.Cycle), true));
                        cycleSummary.QScoredCycleRange.LastCycle = Math.Max(cycleSummary.QScoredCycleRange.LastCycle, runMetrics.Run.Reads[readFilter - 1].GetNumCyclesOverlap(qscoreMetrics.Max(m => m.Cycle), true));
                    }
                }
                else
                {
                    // Collapsed Q-score metrics fill the same QScoredCycleRange when QscoreData is
                    // empty.
                    var collapsedMetrics = runMetrics.CollapsedQScoreData.GetMetricsByCycle(metric.Lane, metric.Tile, Enumerable.Range(runMetrics.Run.Reads[readFilter - 1].FirstCycle, runMetrics.Run.Reads[readFilter - 1].UseableCycles));

                    // A tile with no collapsed metrics in the read pins FirstCycle to 0.
                    if (!collapsedMetrics.Any())
                    {
                        cycleSummary.QScoredCycleRange.FirstCycle = 0;
                    }
                    else
                    {
                        // Lowest and highest per-tile progress from the collapsed metrics.
                        cycleSummary.QScoredCycleRange.FirstCycle = Math.Min(cycleSummary.QScoredCycleRange.FirstCycle, runMetrics.Run.Reads[readFilter - 1].GetNumCyclesOverlap(collapsedMetrics.Max(m => m.Cycle), true));
                        cycleSummary.QScoredCycleRange.LastCycle = Math.Max(cycleSummary.QScoredCycleRange.LastCycle, runMetrics.Run.Reads[readFilter - 1].GetNumCyclesOverlap(collapsedMetrics.Max(m => m.Cycle), true));
                    }
                }
            }

            // Null is returned only when the lane has no tiles. A lane with tiles always gets a
            // filled summary.
            return cycleSummary;
        }
        /// <summary> Gets the run summary. </summary>
        /// <param name="runMetrics"> The run metrics. </param>
        /// <returns> RunMetricsSummary. </returns>
        public static RunMetricsSummary GetRunSummary(RunMetrics runMetrics)
        {
            var data = new TempRunData();
            // Takes element 0 of the offset mapping that ChannelUtils builds from the flowcell's
            // image channels, which AddExtractionData then uses as the index into Intensities.
            var extractChan = ChannelUtils.GetExpected2ActualOffsetMapping(runMetrics.Run.Flowcell.ImageChannels.Select(ChannelUtils.GetChannel).ToArray())[0];
            // Each read gets one TempLaneData per lane from 1 to LaneCount, including lanes that
            // later turn out to have no tiles.
            foreach (var read in runMetrics.Run.Reads)
            {
                var readData = new TempReadData(read);

                for (var lane = 1; lane <= runMetrics.Run.Flowcell.LaneCount; lane++)
                {
                    var laneData = new TempLaneData(lane);
                    // Each Add helper fills its own fields of laneData, so the order of these four
                    // calls does not change the result.
                    AddTileData(laneData, runMetrics.TileMetricData, read);
                    AddExtractionData(laneData, runMetrics.ExtractionData, read, extractChan);
                    AddErrorData(laneData, runMetrics.ErrorData, read);
                    AddQualityData(laneData, runMetrics.QscoreData, runMetrics.CollapsedQScoreData, read);

                    readData.LaneTotals.Add(laneData);
                }

                data.ReadTotals.Add(readData);
            }

            // Summarize builds the run, read and lane summaries from the collected lists and
            // counters.
            var summary = data.Summarize(runMetrics);
            // Reads are sorted by Number and each read's lanes by lane number, so the output order
            // does not depend on the order they were added.
            summary.SummaryByRead.Sort((r1, r2) => r1.Read.Number.CompareTo(r2.Read.Number));
            foreach (var read in summary.SummaryByRead)
            {
                read.SummaryByLane.Sort((l1, l2) => l1.Lane.CompareTo(l2.Lane));
            }

            return summary;
        }
        /// <summary>     Helper class for storing run summary data. </summary>
        private class TempRunData
        {
            /// <summary>     Summarizes this instance. </summary>
            /// <param name="runMetrics"> The run metrics. </param>
            /// <returns> RunMetricsSummary. </returns>
            public RunMetricsSummary Summarize(RunMetrics runMetrics)
            {
                // The run-wide CycleStatus comes from the unfiltered GetCycleSummary and is null
                // when there are no tile metrics.
                var summary = new RunMetricsSummary { CycleStatus = GetCycleSummary(runMetrics) };

                // Each read is summarized first, because the run yields are sums of the read
                // yields.
                foreach (var read in ReadTotals)
                {
                    summary.SummaryByRead.Add(read.Summarize(runMetrics));
                }

                // Yields add up over all reads, while the NonIndexed totals skip reads flagged
                // IsIndexed.
                foreach (var read in summary.SummaryByRead)
                {
                    summary.YieldTotalGProjected += read.YieldTotalGProjected;
                    summary.YieldTotalG += read.YieldTotalG;
                    if (!read.Read.IsIndexed)
                    {
                        summary.NonIndexedYieldTotalGProjected += read.YieldTotalGProjected;
                        summary.NonIndexedYieldTotalG += read.YieldTotalG;
                    }
                }
                // Flattens every lane of every read, so the averages below weigh each tile value
                // equally rather than averaging lane averages.
                var lanes = ReadTotals.SelectMany(r => r.LaneTotals).ToArray();

                // The mean of all per-tile values. For example, lanes with [0.2, 0.4] and [0.6]
                // give 0.4, not the mean of lane means, 0.45. DefaultIfEmpty(0) makes an empty set
                // give 0 instead of throwing in Average.
                summary.ErrorRate = lanes.SelectMany(l => l.ErrorRate).DefaultIfEmpty(0).Average();
                summary.AlignedPercent = lanes.SelectMany(l => l.PercentAligned).DefaultIfEmpty(0).Average();
                summary.IntensityC1 = lanes.SelectMany(l => l.C1Int).DefaultIfEmpty(0).Average();

                // The long counters are summed over all lanes before dividing, so lanes with more
                // calls weigh more.
                var totalCalls = lanes.Sum(l => l.TotalUseableCalls);
                // With no useable calls, GtQ30Percent is not assigned and keeps the value the
                // RunMetricsSummary already holds.
                if (totalCalls > 0)
                {
                    // For example, 800 calls at Q30 or above out of 1,000 useable calls gives 80.
                    summary.GtQ30Percent = (100.0f * lanes.Sum(l => l.UseableCallsGtQ30)) / totalCalls;
                }
                // The same ratio restricted to the calls counted in each read's last ten cycles.
                var totalCallsLast10 = lanes.Sum(l => l.TotalUseableCallsLast10Cycles);
                if (totalCallsLast10 > 0)
                {
                    summary.GtQ30PercentLast10Cycles = (100.0f * lanes.Sum(l => l.UseableCallsGtQ30Last10Cycles)) / totalCallsLast10;
                }


                // The same aggregates are repeated over lanes from non-indexed reads only.
                var nonIndexedReads = ReadTotals.Where(r => !r.Read.IsIndexed);
                var nonIndexedlanes = nonIndexedReads.SelectMany(r => r.LaneTotals).ToArray();

                // An empty set, for example when every read is indexed, gives 0 through
                // DefaultIfEmpty.
                summary.NonIndexedErrorRate = nonIndexedlanes.SelectMany(l => l.ErrorRate).DefaultIfEmpty(0).Average();
                summary.NonIndexedAlignedPercent = nonIndexedlanes.SelectMany(l => l.PercentAligned).DefaultIfEmpty(0).Average();
                summary.NonIndexedIntensityC1 = nonIndexedlanes.SelectMany(l => l.C1Int).DefaultIfEmpty(0).Average();

                // The Q30 percents for non-indexed reads are also guarded against zero totals.
                var nonIndexedTotalCalls = nonIndexedlanes.Sum(l => l.TotalUseableCalls);
                if (nonIndexedTotalCalls > 0)
                {
                    summary.NonIndexedGtQ30Percent = (100.0f * nonIndexedlanes.Sum(l => l.UseableCallsGtQ30)) / nonIndexedTotalCalls;
                }
                var nonIndexedTotalCallsLast10 = nonIndexedlanes.Sum(l => l.TotalUseableCallsLast10Cycles);

                // Left unassigned when the non-indexed reads have no calls in their last ten
                // cycles.
                if (nonIndexedTotalCallsLast10 > 0)
                {
                    summary.NonIndexedGtQ30PercentLast10Cycles = (100.0f * nonIndexedlanes.Sum(l => l.UseableCallsGtQ30Last10Cycles)) / nonIndexedTotalCallsLast10;
                }
                return summary;
            }
            /// <summary> The read totals. </summary>
            public readonly List<TempReadData> ReadTotals = new List<TempReadData>();
        }

        /// <summary>     Helper class for storing data about a Read. </summary>
        private class TempReadData
        {
            /// <summary>     The read. </summary>
            private readonly Read _read;
            /// <summary> The lane totals. </summary>
            public readonly List<TempLaneData> LaneTotals = new List<TempLaneData>();
            /// <summary> Initializes a new instance of the <see cref="TempReadData" /> class. </summary>
            /// <param name="read"> The read. </param>
            public TempReadData(Read read)
            {
                _read = read;
            }
            /// <summary> Gets the read. </summary>
            /// <value> The read. </value>
            public Read Read
            {
                // The read whose LaneTotals this object holds, set once in the constructor.
                get { return _read; }
            }
            /// <summary> Summarizes this instance. </summary>
            /// <param name="runMetrics"> The run metrics. </param>
            /// <returns> ReadSummary. </returns>
            public ReadSummary Summarize(RunMetrics runMetrics)
            {
                // Builds one ReadSummary for _read from its per-lane data.
                var readSummary = new ReadSummary(_read);
                foreach (var laneData in LaneTotals)
                {
                    // The lane's tile count is the largest count reported by any of the five
                    // metric sets, so a lane that is present in only one set still counts.
                    var numTiles = new[]
                                       {
                                           runMetrics.TileMetricData.GetTiles(laneData.Lane).Count,
                                           runMetrics.ErrorData.GetTiles(laneData.Lane).Count,
                                           runMetrics.CorrectedIntensityData.GetTiles(laneData.Lane).Count,
                                           runMetrics.QscoreData.GetTiles(laneData.Lane).Count,
                                           runMetrics.CollapsedQScoreData.GetTiles(laneData.Lane).Count
                                       }.Max();
                    // Lanes with no tiles in any set get no LaneSummary, so SummaryByLane can hold
                    // fewer entries than LaneCount.
                    if (numTiles != 0)
                    {
                        // Each lane gets its own cycle summary, filtered by this read's Number and
                        // the lane.
                        readSummary.SummaryByLane.Add(laneData.Summarize(GetCycleSummary(runMetrics, _read.Number, laneData.Lane)));
                        // Sets NumTiles on the summary just added, which is the last element of
                        // the list.
                        readSummary.SummaryByLane[readSummary.SummaryByLane.Count - 1].NumTiles = numTiles;
                    }
                }
                // Yields add up only over the lanes kept above.
                readSummary.YieldTotalGProjected = readSummary.SummaryByLane.Sum(l => l.YieldGProjected);
                readSummary.YieldTotalG = readSummary.SummaryByLane.Sum(l => l.YieldG);

                // These averages use all LaneTotals, including lanes that got no LaneSummary, and
                // pool every tile value as the run summary does.
                readSummary.ErrorRate = LaneTotals.SelectMany(l => l.ErrorRate).DefaultIfEmpty(0).Average();
                readSummary.AlignedPercent = LaneTotals.SelectMany(l => l.PercentAligned).DefaultIfEmpty(0).Average();
                readSummary.IntensityC1 = LaneTotals.SelectMany(l => l.C1Int).DefaultIfEmpty(0).Average();

                // Pooled counts across lanes for this read, with the same zero guard as the run
                // level.
                var totalCalls = LaneTotals.Sum(l => l.TotalUseableCalls);
                if (totalCalls > 0)
                {
                    // For example, 3,000 calls at Q30 or above out of 4,000 useable calls gives
                    // 75.
                    readSummary.GtQ30Percent = (100.0f * LaneTotals.Sum(l => l.UseableCallsGtQ30)) / totalCalls;
                }
                var totalCallsLast10 = LaneTotals.Sum(l => l.TotalUseableCallsLast10Cycles);
                if (totalCallsLast10 > 0)
                {
                    // Ratio of above-Q30 calls to all calls within the read's last ten cycles.
                    readSummary.GtQ30PercentLast10Cycles = (100.0f * LaneTotals.Sum(l => l.UseableCallsGtQ30Last10Cycles)) / totalCallsLast10;
                }

                return readSummary;
            }
        }

        /// <summary>     Helper class for storing data about a Lane. </summary>
        private class TempLaneData
        {
            /// <summary> Gets the lane. </summary>
            /// <value> The lane. </value>
            public int Lane { get; private set; }
            /// <summary> The raw densities. </summary>
            public List<float> RawDensities = new List<float>();
            /// <summary> The raw counts. </summary>
            public List<float> RawCounts = new List<float>();
            /// <summary> The PF counts. </summary>
            public List<float> PFCounts = new List<float>();
            /// <summary> The PF densities. </summary>
            public List<float> PFDensities = new List<float>();
            /// <summary> The percent pf. </summary>
            public List<float> PercentPF = new List<float>();
            /// <summary> The phasing. </summary>
            public List<float> Phasing = new List<float>();
            /// <summary> The pre phasing. </summary>
            public List<float> PrePhasing = new List<float>();
            /// <summary> The percent aligned. </summary>
            public List<float> PercentAligned = new List<float>();
            /// <summary> The error rate. </summary>
            public List<float> ErrorRate = new List<float>();
            /// <summary> The error rate35. </summary>
            public List<float> ErrorRate35 = new List<float>();
            /// <summary> The error rate50. </summary>
            public List<float> ErrorRate50 = new List<float>();
            /// <summary> The error rate75. </summary>
            public List<float> ErrorRate75 = new List<float>();
            /// <summary> The error rate100. </summary>
            public List<float> ErrorRate100 = new List<float>();
            /// <summary> The C1 int. </summary>
            public List<float> C1Int = new List<float>();
            /// <summary> Initializes a new instance of the <see cref="TempLaneData" /> class. </summary>
            /// <param name="lane"> The lane. </param>
            public TempLaneData(int lane)
            {
                // Lane is set only here, so it stays fixed for the object's life.
                Lane = lane;
            }
            /// <summary>     The use able calls gt q30 last10 cycles. </summary>
            public long UseableCallsGtQ30Last10Cycles;
            /// <summary>     The total use able calls last10 cycles. </summary>
            public long TotalUseableCallsLast10Cycles;
            /// <summary>     The use able calls gt q30. </summary>
            public long UseableCallsGtQ30;
            /// <summary>     The total use able calls. </summary>
            public long TotalUseableCalls;
            /// <summary>     The total use able calls projected. </summary>
            public long TotalUseableCallsProjected;
            /// <summary> Summarizes this instance. </summary>
            /// <param name="cycleStatus"> The cycle status. </param>
            /// <returns> LaneSummary. </returns>
            public LaneSummary Summarize(CycleStatusSummary cycleStatus)
            {
                // Each list is reduced through GetStats. Reads and ReadsPf are plain sums cast to
                // long.
                var summary = new LaneSummary(Lane)
                                {
                                    CycleStatus = cycleStatus,
                                    IntensityC1 = C1Int.GetStats(),
                                    Density = RawDensities.GetStats(),
                                    ClusterCount = RawCounts.GetStats(),
                                    ClustersCountPf = PFCounts.GetStats(),
                                    ClusterDensityPf = PFDensities.GetStats(),
                                    ClusterDensityPfPercent = PercentPF.GetStats(),
                                    ErrorRate = ErrorRate.GetStats(),
                                    ErrorRate100 = ErrorRate100.GetStats(),
                                    ErrorRate35 = ErrorRate35.GetStats(),
                                    ErrorRate50 = ErrorRate50.GetStats(),
                                    ErrorRate75 = ErrorRate75.GetStats(),
                                    AlignedPercent = PercentAligned.GetStats(),
                                    Phasing = Phasing.GetStats(),
                                    PrePhasing = PrePhasing.GetStats(),
                                    Reads = (long)RawCounts.Sum(),
                                    ReadsPf = (long)PFCounts.Sum(),
                                    YieldG = TotalUseableCalls / 1.0E9F,
                                    YieldGProjected = TotalUseableCallsProjected / 1.0E9F,
                                    PrcGtQ30 = 100.0f * UseableCallsGtQ30 / TotalUseableCalls,
                                    PrcGtQ30Last10Cycles = 100.0f * UseableCallsGtQ30Last10Cycles / TotalUseableCallsLast10Cycles
                                };
                // YieldG divides calls by one billion, so 2,500,000,000 useable calls give 2.5.
                // For example, PrcGtQ30 with 800 above-Q30 calls of 1,000 gives 80.
                return summary;
            }
        }
        /// <summary>     The add tile data. </summary>
        /// <param name="laneData">    The laneData parameter. </param>
        /// <param name="tileData">    The tile data. </param>
        /// <param name="read"> The read parameter. </param>
        private static void AddTileData(TempLaneData laneData, TileMetricSet tileData, Read read)
        {
            // Every tile in the lane is read for each read, while phasing and aligned values are
            // chosen by read number.
            var laneMetrics = tileData.GetMetricsInLane(laneData.Lane);
            foreach (var metric in laneMetrics)
            {
                // PF count and PF density are added together only when the PF count is a number,
                // which keeps the two lists the same length.
                if (!float.IsNaN(metric.ClusterCountPf))
                {
                    laneData.PFCounts.Add(metric.ClusterCountPf);
                    laneData.PFDensities.Add(metric.ClusterDensityPf);
                }
                // Raw count and density need a nonzero, non-NaN count, which also keeps the
                // PercentPF division below from dividing by zero.
                if (metric.ClusterCount != 0 && !float.IsNaN(metric.ClusterCount))
                {
                    laneData.RawCounts.Add(metric.ClusterCount);
                    laneData.RawDensities.Add(metric.ClusterDensity);
                    // For example, 800 PF clusters out of 1,000 gives 80.
                    laneData.PercentPF.Add(100 * metric.ClusterCountPf / metric.ClusterCount);
                }
                else
                {
                    // Tiles without a useable count add 0, so PercentPF gets one entry for every
                    // tile.
                    laneData.PercentPF.Add(0);
                }

                // Values are keyed by read number, and a tile with no entry for this read adds
                // nothing to the list.
                if (metric.PercentPhasing.ContainsKey(read.Number))
                {
                    laneData.Phasing.Add(metric.PercentPhasing[read.Number]);
                }
                if (metric.PercentPrephasing.ContainsKey(read.Number))
                {
                    laneData.PrePhasing.Add(metric.PercentPrephasing[read.Number]);
                }
                if (metric.PercentAligned.ContainsKey(read.Number))
                {
                    laneData.PercentAligned.Add(metric.PercentAligned[read.Number]);
                }
            }
        }

        /// <summary>     The add extraction data. </summary>
        /// <param name="laneData">         The laneData parameter. </param>
        /// <param name="extractionData">   The extraction data. </param>
        /// <param name="read">             The read parameter. </param>
        /// <param name="extractionChannel"> The extraction channel. </param>
        private static void AddExtractionData(TempLaneData laneData, ExtractionMetricSet extractionData, Read read, int extractionChannel)
        {
            // Only the read's first cycle is used, so C1Int holds each tile's intensity at the
            // start of the read.
            var tiles = extractionData.GetTiles(laneData.Lane);
            foreach (var tile in tiles)
            {
                var metric = extractionData.GetMetric(laneData.Lane, tile, read.FirstCycle);
                // Tiles with no extraction metric at that cycle are skipped.
                if (metric != null)
                {
                    // extractionChannel is the element-0 offset computed in GetRunSummary.
                    var intensity = metric.Intensities[extractionChannel];
                    laneData.C1Int.Add(intensity);
                }
            }
        }

        /// <summary>     The add error data. </summary>
        /// <param name="laneData">  The laneData parameter. </param>
        /// <param name="errorData"> The error data. </param>
        /// <param name="read">      The read parameter. </param>
        private static void AddErrorData(TempLaneData laneData, ErrorMetricSet errorData, Read read)
        {
            var tiles = errorData.GetTiles(laneData.Lane);
            foreach (var tile in tiles)
            {
                // Error metrics are limited to the cycles returned by GetReadCycles(true) for this
                // read.
                var metrics = errorData.GetMetricsByCycle(laneData.Lane, tile, read.GetReadCycles(true)).ToArray();
                if (metrics.Any())
                {
                    // The tile's progress into the read, on the relative scale that
                    // GetCycleRelativeToRead(…, true) returns.
                    var lastCycle = read.GetCycleRelativeToRead(metrics.Max(m => m.Cycle), true);
                    // The plain mean of the error rate over every cycle the tile has in this read.
                    laneData.ErrorRate.Add(metrics.Average(m => m.ErrorRate));
                    // A bucket is filled only once the tile has reached its cycle. For example, a
                    // lastCycle of 60 adds ErrorRate35 and ErrorRate50 but not ErrorRate75 or
                    // ErrorRate100.
                    if (lastCycle >= 35)
                    {
                        // The mean over cycles the read contains, up to relative cycle 35.
                        laneData.ErrorRate35.Add(metrics.Where(m => read.ContainsCycle(m.Cycle, true) && read.GetCycleRelativeToRead(m.Cycle, true) <= 35).Average(m => m.ErrorRate));
                    }
                    if (lastCycle >= 50)
                    {
                        // Same rule as ErrorRate35, with a cut-off at relative cycle 50.
                        laneData.ErrorRate50.Add(metrics.Where(m => read.ContainsCycle(m.Cycle, true) && read.GetCycleRelativeToRead(m.Cycle, true) <= 50).Average(m => m.ErrorRate));
                    }
                    if (lastCycle >= 75)
                    {
                        // Same rule, with a cut-off at relative cycle 75.
                        laneData.ErrorRate75.Add(metrics.Where(m => read.ContainsCycle(m.Cycle, true) && read.GetCycleRelativeToRead(m.Cycle, true) <= 75).Average(m => m.ErrorRate));
                    }
                    if (lastCycle >= 100)
                    {
                        // Same rule, with a cut-off at relative cycle 100.
                        laneData.ErrorRate100.Add(metrics.Where(m => read.ContainsCycle(m.Cycle, true) && read.GetCycleRelativeToRead(m.Cycle, true) <= 100).Average(m => m.ErrorRate));
                    }
                }
            }
        }

        /// <summary>     The add quality data. </summary>
        /// <param name="laneData">              The laneData parameter. </param>
        /// <param name="qscoreMetricSet">       The qscore metric set. </param>
        /// <param name="collapsedMetricSet">    The collapsed metric set. </param>
        /// <param name="read">                  The read parameter. </param>
        private static void AddQualityData(TempLaneData laneData, QScoreMetricSet qscoreMetricSet,
                                           CollapsedQScoreMetricSet collapsedMetricSet, Read read)
        {
            // Collapsed Q-score metrics are used when they have data, and the full histogram set
            // otherwise.
            if (collapsedMetricSet.HasData)
            {
                var tiles = collapsedMetricSet.GetTiles(laneData.Lane);
                foreach (var tile in tiles)
                {
                    // Only the cycles of this read are counted as actual calls.
                    var metrics = collapsedMetricSet.GetMetricsByCycle(laneData.Lane, tile, read.GetReadCycles(true)).ToArray();
                    // A tile with no metrics in this read yet gets only a projection, and the
                    // continue skips every actual count.
                    if (!metrics.Any())
                    {
                        var allMetrics = collapsedMetricSet.GetMetricsForTile(laneData.Lane, tile).ToArray();
                        if (allMetrics.Any())
                        {
                            // The mean Total per cycle over all the tile's metrics. For example,
                            // totals summing to 3,000 over 3 metrics give 1,000 per cycle, which
                            // becomes 150,000 with 150 useable cycles.
                            var avgCallsPerCyc = allMetrics.Sum(m => m.Total) / (double)allMetrics.Count();
                            // Adding 0.5 before the cast to long rounds a positive projection to
                            // the nearest whole call.
                            laneData.TotalUseableCallsProjected += (long)(avgCallsPerCyc * read.UseableCycles + 0.5);
                        }
                        continue;
                    }

                    // Element 1 of Over2030 is what gets counted as calls at Q30 or above.
                    laneData.UseableCallsGtQ30 += metrics.Sum(m => m.Over2030[1]);
                    // The last ten cycles are those after LastCycle - 10. For example, a LastCycle
                    // of 151 covers cycles 142 to 151.
                    laneData.UseableCallsGtQ30Last10Cycles += metrics.Where(m => m.Cycle > read.LastCycle - 10).Sum(m => m.Over2030[1]);
                    var total = metrics.Sum(m => m.Total);
                    laneData.TotalUseableCalls += total;
                    laneData.TotalUseableCallsLast10Cycles += metrics.Where(m => m.Cycle > read.LastCycle - 10).Sum(m => m.Total);
                    // Scales the calls seen so far up to the full useable length of the read. For
                    // example, 4,000,000 calls over 40 of 150 cycles projects to 15,000,000.
                    var totalProject = (double)read.UseableCycles / metrics.Length;
                    laneData.TotalUseableCallsProjected += (long)(total * totalProject + 0.5);
                }
            }
            else
            {
                // The histogram path does the same work as the collapsed path, summing histogram
                // bins instead of reading precomputed totals.
                var tiles = qscoreMetricSet.GetTiles(laneData.Lane);
                foreach (var tile in tiles)
                {
                    var metrics = qscoreMetricSet.GetMetricsByCycle(laneData.Lane, tile, read.GetReadCycles(true)).ToArray();
                    if (!metrics.Any())
                    {
                        var allMetrics = qscoreMetricSet.GetMetricsForTile(laneData.Lane, tile).ToArray();
                        if (allMetrics.Any())
                        {
                            // The average per metric of the summed histogram bins, used to project
                            // a tile that has no cycles in this read.
                            double avgCallsPerCyc = 0;
                            foreach (var m in allMetrics)
                            {
                                avgCallsPerCyc += m.QScoreHist.Sum(x => (int)x);
                            }
                            avgCallsPerCyc /= allMetrics.Count();
                            // Projection for a tile with no data yet, rounded by adding 0.5 before
                            // the cast to long.
                            laneData.TotalUseableCallsProjected += (long)(avgCallsPerCyc * read.UseableCycles + 0.5);
                        }
                        continue;
                    }

                    // The same scale factor as the collapsed path: useable cycles divided by
                    // cycles present.
                    var totalProject = (double)read.UseableCycles / metrics.Length;
                    // The histogram bin where the Q30 count starts. Bins from this one upward
                    // count as Q30 or above.
                    var idx = QScoreMetricLogic.GetIndexForQValue(qscoreMetricSet, 30);
                    // The number of histogram bins to scan for each metric.
                    var numQVals = qscoreMetricSet.NumQVals();
                    foreach (var metric in metrics)
                    {
                        long total = 0;
                        // Walks the bins from highest to lowest with a running total. When it
                        // reaches idx, the total covers bins idx and above, and at the end it
                        // covers every bin. For example, bins [5, 10, 20, 65] with idx 2 give 85
                        // above Q30 and 100 in all.
                        for (var i = numQVals - 1; i >= 0; i--)
                        {
                            total += metric.QScoreHist[i];
                            if (i == idx)
                            {
                                // The running total at idx is added once per metric as calls at
                                // Q30 or above.
                                laneData.UseableCallsGtQ30 += total;
                                // The same amount also counts toward the last-ten-cycles figure
                                // when this cycle falls in that window.
                                if (metric.Cycle > read.LastCycle - 10)
                                {
                                    laneData.UseableCallsGtQ30Last10Cycles += total;
                                }
                            }
                        }
                        // After the loop, total holds every call for the cycle, and it is added to
                        // the last-ten total inside that window.
                        if (metric.Cycle > read.LastCycle - 10)
                        {
                            laneData.TotalUseableCallsLast10Cycles += total;
                        }
                        // Each cycle's full call count adds to the actual total and, scaled by
                        // totalProject and rounded, to the projected total.
                        laneData.TotalUseableCalls += total;
                        laneData.TotalUseableCallsProjected += (long)(total * totalProject + 0.5);
                    }

                }
            }
        }
    }
}

using InterOp.Model;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;
using InterOp.Logic.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using InterOp.Logic.Metrics;

namespace InterOp.Logic
{
    /// <summary>
    /// Extenions methods to simplify interaction with RunMetric class
    /// </summary>
    public static class RunMetricExtensions
    {
        #region CycleMetrics

        /// <summary>
        /// Get all cycle data for the given arguments.
        ///   - The returned list can be as big as 1 to 8 (1 metric per lane)
        ///   - 0 to 4 if the metric type is only Base Specific and no base filter is given
        ///   - it will only ever return a big as n chanels for metrics that are channel specific
        /// </summary>
        /// <param name="runMetrics">Metric run metrics</param>
        /// <param name="metricsType">The type of metric to retrieve data for</param>
        /// <param name="cycle">Which cycle of data to retrieve</param>
        /// <param name="filterOptions">Filter arguments to use (will determine which channel, base and read that needs to be parsed)</param>
        /// <param name="cumQscore">If True all q20 and q30 data will be cumulative (e.g. Q30 = %bases >= 30)</param>
        /// <returns>
        /// A List of floats for each lane.  This list can be anywhere from 1 to 8 entries, and may contain a variable number of entries.
        /// The range of entries is based on
        ///   * If the metric type is channel specific (channel == null) -> 1 entry per channel
        ///   * If the metric type is base specific (Base == null) -> 1 entry per base
        /// 
        /// Another way to look at this, is the overall length of the array is based on the parameters that are defaulted, and NOT given data,
        /// (e.g. parameters that are used for filtering, not for the parsing of the tiles).
        /// </returns>
        public static List<List<float>> GetCycleMetrics(this RunMetrics runMetrics, MetricType metricsType, int cycle, FilterOptions filterOptions, bool cumQscore)
        {
            // Validate parameters to make sure they are not out of range
            filterOptions.Validate(metricsType);

            // Initialize metric lane values
            List<List<float>> cycleVals = new List<List<float>>();

            // Optimize to extract out commonly used variables
            List<string> channels = runMetrics.Run.Flowcell.ImageChannels;
            // Holds every value of Base, so the base-specific path makes one call per enum member;
            // the lists set up further down are a fixed four, so Base must keep exactly four
            // members or the index b goes out of range.
            Base[] bases = (Base[])Enum.GetValues(typeof(Base));

            // Collect metric data (e.g. lane based metric vs a nucleotide based metric, etc)
            if (metricsType.IsChannelMetric() && filterOptions.Channel == null)
            {
                // Initialize a metric list per channel per lane
                for (int c = 0; c < channels.Count; c++)
                {
                    // One list per image channel, in the order of ImageChannels, so index c in the
                    // tile loop lines up with the same channel name.
                    cycleVals.Add(new List<float>());
                }
            }
            else if (metricsType.IsBaseMetric() && filterOptions.Base == null)
            {
                // Initialize a metric list per nucleotide per lane
                for (int b = 0; b < 4; b++)
                {
                    // Four lists, one per Base value in enum order; index b in the tile loop
                    // relies on this count matching bases.Length.
                    cycleVals.Add(new List<float>());
                }
            }
            else
            {
                // Initialize a metric list per lane (metric is either not channel specific or base specific or specific channel/base are given)
                cycleVals.Add(new List<float>());
            }

            // Parse out cycle values
            foreach (KeyValuePair<int,int> key in runMetrics.GetFilteredTileSet(metricsType, filterOptions))
            {
                // Parse out lane and tile (they are stored in the tile set using 1 based lane and tile values)
                int lane = key.Key;
                // Lane and tile are never checked here; tiles without data for this cycle return
                // NaN and are left out, so a list can end up shorter than the tile set or empty.
                int tile = key.Value;

                // This test must match the one used when the lists were set up, or the list count
                // and the index used below no longer agree.
                if (metricsType.IsChannelMetric() && filterOptions.Channel == null)
                {
                    for (int c = 0; c < channels.Count; c++)
                    {
                        // metric values will be determined by # of channels (1 per)
                        float val = runMetrics.GetCycleMetricValue(lane, tile, cycle, metricsType, channels[c], null, null);   
                        
                        // Only add a valid value (valid values treat NaN as a no value)
                        if (!float.IsNaN(val))
                        {
                            // Values from every lane go into the same channel list, so one list
                            // mixes all filtered lanes rather than holding one lane.
                            cycleVals[c].Add(val);
                        }
                    }
                }
                else if (metricsType.IsBaseMetric() && filterOptions.Base == null)
                {
                    // Each base is asked for on its own; cumQscore is not passed on this path, so
                    // it only counts in the single-value branch.
                    for (int b = 0; b < bases.Length; b++)
                    {
                        // metric values will be determined by # of bases (1 per)
                        float val = runMetrics.GetCycleMetricValue(lane, tile, cycle, metricsType, null, bases[b], null);
                        
                        // Only add a valid value (valid values treat NaN as a no value)
                        if (!float.IsNaN(val))
                        {
                            // List b holds the values for bases[b] across all filtered tiles.
                            cycleVals[b].Add(val);
                        }
                    }
                } else
                {
                    // Measurements are not channel specific nor base specific - only a single reading
                    float val = runMetrics.GetCycleMetricValue(lane, tile, cycle, metricsType, metricsType.IsChannelMetric() ? filterOptions.Channel : null,
                                                                                              metricsType.IsBaseMetric() ? filterOptions.Base : null , null, cumQscore);
                    
                    // Only add a valid value (valid values treat NaN as a no value)
                    if (!float.IsNaN(val))
                    {
                        // Only the single-value path passes cumQscore, since Q20 and Q30 are
                        // neither channel nor base metrics.
                        cycleVals[0].Add(val);
                    }
                }
            }

            // An empty tile set gives lists that exist but hold no values.
            return cycleVals;
        }
        
        /// <summary>
        /// Gets the cycle value for a given set of parameters
        /// </summary>
        /// <param name="runMetric">Metric data as parsed by IntOp</param>
        /// <param name="lane">The lane number [1-8]</param>
        /// <param name="tile">The tile for a lane [1-5|100-999|1##-4##|1101-1168|1101-2416|etc]</param>
        /// <param name="cycle">The cycle number [1-(# of cycles)]</param>
        /// <param name="metricsType">The type of metric to retrieve</param>
        /// <param name="channel">The channel to retrieve data for (only applicable to Extraction metrics)</param>
        /// <param name="nucleotide">The nucleotide to retrieve data for (only applicable to Quality metrics)</param>
        /// <param name="readErrorIndex">The read number to retrieve data for (only applicable to Error metrics)</param>
        /// <param name="cum">(Optional) Only used when metricsType is a Q score.  When true, all counts > Q will also be included in the Q count</param>
        /// <returns>A floating point value representing the value found for the given metric for the given parameters, or NaN if value isn't found</returns>
        public static float GetCycleMetricValue(this RunMetrics runMetric, int lane, int tile, int cycle, MetricType metricsType, string channel, Base? nucleotide, int? readErrorIndex, bool cum = false)
        {
            // Lane metrics such as Density come from tile metrics and have no cycle, so they are
            // turned away here.
            if (!metricsType.IsCycleMetric())
            {
                throw new ArgumentException(string.Format("Cannot get cycle metric value for metric '{0}'", metricsType));
            }
            // A channel-specific metric cannot be read without naming the channel; the caller has
            // to choose one.
            if (metricsType.IsChannelMetric() && channel == null)
            {
                throw new ArgumentException(string.Format("Must specify channel for metric '{0}'", metricsType));
            }
            if (metricsType.IsBaseMetric() && nucleotide == null)
            {
                throw new ArgumentException(string.Format("Must specify base for metric '{0}'", metricsType));
            }

            float val = float.NaN;
            // Set in the Q score cases to tell whether the scores are stored as binned values,
            // which changes how the histogram is read.
            bool noCollapsedQmetrics = false;

            switch (metricsType)
            {
                case MetricType.Correction:
                case MetricType.FWHM:
                case MetricType.Fwhm:
                    // Correction and Extraction both read the same extraction record; only the
                    // last argument of GetChannelValue differs (true for Correction).
                    ExtractionMetric m = runMetric.ExtractionData.GetMetric(lane, tile, cycle);

                    if (m != null)
                    {
                        val = m.GetChannelValue(channel, runMetric.Run.Flowcell.ImageChannels, true);
                    }
                    break;

                case MetricType.Extraction:
                case MetricType.Intensity:
                case MetricType.ExtractionIntensity:
                case MetricType.ExtractionV1:
                case MetricType.IntensityCycle1:
                case MetricType.FirstCycleIntensity:
                    m = runMetric.ExtractionData.GetMetric(lane, tile, cycle);

                    if (m != null)
                    {
                        // Metric is channel based
                        val = m.GetChannelValue(channel, runMetric.Run.Flowcell.ImageChannels, false);  // Any modifications to data may change result of reported extraction (false = Extraction)
                    }
                    break;
                case MetricType.ErrorRate:
                case MetricType.ErrRate:
                    ErrorMetric e = runMetric.ErrorData.GetMetric(lane, tile, cycle);

                    if (e != null)
                    {
                        // Only report error rate for cycles that are not the last cycle of a read
                        bool indexReadCycle = false;
                        // Every read is checked, so a cycle that ends any read gives NaN, not just
                        // one that ends an index read.
                        foreach (Read read in runMetric.Run.Reads)
                        {
                            if (read.LastCycle == cycle)
                            {
                                indexReadCycle = true;
                            }
                        }
                        // The last cycle of a read is skipped, so those cycles give NaN even if an
                        // error record exists.
                        if (indexReadCycle == false)
                        {
                            val = e.ErrorRate;
                        }
                    }
                    break;

                case MetricType.PercentBase:
                case MetricType.BasePercent:
                    CorrectedIntMetric call = runMetric.CorrectedIntensityData.GetMetric(lane, tile, cycle);

                    // The nucleotide check only matters if this metric is not marked as
                    // base-specific; if it is, the guard above already throws.
                    if (call != null && nucleotide != null)
                    {
                        val = call.PercentBase(nucleotide.Value);
                    }
                    break;

                case MetricType.PercentNoCalls:
                    call = runMetric.CorrectedIntensityData.GetMetric(lane, tile, cycle);

                    // No-calls as a share of every cluster, called and uncalled together.
                    if (call != null && call.TotalCalls() + call.GetNoCalls() != 0)
                    {
                        val = 100f * call.GetNoCalls() / (call.TotalCalls() + call.GetNoCalls());
                    }
                    break;

                case MetricType.CorrectedIntAll:
                case MetricType.CorrectedIntensity:
                case MetricType.Corrected:
                    call = runMetric.CorrectedIntensityData.GetMetric(lane, tile, cycle);

                    if (call != null && nucleotide != null)
                    {
                        val = call.GetCorrectedIntAll(nucleotide.Value);
                    }
                    break;

                case MetricType.SignalToNoise:
                    call = runMetric.CorrectedIntensityData.GetMetric(lane, tile, cycle);

                    // Signal to noise is one value per tile and cycle and does not look at
                    // nucleotide.
                    if (call != null)
                    {
                        val = call.SignalToNoise;
                    }
                    break;

                case MetricType.CorrectedIntCalled:
                case MetricType.CalledIntensity:
                case MetricType.CalledByCycle:
                    call = runMetric.CorrectedIntensityData.GetMetric(lane, tile, cycle);

                    if (call != null && nucleotide != null)
                    {
                        val = call.GetCorrectedIntCalled(nucleotide.Value);
                    }
                    break;

                case MetricType.PercentIntensityAfterN:
                case MetricType.PercentCorrectedInt:
                    call = runMetric.CorrectedIntensityData.GetMetric(lane, tile, cycle);

                    if (call != null && nucleotide != null)
                    {
                        val = call.PercentInt(nucleotide.Value);
                    }
                    break;

                case MetricType.PercentIntensityAfterNCalled:
                case MetricType.PercentCalledInt:
                    call = runMetric.CorrectedIntensityData.GetMetric(lane, tile, cycle);

                    if (call != null && nucleotide != null)
                    {
                        val = call.PercentIntCalled(nucleotide.Value);
                    }
                    break;

                case MetricType.Q30:
                case MetricType.Q30Percent:
                    CollapsedQScoreMetric cqm = runMetric.CollapsedQScoreData.GetMetric(lane, tile, cycle);
                    QScoreMetric qm = null;
                    List<QScoreBin> bins = null;

                    // Lane-level Q scores come first when present; they are fetched with tile 0
                    // because they are kept per lane, so every tile in a lane gets the same
                    // histogram.
                    if (runMetric.QscoreByLaneData.HasData)
                    {
                        qm = runMetric.QscoreByLaneData.GetMetric(lane, 0, cycle);
                        bins = runMetric.QscoreByLaneData.QScoreBins;
                        // When the Q scores are binned, the bin table must be passed so the
                        // percent is worked out from bin values and not raw Q values.
                        noCollapsedQmetrics = runMetric.QscoreByLaneData.IsCompressed;
                    }
                    else
                    {
                        qm = runMetric.QscoreData.GetMetric(lane, tile, cycle);
                        bins = runMetric.QscoreData.QScoreBins;
                        noCollapsedQmetrics = runMetric.QscoreData.IsCompressed;
                    }

                    // A collapsed record always wins over the full histogram, even when lane-level
                    // data was loaded.
                    if (cqm != null)
                    {
                        // With cum true the result is the percent of bases at or above Q30;
                        // otherwise it is whatever PercentOver gives without the cumulative flag.
                        val = cqm.PercentOver(30, cum);
                    }
                    else if (noCollapsedQmetrics && qm != null)
                    {
                        // Get actual q30 since collapsedQmetric is not available
                        val = qm.PercentOver(30, bins, cum);
                    } 
                    else if (qm != null)
                    {
                        // Get actual q30 from default scoring matrix since collapsedQmetric is not available
                        val = qm.PercentOver(30, cum);
                    }
                    break;

                case MetricType.Q20:
                case MetricType.Q20Percent:
                    cqm = runMetric.CollapsedQScoreData.GetMetric(lane, tile, cycle);
                    qm = null;
                    bins = null;

                    // Go through the lane metrics first to obtain better metrics
                    if (runMetric.QscoreByLaneData.HasData)
                    {
                        // Same lookup order as Q30: lane-level data (tile 0) before per-tile data.
                        qm = runMetric.QscoreByLaneData.GetMetric(lane, 0, cycle);
                        bins = runMetric.QscoreByLaneData.QScoreBins;
                        noCollapsedQmetrics = runMetric.QscoreByLaneData.IsCompressed;
                    }
                    else
                    {
                        qm = runMetric.QscoreData.GetMetric(lane, tile, cycle);
                        bins = runMetric.QscoreData.QScoreBins;
                        noCollapsedQmetrics = runMetric.QscoreData.IsCompressed;
                    }

                    // Same fallback order as Q30: collapsed record, then binned histogram, then
                    // plain histogram.
                    if (cqm != null)
                    {
                        val = cqm.PercentOver(20, cum);
                    }
                    else if (noCollapsedQmetrics && qm != null)
                    {
                        // Get actual q20 since collapsedQmetric is not available
                        val = qm.PercentOver(20, bins, cum);
                    }
                    else if (qm != null)
                    {
                        // Get actual q20 from default scoring matrix since collapsedQmetric is not available
                        val = qm.PercentOver(20, cum);
                    }
                    break;

                case MetricType.QScore:
                case MetricType.Qscore:
                case MetricType.QScoreMetric:
                case MetricType.QScoreMetricBinned:
                    cqm = runMetric.CollapsedQScoreData.GetMetric(lane, tile, cycle);
                    qm = null;
                    bins = null;

                    // Go through the lane metrics first to obtain better metrics
                    if (runMetric.QscoreByLaneData.HasData) {
                        qm = runMetric.QscoreByLaneData.GetMetric(lane, 0, cycle);
                        bins = runMetric.QscoreByLaneData.QScoreBins;
                        noCollapsedQmetrics = runMetric.QscoreByLaneData.IsCompressed;
                    }
                    else
                    {
                        qm = runMetric.QscoreData.GetMetric(lane, tile, cycle);
                        bins = runMetric.QscoreData.QScoreBins;
                        noCollapsedQmetrics = runMetric.QscoreData.IsCompressed;
                    }

                    // A median of 0 in the collapsed record means no data, so it falls back to the
                    // histogram instead of reporting 0.
                    if (cqm != null && cqm.MedianQScore > 0)
                    {
                        // if median is 0, then no data to get actual median (don't do anything, just use default value of NaN)
                        val = cqm.MedianQScore;
                    }
                    else if (qm != null)
                    {
                        // Use the Q Score histogram
                        val = qm.GetMedianScore(noCollapsedQmetrics ? bins : null);

                        // A median of 0 or below is treated as no value so it is left out of the
                        // results like other missing data.
                        if (val <= 0)
                        {
                            // Q score returns a no valid q score when the value is 0 (to keep consistent with other clients)
                            val = float.NaN;
                        }
                    }

                    break;
            }

            // NaN when the record is missing, or when the metric type has no case here, such as
            // FwhmGrid.
            return val;
        }

        #endregion

        #region LaneMetrics

        /// <summary>
        /// Get lane data for the given arguments (e.g. there will be 1 data point per lane)
        /// </summary>
        /// <param name="runMetrics">Metric data as parsed by IntOp</param>
        /// <param name="metricsType">The type of metric to retrieve data for</param>
        /// <param name="filterOptions">Filter arguments to use (will determine which channel, base and read that needs to be parsed)</param>
        /// <returns>
        /// A List of floats for each lane.  This list can be anywhere from 1 to 8 entries, and may contain a variable number of entries.
        /// </returns>
        public static List<float>[] GetLaneMetrics(this RunMetrics runMetrics, MetricType metricsType, FilterOptions filterOptions)
        {
            // Validate parameters to make sure they are not out of range
            filterOptions.Validate(metricsType);

            // Initialize lane values
            List<float>[] laneVals = new List<float>[runMetrics.Run.Flowcell.LaneCount];

            // One list per lane from the flowcell's lane count; index l is lane l+1.
            for (int l = 0; l < laneVals.Length; l++ )
            {
                laneVals[l] = new List<float>();
            }

            // Parse out lane values
            foreach (KeyValuePair<int, int> key in runMetrics.GetFilteredTileSet(metricsType, filterOptions))
            {
                // Parse out lane and tile (they are stored in the tile set using 1 based lane and tile values)
                int lane = key.Key;
                int tile = key.Value;

                float val = runMetrics.GetLaneMetricValue(lane, tile, metricsType, filterOptions);

                if (!float.IsNaN(val))
                {
                    // Tile set lanes start at 1; a lane above LaneCount would go out of range
                    // here.
                    laneVals[lane - 1].Add(val);
                }
            }

            return laneVals;
        }

        /// <summary>
        /// Gets the lane value of specified type for the given tile
        /// </summary>
        /// <param name="runMetric">Metric data as parsed by IntOp</param>
        /// <param name="lane">Lane to retrieve metric value for</param>
        /// <param name="tile">Tile to retrieve value for (which is located in the given lane)</param>
        /// <param name="metricsType">Type of metric to retrieve</param>
        /// <param name="options">Argument to specify a read (which is only for read specific metrics, e.g. MetricType.Percent and MetricType.Phased)</param>
        /// <returns>A floating point value representing the value found for the given metric for the given parameters, or NaN if value isn't found</returns>
        public static float GetLaneMetricValue(this RunMetrics runMetric, int lane, int tile, MetricType metricsType, FilterOptions options)
        {
            // Initialize to default to no value found
            float laneVal = float.NaN;

            // Find the tile metric of interest (or return default if none found)
            TileMetric tm = runMetric.TileMetricData.GetMetric(lane, tile);

            // No tile record means no lane value at all; returned before the options are checked.
            if (tm == null)
            {
                return laneVal;
            }

            // Make sure options are validated before attempting to parse them
            options.Validate(metricsType);

            // Metrics are either from tile metrics or derived from them (e.g. tile metric data is required to load the new value)
            float numClusters;
            float? aligned;
            switch (metricsType)
            {
                case MetricType.Density:
                case MetricType.ClusterDensityRaw:
                case MetricType.CountDensity:
                    // When the reported density is NaN or infinite, it is worked out from the
                    // cluster count divided by 5.759712; either way /1000 gives K/mm2, e.g.
                    // density 250000 gives 250.
                    laneVal = float.IsNaN(tm.ClusterDensity) || float.IsInfinity(tm.ClusterDensity) ? tm.ClusterCount / 5.759712f / 1000 : tm.ClusterDensity / 1000;  // Convert to K/mm2
                    break;

                case MetricType.DensityPF:
                case MetricType.Density_Pf:
                case MetricType.PfDensity:
                case MetricType.ClusterDensityPf:
                    laneVal = float.IsNaN(tm.ClusterDensityPf) || float.IsInfinity(tm.ClusterDensityPf) ? tm.ClusterCountPf / 5.759712f / 1000 : tm.ClusterDensityPf / 1000;  // Convert to K/mm2
                    break;

                case MetricType.Clusters:
                case MetricType.ClusterCount:
                case MetricType.ClustersRaw:
                    // E.g. 1,500,000 clusters gives 1.5.
                    laneVal = tm.ClusterCount / 1000000F;  // Convert to millions
                    break;

                case MetricType.ClustersPF:
                case MetricType.ClusterCountPF:
                case MetricType.ClusterCount_Pf:
                    laneVal = tm.ClusterCountPf / 1000000F;  // Convert to millions
                    break;

                case MetricType.Percent:
                case MetricType.PercentAligned:
                    // A read the tile has no aligned figure for gives NaN, and that tile is left
                    // out of the lane list.
                    if (tm.PercentAligned.ContainsKey(options.Read.Value))
                    {
                        laneVal = tm.PercentAligned[options.Read.Value];  
                    }
                    break;

                case MetricType.Phased:
                case MetricType.PhasingRate:
                case MetricType.PercentPhasing:
                    if (tm.PercentPhasing.ContainsKey(options.Read.Value))
                    {
                        laneVal = tm.PercentPhasing[options.Read.Value];
                    }
                    break;

                case MetricType.Prephased:
                case MetricType.PrephasingRate:
                case MetricType.PercentPrephasing:
                    if (tm.PercentPrephasing.ContainsKey(options.Read.Value))
                    {
                        laneVal = tm.PercentPrephasing[options.Read.Value]; 
                    }
                    break;

                case MetricType.PercentPf:
                case MetricType.PercentPassFilter:
                case MetricType.PercentPfClusters:
                    // PF clusters as a percent of all clusters; e.g. 750 of 1000 gives 75.
                    laneVal = tm.ClusterCountPf / tm.ClusterCount * 100;
                    break;

                case MetricType.Yield:
                    // Yield is PF clusters times the percent aligned for the read; e.g. 400000
                    // clusters at 50% gives 200000.
                    numClusters = tm.ClusterCountPf;

                    if (float.IsNaN(numClusters))
                    {
                        // With no PF count the density is multiplied by 5.759712, the reverse of
                        // the Density conversion above.
                        numClusters = tm.ClusterDensityPf * 5.759712f;
                    }

                    aligned = 0;
                    if (tm.PercentAligned.ContainsKey(options.Read.Value))
                    {
                        // Aligned percents under 0.1 count as 0, so near-zero alignment gives a
                        // yield of 0.
                        aligned = tm.PercentAligned[options.Read.Value] >= 0.1f ? tm.PercentAligned[options.Read.Value] : 0;
                    }

                    // A read with no aligned entry keeps aligned at 0, so yield is 0 here rather
                    // than NaN.
                    laneVal = numClusters * aligned.Value / 100;
                    break;
            }

            return laneVal;
        }

        #endregion

        #region RunMetric Helpers

        /// <summary>
        /// Gets the maximum cycle based on the given metric type
        ///  -> Q score - based on option aggregation (e.g. if there are collapsed metrics, then they may have a different count than non-collapsed ones)
        /// </summary>
        /// <param name="runMetric">Metric data as parsed by IntOp</param>
        /// <param name="metricsType">The type of metric to get the max cycle for</param>
        /// <returns>The maximum cycle based on the options and given metric type</returns>
        public static int GetMaxCycle(this RunMetrics runMetric, MetricType metricsType = MetricType.Any)
        {
            if (!metricsType.IsCycleMetric())
            {
                throw new ArgumentException(string.Format("Cannot get max cycle for metric '{0}'.  It is not a cycle metric", metricsType));
            }

            switch (metricsType)
            {
                case MetricType.Any:
                    // The highest cycle any cycle metric set holds.
                    return new[] { runMetric.ExtractionData.MaxCycle, runMetric.ImageData.MaxCycle, runMetric.QscoreData.MaxCycle,
                                   runMetric.QscoreByLaneData.MaxCycle, runMetric.CollapsedQScoreData.MaxCycle, runMetric.ErrorData.MaxCycle,
                                   runMetric.CorrectedIntensityData.MaxCycle, runMetric.RegistrationData.MaxCycle, runMetric.EmpiricalPhasingData.MaxCycle,
                                   runMetric.ColorMatrixData.MaxCycle, runMetric.FwhmGridData.MaxCycle }.Max();

                case MetricType.Correction:
                case MetricType.Extraction:
                case MetricType.Intensity:
                case MetricType.ExtractionIntensity:
                case MetricType.ExtractionV1:
                case MetricType.IntensityCycle1:
                case MetricType.FirstCycleIntensity:
                case MetricType.FWHM:
                case MetricType.Fwhm:
                    return runMetric.ExtractionData.MaxCycle;

                case MetricType.Q20:
                case MetricType.Q30:
                case MetricType.Q20Percent:
                case MetricType.Q30Percent:
                    // Q20 and Q30 read the collapsed cycle count when collapsed data exists, which
                    // GetCycleMetricValue also uses first.
                    if (!runMetric.CollapsedQScoreData.HasData)
                    {
                        return runMetric.QscoreData.MaxCycle;
                    }

                    return runMetric.CollapsedQScoreData.MaxCycle;

                case MetricType.QScore:
                case MetricType.Qscore:
                case MetricType.QScoreHistogram:
                case MetricType.QScoreMetric:
                case MetricType.QScoreMetricBinned:
                    // QScore checks lane-level data, not collapsed data, for its cycle count.
                    if (!runMetric.QscoreByLaneData.HasData)
                    {
                        return runMetric.QscoreData.MaxCycle;
                    }

                    return runMetric.QscoreByLaneData.MaxCycle;

                case MetricType.ErrorRate:
                case MetricType.ErrRate:
                    return runMetric.ErrorData.MaxCycle;

                case MetricType.PercentBase:
                case MetricType.CorrectedIntAll:
                case MetricType.CorrectedIntCalled:
                case MetricType.PercentIntensityAfterN:
                case MetricType.PercentIntensityAfterNCalled:
                case MetricType.SignalToNoise:
                case MetricType.BasePercent:
                case MetricType.CorrectedIntensity:
                case MetricType.Corrected:
                case MetricType.CalledIntensity:
                case MetricType.CalledByCycle:
                case MetricType.PercentCorrectedInt:
                case MetricType.PercentCalledInt:
                case MetricType.PercentNoCalls:
                    return runMetric.CorrectedIntensityData.MaxCycle;

                case MetricType.FwhmGrid:
                case MetricType.FWHMGridMetric:
                    return runMetric.FwhmGridData.MaxCycle;
            }

            // Reached by cycle metrics with no case above.
            throw new NotSupportedException(string.Format("Cannot get max cycle for metric '{0}'", metricsType));
        }

        #endregion
    }
}

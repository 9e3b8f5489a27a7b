/*
 * Produces flowcell heat-map data with one cell per tile, or one cell per subtile bin for the
 * PF-grid and FWHM-grid metrics. GetPlotData checks the filter, works out the grid size (lanes,
 * tile columns per lane, tiles down the lane, bins) and creates the FlowcellData. SetFlowcellData
 * then fills it by walking the filtered lane/tile pairs and reading each value from the source
 * that fits the metric type. While filling, it collects every accepted value and uses quartiles of
 * that list to set the colour-axis range. Finally GetPlotData sets the title, subtitle and axis
 * title.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using InterOp.Logic;
using InterOp.Logic.Metrics;
using InterOp.Logic.Utils;
using InterOp.Model;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;

namespace InterOp.Plot.Logic
{
    /// <summary>
    ///     Class supporting plot for flowcell data
    /// </summary>
    public class PlotDataFlowcell
    {
        /// <summary>
        ///     Get the plot data of a specific metrics type for a <see cref="RunMetrics" /> object
        /// </summary>
        /// <param name="runMetrics"></param>
        /// <param name="metricsType"></param>
        /// <param name="filterOptions"></param>
        /// <param name="cumQscore"></param>
        /// <returns></returns>
        public static FlowcellData GetPlotData(RunMetrics runMetrics, MetricType metricsType, FilterOptions filterOptions,
            bool cumQscore)
        {
            if (runMetrics == null)
            {
                return null;
            }

            // The filter is validated against the metric type before any of its fields is read
            // here or in SetFlowcellData.
            filterOptions.Validate(metricsType);

            // A one-by-one bin grid means one cell per tile. The grid metrics replace it with
            // their subtile bin counts and return null when their grid data is absent.
            var numBinsX = 1;
            var numBinsY = 1;

            if (metricsType.IsPfGridMetric())
            {
                if (!runMetrics.PfGridData.HasData) return null;
                numBinsX = runMetrics.PfGridData.NumBinsX;
                numBinsY = runMetrics.PfGridData.NumBinsY;
            }

            if (metricsType.IsFwhmGridMetric())
            {
                if (!runMetrics.FwhmGridData.HasData) return null;
                numBinsX = runMetrics.FwhmGridData.NumberOfGridsX;
                numBinsY = runMetrics.FwhmGridData.NumberOfGridsY;
            }

            var laneCount = runMetrics.Run.Flowcell.LaneCount;
            // Tile columns per lane are doubled only when both surfaces of a multi-surface run are
            // shown together, e.g. 3 swaths gives 6 columns. This is the same condition that
            // SetFlowcellData passes to GetPhysicalTileLocation, so tile positions fit the grid.
            var tilesPerLane =
                !runMetrics.SupportsMultiSurface || filterOptions.Surface != null
                    ? runMetrics.Run.Flowcell.SwathCount
                    : runMetrics.Run.Flowcell.SwathCount*2;

            // The third size is the tile count times the sections per lane.
            var flowcellData = new FlowcellData(laneCount, tilesPerLane,
                runMetrics.Run.Flowcell.TileCount*runMetrics.Run.Flowcell.SectionPerLane, numBinsX,
                numBinsY);

            SetFlowcellData(runMetrics, flowcellData, metricsType, filterOptions, cumQscore);

            flowcellData.Title = string.Format("{0} {1}", runMetrics.Run.Flowcell.Barcode, metricsType.GetDescription());

            // The "(Accumulated)" suffix is added only for ErrRate and PhasingRate when cumQscore
            // is set.
            if ((metricsType == MetricType.ErrRate || metricsType == MetricType.PhasingRate) && cumQscore)
            {
                flowcellData.Title += " (Accumulated)";
            }

            var subtitleParts = new List<string>();
            // Unlike the plot titles, the surface description goes into the subtitle for every
            // multi-surface run, whether or not a surface filter is set. The cycle description is
            // always included.
            if (runMetrics.SupportsMultiSurface)
            {
                subtitleParts.Add(filterOptions.GetSurfaceFilterDescription());
            }
            subtitleParts.Add(filterOptions.GetCycleFilterDescription());

            if (metricsType.IsChannelMetric())
            {
                subtitleParts.Add(filterOptions.GetChannelFilterDescription());
            }

            if (metricsType.IsBaseMetric())
            {
                subtitleParts.Add(filterOptions.GetBaseFilterDescription());
            }

            if (metricsType.IsReadMetric())
            {
                subtitleParts.Add(filterOptions.GetReadFilterDescription());
            }
            flowcellData.Subtitle = string.Join(" ", subtitleParts);
            flowcellData.Axis.Title = metricsType.GetDescription();

            return flowcellData;
        }

        /// <summary>
        ///     Set the data on the flowcell
        /// </summary>
        /// <param name="runMetrics"></param>
        /// <param name="flowcellData"></param>
        /// <param name="metricsType"></param>
        /// <param name="filterOptions"></param>
        /// <param name="cumQscore"></param>
        public static void SetFlowcellData(RunMetrics runMetrics, FlowcellData flowcellData, MetricType metricsType,
            FilterOptions filterOptions, bool cumQscore)
        {
            // SetFlowcellData is public, so it can also refill a FlowcellData that was created
            // elsewhere. It does nothing when there are no run metrics.
            if (runMetrics == null)
            {
                return;
            }

            // Holds every value that AddData accepted; it is used only to derive the axis range at
            // the end.
            var allData = new List<float>();

            // Each pair is a lane (Key) and a tile number (Value) that passed the filters for this
            // metric type.
            var tileSet = FilterLogic.GetFilteredTileSet(runMetrics, metricsType, filterOptions);
            
            foreach (var pair in tileSet)
            {
                var lane = pair.Key;
                var tile = pair.Value;
                int tileIndexInLane = TileLogic.GetPhysicalTileLocation(tile, (runMetrics.SupportsMultiSurface && filterOptions.Surface == null), runMetrics.Run.Flowcell);
                var value = float.NaN;

                switch (metricsType)
                {
                    // Lane-level metrics give one value per tile. NaN marks a tile with no data
                    // and is skipped.
                    case MetricType.ClusterDensityRaw:
                    case MetricType.ClusterDensityPf:
                    case MetricType.ClustersRaw:
                    case MetricType.ClustersPF:
                    case MetricType.PercentHighQ:
                    case MetricType.PercentQ30:
                    case MetricType.PercentAligned:
                    case MetricType.Density:
                    case MetricType.Density_Pf:
                    case MetricType.ClusterCount:
                    case MetricType.ClusterCount_Pf:
                    case MetricType.PercentPf:
                    case MetricType.PercentPfClusters:
                    case MetricType.PhasingRate:
                    case MetricType.PrephasingRate:
                        value = runMetrics.GetLaneMetricValue(lane, tile, metricsType, filterOptions);
                        if (!float.IsNaN(value))
                        {
                            // Only values that AddData reports as accepted count toward the axis
                            // range.
                            if (flowcellData.AddData(lane, tileIndexInLane, tile.ToString(CultureInfo.InvariantCulture), value))
                                allData.Add(value);
                        }
                        break;
                    // PF-grid metrics give one value per subtile bin of the tile's grid record. A
                    // tile with no record adds nothing.
                    case MetricType.PfDensity:
                    case MetricType.PfCountDensity:
                    case MetricType.CountDensity:
                    case MetricType.PercentPfByTile:
                    case MetricType.PercentPfByLane:
                    case MetricType.PercentPfByLaneByTile:
                    case MetricType.PercentPfBySurface:
                    case MetricType.PercentPfBySurfaceByTile:
                        var pfGridMetric = runMetrics.PfGridData.GetMetric(lane, tile);

                        if (pfGridMetric != null)
                        {
                            for (var xBinIdx = 0; xBinIdx < runMetrics.PfGridData.NumBinsX; xBinIdx++)
                            {
                                for (var yBinIdx = 0; yBinIdx < runMetrics.PfGridData.NumBinsY; yBinIdx++)
                                {
                                    // The value is reset for each bin, so a metric type not
                                    // matched by the inner switch adds nothing.
                                    value = float.NaN;
                                    switch (metricsType)
                                    {
                                        case MetricType.Density:
                                        value = pfGridMetric.ClusterCount[xBinIdx, yBinIdx]/
                                                      runMetrics.PfGridData.LocsAreaInMm;
                                        break;
                                        case MetricType.PfDensity:
                                            value = pfGridMetric.PfClusterCount[xBinIdx, yBinIdx]/
                                                          runMetrics.PfGridData.LocsAreaInMm;
                                            break;
                                        case MetricType.CountDensity:
                                            value = pfGridMetric.ClusterCount[xBinIdx, yBinIdx];
                                            break;
                                        case MetricType.PfCountDensity:
                                            value = pfGridMetric.PfClusterCount[xBinIdx, yBinIdx];
                                            break;
                                        case MetricType.PercentPf:
                                        case MetricType.PercentPfBySurfaceByTile:
                                        case MetricType.PercentPfByTile:
                                        case MetricType.PercentPfByLane:
                                        case MetricType.PercentPfByLaneByTile:
                                        case MetricType.PercentPfBySurface:
                                            // Percent PF per bin is PF clusters over all clusters,
                                            // e.g. 300 of 400 gives 75. The result is 0 when the
                                            // bin has no clusters.
                                            value = pfGridMetric.ClusterCount[xBinIdx, yBinIdx] == 0
                                                ? 0
                                                : (float)pfGridMetric.PfClusterCount[xBinIdx, yBinIdx] /
                                                  pfGridMetric.ClusterCount[xBinIdx, yBinIdx] * 100.0f;
                                            break;
                                    }


                                    if (!float.IsNaN(value))
                                    {
                                        if (flowcellData.AddData(lane, tileIndexInLane, xBinIdx, yBinIdx, tile.ToString(CultureInfo.InvariantCulture), value))
                                            allData.Add(value);
                                    }
                                }
                            }
                        }
                        break;
                    // The FWHM grid is averaged over every record for this lane and tile (limited
                    // to the filtered cycle, if set) and over every image channel (or only the
                    // filtered one). Count holds the number of record-channel pairs summed.
                    case MetricType.FwhmGrid:
                    case MetricType.FWHMByTile:
                        var numChannels = runMetrics.Run.Flowcell.ImageChannels.Count;
                        var numGridsX = runMetrics.FwhmGridData.NumberOfGridsX;
                        var numGridsY = runMetrics.FwhmGridData.NumberOfGridsY;
                        var fwhmMetrics = runMetrics.FwhmGridData.AllMetrics;

                        var values = new float[numGridsX, numGridsY];
                        var count = 0;
                        foreach (var metric in fwhmMetrics)
                        {
                            if(metric.Lane!=lane || metric.Tile !=tile)
                                continue;
                            if (filterOptions.Cycle != null && metric.Cycle != filterOptions.Cycle)
                                continue;
                            for (var index = 0; index < numChannels; index++)
                            {
                                // The channel filter holds a channel name; it is matched by that
                                // name's position in ImageChannels.
                                if (filterOptions.Channel != null &&
                                    index != runMetrics.Run.Flowcell.ImageChannels.IndexOf(filterOptions.Channel)) continue;
                                count++;
                                for (var xBinIdx = 0; xBinIdx < numGridsX; xBinIdx++)
                                {
                                    for (var yBinIdx = 0; yBinIdx < numGridsY; yBinIdx++)
                                    {
                                        // Each channel's values form a flat array in rows of X
                                        // bins: with 4 bins in X, bin (1,2) is element 2*4+1 = 9.
                                        values[xBinIdx, yBinIdx] += metric.Fwhm[index][yBinIdx * numGridsX + xBinIdx];
                                    }
                                }
                            }
                        }
                        for (var xBinIdx = 0; xBinIdx < numGridsX; xBinIdx++)
                        {
                            for (var yBinIdx = 0; yBinIdx < numGridsY; yBinIdx++)
                            {
                                // Turns the sums into means over the record-channel pairs counted
                                // above.
                                values[xBinIdx, yBinIdx] /= count;
                            }
                        }

                        for (var xBinIdx = 0; xBinIdx < numGridsX; xBinIdx++)
                        {
                            for (var yBinIdx = 0; yBinIdx < numGridsY; yBinIdx++)
                            {
                                value = values[xBinIdx, yBinIdx];

                                // It is not known if data is already filtered, so need to testh in NaN info.
                                if (!float.IsNaN(value))
                                {
                                    if (flowcellData.AddData(lane, tileIndexInLane, xBinIdx, yBinIdx, tile.ToString(CultureInfo.InvariantCulture), value))
                                        allData.Add(value);
                                }
                            }
                        }
                        break;
                    default:
                        // Every other metric is read per cycle, so Cycle.Value requires a cycle
                        // filter. The channel, base and cumQscore settings are passed through.
                        value = runMetrics.GetCycleMetricValue(lane, tile, filterOptions.Cycle.Value, metricsType,
                            filterOptions.Channel, filterOptions.Base, null, cumQscore);
                        if (!float.IsNaN(value))
                        {
                            if (flowcellData.AddData(lane, tileIndexInLane, tile.ToString(CultureInfo.InvariantCulture), value))
                                allData.Add(value);
                        }
                        break;
                }
            }

            // After sorting, q1 and q3 are taken at indices floor(n/4) and floor(3n/4). The range
            // is limited to two interquartile widths beyond them, but never past the data's own
            // minimum and maximum. E.g. for 1,2,3,4,5,6,7,100 the values are q1 = 3 and q3 = 7, so
            // the range is max(1, -5) = 1 to min(100, 15) = 15, and the outlier does not stretch
            // the scale.
            if (allData.Count > 0)
            {
                allData.Sort();

                var q1 = allData[(int) (0.25*allData.Count)];
                var q3 = allData[(int) (0.75*allData.Count)];

                var min = allData[0];
                var max = allData[allData.Count - 1];
                var newmin = Math.Max(min,q1 - 2*(q3-q1));
                var newmax = Math.Min(max,q3 + 2*(q3-q1));
                flowcellData.Axis.Min = newmin;
                flowcellData.Axis.Max = newmax;
            }
            else
            {
                // With no accepted values the axis collapses to 0..0.
                flowcellData.Axis.Min = 0;
                flowcellData.Axis.Max = 0;
            }

            // For cycle-1 intensity this runs after the quartile range, forcing the minimum to 0
            // and capping the maximum at 5.
            if (metricsType == MetricType.IntensityCycle1)
            {
                flowcellData.Axis.Min = 0;
                flowcellData.Axis.Max = Math.Min(5.0f, flowcellData.Axis.Max);
            }
        }
    }
}

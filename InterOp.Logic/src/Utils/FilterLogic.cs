/*
 * Decides which lane and tile pairs of a run pass a set of location filters. GetFilteredTileSet
 * goes through lanes 1 to the flowcell's lane count and skips any lane that differs from a set
 * lane filter. For each remaining lane it asks GetTilesForLane for that lane's tiles, taken from
 * the metric set that matches the metric type. It then drops any tile that the surface, section,
 * swath or tile number check rejects. Each check keeps the tile when the tile is 0 or its filter
 * value is null; otherwise it compares the filter with the value decoded from the tile.
 */
using System;
using System.Collections.Generic;
using InterOp.Model;
using InterOp.Model.Enums;
using InterOp.Logic.Metrics;

namespace InterOp.Logic.Utils
{
    public static class FilterLogic
    {
        #region Static Methods

        /// <summary>
        /// Returns true only when the tile should be dropped. A tile of 0 or a null surface keeps
        /// it; otherwise the surface that TileLogic decodes with the given naming method is
        /// compared with the requested one as nullable values, so any mismatch filters the tile
        /// out.
        /// </summary>
        public static bool FilterSurfaceOut(int tileToFilter, Surface? surface , TileNamingMethod tileNumbering)
        {
            if (tileToFilter == 0)
                return false;
            if (surface == null)
                return false;
            return surface != (Surface?)TileLogic.GetSurface(tileToFilter, tileNumbering);
        }
    
        /// <summary>
        /// Same rule as the surface check, applied to the section decoded from the tile with the
        /// naming method.
        /// </summary>
        public static bool FilterSectionOut(int tileToFilter, int? section, TileNamingMethod tileNumbering)
        {
            if (tileToFilter == 0)
                return false;
            if (section == null)
                return false;
            // Comparing the int? with the int from TileLogic is a lifted comparison; because
            // section is known non-null here, the tile is dropped unless the two values are equal.
            return section != TileLogic.GetSection(tileToFilter, tileNumbering);
        }
    
        /// <summary>
        /// Same rule again for the swath decoded from the tile.
        /// </summary>
        public static bool FilterSwathOut(int tileToFilter, int? swath, TileNamingMethod tileNumbering)
        {
            if (tileToFilter == 0)
                return false;
            if (swath == null)
                return false;
            return swath != TileLogic.GetSwath(tileToFilter, tileNumbering);
        }
    
        /// <summary>
        /// Unlike the other checks, this one takes no naming method, because
        /// TileLogic.GetTileNumber is called with the tile alone.
        /// </summary>
        public static bool FilterTileNumberOut(int tileToFilter, int? tileNumber)
        {
            if (tileToFilter == 0)
                return false;
            if (tileNumber == null)
                return false;
            return tileNumber != TileLogic.GetTileNumber(tileToFilter);
        }

        /// <summary>
        /// Extension on RunMetrics that returns pairs with the lane as Key and the tile as Value.
        /// Example: with two lanes and a Lane filter of 2, lane 1 is skipped entirely; a Swath
        /// filter then keeps only lane 2 tiles whose decoded swath equals it. With every filter
        /// null, each tile the metric set reports for each lane is returned.
        /// </summary>
        public static List<KeyValuePair<int, int>> GetFilteredTileSet(this RunMetrics runMetrics, Model.Enums.MetricType metricType, FilterOptions filterOptions)
        {
            var lanes = new List<KeyValuePair<int, int>>();
            // Lanes are numbered from 1 up to and including LaneCount; a lane count of 0 gives an
            // empty list.
            for (int lane = 1; lane <= runMetrics.Run.Flowcell.LaneCount; lane++ )
            {
                //filtering out lane
                if (filterOptions.Lane != null && filterOptions.Lane != lane)
                    continue;
                foreach (var tile in GetTilesForLane(runMetrics, metricType, lane))
                {
                    // The tests run in the order surface, section, swath, tile number, and the
                    // first one that rejects the tile skips it; since each test is independent,
                    // the kept set does not depend on that order.
                    if (filterOptions.Surface != null && FilterSurfaceOut(tile, filterOptions.Surface, runMetrics.Run.Flowcell.TileNamingMethod))
                        continue;
                    if (filterOptions.Section != null && FilterSectionOut(tile, filterOptions.Section, runMetrics.Run.Flowcell.TileNamingMethod))
                        continue;
                    if (filterOptions.Swath != null && FilterSwathOut(tile, filterOptions.Swath, runMetrics.Run.Flowcell.TileNamingMethod))
                        continue;
                    if (filterOptions.TileNumber != null && FilterTileNumberOut(tile, filterOptions.TileNumber))
                        continue;
                    // Pairs are appended in lane order, and within a lane in the order the metric
                    // set returned its tiles.
                    lanes.Add(new KeyValuePair<int, int>(lane, tile));
                }
            }
            return lanes;
        }

        /// <summary>
        /// Maps a metric type to the metric set that holds its tiles and returns that set's tile
        /// list for the lane. Many names map to each set, so a MetricType value with no case here
        /// makes this method, and GetFilteredTileSet through it, throw.
        /// </summary>
        public static List<int> GetTilesForLane(RunMetrics runMetrics, Model.Enums.MetricType metricType, int lane)
        {
            switch (metricType)
            {
                // Q-score types try the full Q-score data, then the collapsed Q-score data, then
                // the by-lane Q-score data, using the first one that has data. With none loaded,
                // the lane has no tiles; every other group asks its single set directly, without
                // checking HasData.
                case Model.Enums.MetricType.AllQscoreHistograms:
                case Model.Enums.MetricType.AllQscoreMetrics:
                case Model.Enums.MetricType.AllQscoreSummary:
                case Model.Enums.MetricType.QScore:
                case Model.Enums.MetricType.Qscore:
                case Model.Enums.MetricType.Q20:
                case Model.Enums.MetricType.Q30:
                case Model.Enums.MetricType.Q20Percent:
                case Model.Enums.MetricType.Q30Percent:
                case Model.Enums.MetricType.QScoreHistogram:
                case Model.Enums.MetricType.QScoreMetric:
                case Model.Enums.MetricType.QScoreMetricBinned:
                    if (runMetrics.QscoreData.HasData)
                        return runMetrics.QscoreData.GetTiles(lane);
                    else if (runMetrics.CollapsedQScoreData.HasData)
                        return runMetrics.CollapsedQScoreData.GetTiles(lane);
                    else if (runMetrics.QscoreByLaneData.HasData)
                        return runMetrics.QscoreByLaneData.GetTiles(lane);
                    else
                        return new List<int>();
                    
                // Extraction-based types, including FWHM and first-cycle intensity, read their
                // tiles from the extraction metrics.
                case Model.Enums.MetricType.ExtractionIntensity:
                case Model.Enums.MetricType.ExtractionNoise:
                case Model.Enums.MetricType.Intensity:
                case Model.Enums.MetricType.Extraction:
                case Model.Enums.MetricType.Correction:
                case Model.Enums.MetricType.FWHM:
                case Model.Enums.MetricType.Fwhm:
                case Model.Enums.MetricType.ExtractionV1:
                case Model.Enums.MetricType.IntensityCycle1:
                case Model.Enums.MetricType.FirstCycleIntensity:
                    return runMetrics.ExtractionData.GetTiles(lane);
                // Both spellings of the error rate type read their tiles from the error metrics.
                case Model.Enums.MetricType.ErrorRate:
                case Model.Enums.MetricType.ErrRate:
                    return runMetrics.ErrorData.GetTiles(lane);
                // Corrected-intensity types read their tiles from the corrected intensity metrics.
                // These include base percentages, called intensity, percent intensity after N,
                // signal to noise and percent no-calls.
                case Model.Enums.MetricType.Base:
                case Model.Enums.MetricType.ExtractionCorrectedIntensity:
                case Model.Enums.MetricType.ImagingTableCorrectedIntensity:
                case Model.Enums.MetricType.StaticCorrectedIntensity:
                case Model.Enums.MetricType.NormalizedCorrectedIntensity:
                case Model.Enums.MetricType.PhasingCorrectedIntensity:
                case Model.Enums.MetricType.PrephasingCorrectedIntensity:
                case Model.Enums.MetricType.PercentBase:
                case Model.Enums.MetricType.BasePercent:
                case Model.Enums.MetricType.CorrectedIntAll:
                case Model.Enums.MetricType.CorrectedIntensity:
                case Model.Enums.MetricType.Corrected:
                case Model.Enums.MetricType.CorrectedIntCalled:
                case Model.Enums.MetricType.CalledIntensity:
                case Model.Enums.MetricType.CalledByCycle:
                case Model.Enums.MetricType.PercentIntensityAfterN:
                case Model.Enums.MetricType.PercentCorrectedInt:
                case Model.Enums.MetricType.PercentIntensityAfterNCalled:
                case Model.Enums.MetricType.PercentCalledInt:
                case Model.Enums.MetricType.SignalToNoise:
                case Model.Enums.MetricType.PercentNoCalls:
                    return runMetrics.CorrectedIntensityData.GetTiles(lane);
                // Tile-metric types read their tiles from the tile metrics. These cover density,
                // cluster counts, PF percentages, phasing and prephasing, percent aligned, yield,
                // IssueCount, and the AllRegistrationMetrics summary.
                case Model.Enums.MetricType.AllTileSummary:
                case Model.Enums.MetricType.AllRegistrationMetrics:
                case Model.Enums.MetricType.AllHistograms:
                case Model.Enums.MetricType.AllPercentBasesAboveQscore:
                case Model.Enums.MetricType.AllAverageQscore:
                case Model.Enums.MetricType.PercentPassFilter:
                case Model.Enums.MetricType.PercentUnindentifiedClusters:
                case Model.Enums.MetricType.DensityPFDifference:
                case Model.Enums.MetricType.TileControls:
                case Model.Enums.MetricType.Density:
                case Model.Enums.MetricType.ClusterDensityRaw:
                case Model.Enums.MetricType.CountDensity:
                case Model.Enums.MetricType.DensityPF:
                case Model.Enums.MetricType.Density_Pf:
                case Model.Enums.MetricType.PfDensity:
                case Model.Enums.MetricType.ClusterDensityPf:
                case Model.Enums.MetricType.PfCountDensity:
                case Model.Enums.MetricType.Clusters:
                case Model.Enums.MetricType.ClusterCount:
                case Model.Enums.MetricType.ClustersRaw:
                case Model.Enums.MetricType.ClustersPF:
                case Model.Enums.MetricType.ClusterCountPF:
                case Model.Enums.MetricType.ClusterCount_Pf:
                case Model.Enums.MetricType.Percent:
                case Model.Enums.MetricType.PercentAligned:
                case Model.Enums.MetricType.Phased:
                case Model.Enums.MetricType.PhasingRate:
                case Model.Enums.MetricType.PercentPhasing:
                case Model.Enums.MetricType.Prephased:
                case Model.Enums.MetricType.PrephasingRate:
                case Model.Enums.MetricType.PercentPrephasing:
                case Model.Enums.MetricType.Yield:
                case Model.Enums.MetricType.PercentPf:
                case Model.Enums.MetricType.PercentPfClusters:
                case Model.Enums.MetricType.IssueCount:
                    return runMetrics.TileMetricData.GetTiles(lane);
                    
                // Grid and heat-map types, including the percent PF views by tile, lane and
                // surface, read their tiles from the PF grid data.
                case Model.Enums.MetricType.AllGridMetrics:
                case Model.Enums.MetricType.HeatMap:
                case Model.Enums.MetricType.HighDensity:
                case Model.Enums.MetricType.PfGridMedian:
                case Model.Enums.MetricType.NucMedian:
                case Model.Enums.MetricType.PercentPfByTile:
                case Model.Enums.MetricType.PercentPfByLane:
                case Model.Enums.MetricType.PercentPfByLaneByTile:
                case Model.Enums.MetricType.PercentPfBySurface:
                case Model.Enums.MetricType.PercentPfBySurfaceByTile:
                    return runMetrics.PfGridData.GetTiles(lane);
                // Focus and FWHM grid types read their tiles from the FWHM grid data, while plain
                // FWHM belongs to the extraction group above.
                case Model.Enums.MetricType.FocusingMetrics:
                case Model.Enums.MetricType.FwhmGrid:
                case Model.Enums.MetricType.FWHMGridMetric:
                case Model.Enums.MetricType.FWHMByTile:
                    return runMetrics.FwhmGridData.GetTiles(lane);
                // Any MetricType not named above throws here instead of returning an empty list.
                default:
                    throw new Exception("Unknown metric type: " + metricType);
            }
        }
        #endregion
    }
}

/*
 * Plots PF-grid data as profiles across subtile bins. For every tile that passes the lane,
 * surface, swath, section and tile-number filters, the grid is collapsed into a per-column sum
 * along X and a per-row sum along Y. Each bin collects one such per-tile value, and the bins are
 * drawn as two candlestick series, one for X and one for Y. For the percent PF metrics,
 * all-cluster and PF counts are summed separately and turned into a percentage for each tile and
 * bin. The method returns null without run metrics or PF grid data and throws for metric types it
 * does not handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InterOp.Logic.Metrics;
using InterOp.Logic.Utils;
using InterOp.Model;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;

namespace InterOp.Plot.Logic
{
    /// <summary>
    /// Class to support getting PF data
    /// </summary>
    public class PlotDataPf
    {
        /// <summary>
        /// Get the plot data, based on specific metric.
        /// </summary>
        /// <param name="runMetrics">The <see cref="RunMetrics"/> object containing the data</param>
        /// <param name="metricsTypeString">Which metric should be requested.</param>
        /// <param name="filterOptions">Filter options</param>
        /// <returns>The plot output</returns>
        public static PlotData GetPlotData(RunMetrics runMetrics, string metricsTypeString, FilterOptions filterOptions)
        {
            if (runMetrics == null || !runMetrics.PfGridData.HasData)
            {
                return null;
            }

            MetricType metricsType;
            // An unknown name leaves default(MetricType), which the per-bin switch below rejects
            // with an exception as soon as a tile is processed.
            Enum.TryParse(metricsTypeString, true, out metricsType);
            // The subtile grid's PercentPfBy* names are % PF figures too.
            var percentPf = metricsType == MetricType.PercentPf || metricsType == MetricType.PercentPfByTile ||
                            metricsType == MetricType.PercentPfByLane || metricsType == MetricType.PercentPfByLaneByTile ||
                            metricsType == MetricType.PercentPfBySurface || metricsType == MetricType.PercentPfBySurfaceByTile;

            var plotData = new PlotData();

            // Both series are blue and are told apart only by their titles, X and Y.
            var series = new PlotSeries {TypeEnum = SeriesType.Candlestick, Color = "Blue", Title = "X"};
            var series2 = new PlotSeries {TypeEnum = SeriesType.Candlestick, Color = "Blue", Title = "Y"};

            plotData.NumberOfPoints = new List<int>();

            var pfGridMetrics = runMetrics.PfGridData.AllMetrics;

            // binsX[i] and binsY[j] gain one value per accepted tile, so every bin ends up with
            // the same count.
            var binsX = new List<List<float>>();
            for (int binX = 0; binX < runMetrics.PfGridData.NumBinsX; binX++)
            {
                binsX.Add(new List<float>());
            }
            var binsY = new List<List<float>>();
            for (int binY = 0; binY < runMetrics.PfGridData.NumBinsY; binY++)
            {
                binsY.Add(new List<float>());
            }

            // Per-tile scratch sums, reused for each tile and cleared at the start of each
            // iteration, before the filters run. The "2" arrays hold PF counts and are used only
            // for percent PF.
            var intArrX = new float[runMetrics.PfGridData.NumBinsX];
            var intArrX2 = new float[runMetrics.PfGridData.NumBinsX];
            var intArrY = new float[runMetrics.PfGridData.NumBinsY];
            var intArrY2 = new float[runMetrics.PfGridData.NumBinsY];
            foreach (var pfGridMetric in pfGridMetrics)
            {
                Array.Clear(intArrX, 0, intArrX.Length);
                Array.Clear(intArrX2, 0, intArrX2.Length);
                Array.Clear(intArrY, 0, intArrY.Length);
                Array.Clear(intArrY2, 0, intArrY2.Length);

                if (filterOptions.Lane != null && filterOptions.Lane != pfGridMetric.Lane)
                {
                    continue;
                }

                // Surface and swath are decoded with the five-digit tile scheme when the tile
                // number has five digits, and with the four-digit scheme otherwise.
                if (filterOptions.Surface != null && filterOptions.Surface != (Surface) TileLogic.GetSurface(pfGridMetric.Tile,pfGridMetric.Tile.ToString().Length == 5 ? TileNamingMethod.FiveDigit : TileNamingMethod.FourDigit))
                {
                    continue;
                }

                if (filterOptions.Swath != null &&
                    filterOptions.Swath !=
                    TileLogic.GetSwath(pfGridMetric.Tile,
                        pfGridMetric.Tile.ToString().Length == 5
                            ? TileNamingMethod.FiveDigit
                            : TileNamingMethod.FourDigit))
                {
                    continue;
                }

                // The section filter is applied only to five-digit tiles; four-digit tiles pass it
                // regardless.
                if (filterOptions.Section != null && pfGridMetric.Tile.ToString().Length == 5 &&
                    filterOptions.Section != TileLogic.GetSection(pfGridMetric.Tile,TileNamingMethod.FiveDigit))
                {
                    continue;
                }

                if (filterOptions.TileNumber != null && filterOptions.TileNumber != TileLogic.GetTileNumber(pfGridMetric.Tile))
                {
                    continue;
                }

                for (var binX = 0; binX < runMetrics.PfGridData.NumBinsX; binX++)
                {
                    for (var binY = 0; binY < runMetrics.PfGridData.NumBinsY; binY++)
                    {
                        // Cell (binX, binY) adds to column sum X[binX] and row sum Y[binY]. E.g.
                        // counts [0,0]=10, [0,1]=20, [1,0]=30, [1,1]=40 give X = 30, 70 and Y =
                        // 40, 60.
                        switch (metricsType)
                        {
                            case MetricType.CountDensity:
                                intArrX[binX] += pfGridMetric.ClusterCount[binX, binY];
                                intArrY[binY] += pfGridMetric.ClusterCount[binX, binY];
                                break;
                            case MetricType.PfCountDensity:
                                intArrX[binX] += pfGridMetric.PfClusterCount[binX, binY];
                                intArrY[binY] += pfGridMetric.PfClusterCount[binX, binY];
                                break;
                            case MetricType.Density:
                                intArrX[binX] += pfGridMetric.ClusterCount[binX, binY] /
                                                 runMetrics.PfGridData.LocsAreaInMm;
                                intArrY[binY] += pfGridMetric.ClusterCount[binX, binY]/
                                                 runMetrics.PfGridData.LocsAreaInMm;
                                break;
                            case MetricType.PfDensity:
                                intArrX[binX] += pfGridMetric.PfClusterCount[binX, binY] /
                                                 runMetrics.PfGridData.LocsAreaInMm;
                                intArrY[binY] += pfGridMetric.PfClusterCount[binX, binY] /
                                                 runMetrics.PfGridData.LocsAreaInMm;
                                break;
                            case MetricType.PercentPf:
                            case MetricType.PercentPfBySurfaceByTile:
                            case MetricType.PercentPfByTile:
                            case MetricType.PercentPfByLane:
                            case MetricType.PercentPfByLaneByTile:
                            case MetricType.PercentPfBySurface:
                                // note these are accumulated. Later we will convert them from integer value to Percent
                                intArrX[binX] += pfGridMetric.ClusterCount[binX, binY];
                                intArrY[binY] += pfGridMetric.ClusterCount[binX, binY];
                                intArrX2[binX] += pfGridMetric.PfClusterCount[binX, binY];
                                intArrY2[binY] += pfGridMetric.PfClusterCount[binX, binY];
                                break;
                            default:
                                // The message carries the original metric string.
                                throw new Exception("Unknown metric: " + metricsTypeString);
                        }
                    }
                }

                for (int binX = 0; binX < runMetrics.PfGridData.NumBinsX; binX++)
                {
                    // Percent PF is the PF sum over the all-cluster sum, e.g. 45 of 60 gives 75. A
                    // bin with no clusters records 0 rather than being skipped, so bin counts stay
                    // equal. Other metrics record the sum itself.
                    if (percentPf)
                    {
                        if (intArrX[binX] > 0)
                        {
                            binsX[binX].Add((intArrX2[binX]/intArrX[binX])*100);
                        }
                        else
                        {
                            binsX[binX].Add(0);
                        }
                    }
                    else
                    {
                        binsX[binX].Add(intArrX[binX]);
                    }
                }

                // Population all Y 
                for (int binY = 0; binY < runMetrics.PfGridData.NumBinsY; binY++)
                {
                    if (percentPf)
                    {
                        if (intArrY[binY] > 0)
                        {
                            binsY[binY].Add((intArrY2[binY]/intArrY[binY])*100);
                        }
                        else
                        {
                            binsY[binY].Add(0);
                        }
                    }
                    else 
                    {
                        binsY[binY].Add(intArrY[binY]);
                    }
                }
            }

            for (int binX = 0; binX < runMetrics.PfGridData.NumBinsX; binX++)
            {
                // Bin i is drawn at X = i + 1.
                series.Add(new Candlestick(binX + 1, binsX[binX], true));
            }
            // One count per series: the number of tiles that contributed, read from the first bin
            // because every bin holds the same number.
            plotData.NumberOfPoints.Add(binsX[0].Count);

            for (int binY = 0; binY < runMetrics.PfGridData.NumBinsY; binY++)
            {
                series2.Add(new Candlestick(binY + 1, binsY[binY], true));
            }
            plotData.NumberOfPoints.Add(binsY[0].Count);

            plotData.Series.Add(series);
            plotData.Series.Add(series2);

            // Both series share one auto-scaled range with a 1.1 factor.
            plotData.AutoScale(true, 1.1f);

            var titleParts=new List<string>();

            titleParts.Add(runMetrics.Run.Flowcell.Barcode);
            titleParts.Add(filterOptions.GetLaneFilterDescription());

            if(metricsType.IsChannelMetric())
            {
                titleParts.Add(filterOptions.GetChannelFilterDescription());
            }

            if (metricsType.IsBaseMetric())
            {
                titleParts.Add(filterOptions.GetBaseFilterDescription());
            }

            if (runMetrics.SupportsMultiSurface)
            {
                if(filterOptions.Surface!=null)
                    titleParts.Add(filterOptions.GetSurfaceFilterDescription());
            }
            // Unlike the other plot titles, this title ends with the metric description.
            titleParts.Add(metricsType.GetDescription());

            plotData.Title = string.Join(" ", titleParts);

            // X
            plotData.Axes.X.Title = "Subtile bin number";

            // Y
            plotData.Axes.Y.Title = metricsType.GetDescription();

            return plotData;
        }
    }
}

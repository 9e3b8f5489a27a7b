/*
 * Builds a lane box plot with one candlestick per lane, summarising that lane's values for the
 * requested metric from RunMetrics.GetLaneMetrics. For raw cluster density or raw cluster count, a
 * second green series holds the matching PF metric, so raw and PF values appear side by side. The
 * axes are then scaled, the Y title and maximum are set for specific metrics, and the title is
 * built from the barcode and the read and surface filters.
 */
using System.Collections.Generic;
using System.Linq;
using InterOp.Logic;
using InterOp.Logic.Utils;
using InterOp.Model;
using InterOp.Model.Enums;

namespace InterOp.Plot.Logic
{
    /// <summary>
    /// Class supporting plot of Lane data
    /// </summary>
    public class PlotDataLane
    {
        /// <summary>
        /// Get the data for the lane box plot
        /// </summary>
        /// <param name="runMetrics"></param>
        /// <param name="metricsTypeString">Type of plot to output</param>
        /// <param name="filterOptions"></param>
        /// <returns></returns>
        public static PlotData GetPlotData(RunMetrics runMetrics, string metricsTypeString, FilterOptions filterOptions)
        {
            if (runMetrics == null)
            {
                return null;
            }

            MetricType metricsType;
            // The metric name is matched case-insensitively; an unknown name leaves
            // default(MetricType).
            System.Enum.TryParse(metricsTypeString, true, out metricsType);

            var plotData = new PlotData();

            var seriesOne = new PlotSeries
            {
                TypeEnum =SeriesType.Candlestick,
                Color = "Blue",
                Title = metricsType.GetDescription()
            };

            var seriesTwo = new PlotSeries
            {
                TypeEnum = SeriesType.Candlestick,
                Color = "DarkGreen",
                Title = "PF"
            };

            plotData.NumberOfPoints = new List<int>();

            var metricsOne = runMetrics.GetLaneMetrics(metricsType, filterOptions) ;
            // Array element idx is drawn at X = idx + 1, so the first element is lane 1. Lanes
            // with no values get no candlestick and no NumberOfPoints entry, so NumberOfPoints
            // positions drop out of step with lane numbers after an empty lane.
            for (var idx = 0; idx < metricsOne.Length; idx++)
            {
                if (metricsOne[idx].Count != 0)
                {
                    seriesOne.Add(new Candlestick(idx + 1, metricsOne[idx], true));
                    plotData.NumberOfPoints.Add(metricsOne[idx].Count);
                }
            }

            if (metricsType == MetricType.ClusterDensityRaw || metricsType == MetricType.Density || metricsType == MetricType.ClustersRaw || metricsType == MetricType.ClusterCount)
            {
                // Raw density pairs with ClusterDensityPf, and raw cluster count pairs with
                // ClustersPF.
                var metrics2 =
                     runMetrics.GetLaneMetrics(metricsType == MetricType.ClusterDensityRaw || metricsType == MetricType.Density ? MetricType.ClusterDensityPf : MetricType.ClustersPF,filterOptions);
                for (var idx = 0; idx < metrics2.Length; idx++)
                {
                    if (metrics2[idx].Count != 0)
                    {
                        seriesTwo.Add(new Candlestick(idx + 1, metrics2[idx], true));
                    }
                }
            }

            plotData.Series.Add(seriesOne);

            // The PF series is added only if it holds a candlestick, so all other metrics plot a
            // single series.
            if (seriesTwo.Data.Count > 0)
            {
                plotData.Series.Add(seriesTwo);
            }

            plotData.AutoScale(true, 1.2f);

            // Widens the X range by one after auto-scaling, leaving room past the last lane.
            plotData.Axes.X.Max++;
            if (metricsType == MetricType.PercentHighQ || metricsType == MetricType.PercentQ30)
            {
                // These percentages are plotted with a fixed maximum of 100.
                plotData.Axes.Y.Max = 100;
            }

            plotData.Axes.X.Title = "Lane";
            // Both density names share one Y title and both count names share another; every other
            // metric uses its description.
            if (metricsType == MetricType.ClusterDensityRaw || metricsType == MetricType.Density)
                plotData.Axes.Y.Title = "Cluster Density (K/mm2)";
            else if (metricsType == MetricType.ClustersRaw || metricsType == MetricType.ClusterCount)
                plotData.Axes.Y.Title = "Cluster Count";
            else
                plotData.Axes.Y.Title = metricsType.GetDescription();


            var titleParts = new List<string> {runMetrics.Run.Flowcell.Barcode};

            // The read description appears only when a read filter is set; the surface description
            // only for multi-surface runs that have a surface filter.
            if (filterOptions.Read != null)
            {
                titleParts.Add(filterOptions.GetReadFilterDescription());
            }

            if (runMetrics.SupportsMultiSurface)
            {
                if (filterOptions.Surface != null)
                    titleParts.Add(filterOptions.GetSurfaceFilterDescription());
            }

            plotData.Title = string.Join(" ", titleParts);

            return plotData;
        }
    }
}

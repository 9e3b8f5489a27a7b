/*
 * Builds a line or box plot of one metric against cycle number. The metric name is parsed
 * case-insensitively, and the series layout is chosen first: one trend series per image channel,
 * one per base, or a single candlestick series. Each cycle from 1 to the metric's highest cycle is
 * then filled from RunMetrics.GetCycleMetrics, either as per-series means or as one candlestick of
 * all values. After that the axes are scaled and clamped for particular metrics, and the title is
 * assembled from the barcode and the active filter descriptions.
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
    /// Class recipe plot data on a cycle basis
    /// </summary>
    public class PlotDataCycle
    {

        #region Public Methods

        /// <summary>
        /// Get the plot data of a specific metrics type for a <see cref="RunMetrics"/> object
        /// </summary>
        /// <param name="runMetrics"></param>
        /// <param name="metricsTypeString"></param>
        /// <param name="filterOptions"></param>
        /// <param name="cumQscore"></param>
        /// <returns></returns>
        public static PlotData GetPlotData(RunMetrics runMetrics, string metricsTypeString, FilterOptions filterOptions, bool cumQscore)
        {
            if (runMetrics == null)
            {
                return null;
            }

            
            // When the string matches no MetricType name, TryParse leaves this at
            // default(MetricType) and the method carries on with that value.
            MetricType metricsType=default(MetricType);
            System.Enum.TryParse(metricsTypeString, true, out metricsType);

            var plotData = new PlotData();

            var seriesOne = new PlotSeries();
            var seriesTwo = new PlotSeries();
            var seriesThree = new PlotSeries();
            var seriesFour = new PlotSeries();
            var seriesFive = new PlotSeries();

            // The array lets the index of a channel, base or value list pick its series directly,
            // both when the series are set up and when cycles are filled.
            var seriesList = new PlotSeries[] {seriesOne,seriesTwo,seriesThree,seriesFour,seriesFive};

            // The channel layout is used only for a per-channel metric with no single channel
            // filter, and the base layout likewise for bases. Channel is tested first, so it wins
            // if both flags are set.
            var multiChannel= (metricsType.IsChannelMetric() && filterOptions.Channel == null);
            var multiBase=(metricsType.IsBaseMetric() && filterOptions.Base == null);

            plotData.NumberOfPoints = new List<int>();

            if(multiChannel)
            {
                // Each image channel's position is mapped to an index whose Channel enum name
                // becomes that series' colour.
                var mapping = ChannelUtils.GetActual2ExpectedOffsetMapping(
                    runMetrics.Run.Flowcell.ImageChannels.Select(ChannelUtils.GetChannel).ToArray());
                for (var idx = 0; idx < runMetrics.Run.Flowcell.ImageChannels.Count; idx++)
                {
                    var series = seriesList[idx];
                    series.Title = runMetrics.Run.Flowcell.ImageChannels[idx];
                    series.Color = ((Channel) mapping[idx]).ToString();
                    series.TypeEnum = SeriesType.Trendline;
                    plotData.Series.Add(series);
                }
            }
            else if(multiBase)
            {
                // One series per Base enum value, in declaration order, coloured by the Channel
                // enum name at the same index.
                var bases = (Base[])System.Enum.GetValues(typeof(Base));
                for (var idx = 0; idx < bases.Length; idx++)
                {
                    var series = seriesList[idx];
                    series.Title = bases[idx].ToString();
                    series.Color = ((Channel) idx).ToString();
                    series.TypeEnum = SeriesType.Trendline;
                    plotData.Series.Add(series);
                }
            }
            else
            {
                // In the single-series layout, NumberOfPoints is filled one entry per plotted
                // cycle; the split layouts leave it empty.
                seriesOne.TypeEnum = SeriesType.Candlestick;
                seriesOne.Color = "Black";
                plotData.Series.Add(seriesOne);                
            }

            var maxCycle = runMetrics.GetMaxCycle(metricsType);
            for (var cycle = 1; cycle <= maxCycle; cycle++)
            {
                // More than one value list means a split by channel or base; list idx feeds
                // seriesList[idx], matching the order in which the series were set up above. Empty
                // lists are skipped, so a cycle with no data leaves a gap instead of a zero point.
                var metrics = runMetrics.GetCycleMetrics(metricsType, cycle, filterOptions, cumQscore);

                if (metrics.Count > 1)
                {
                    for (var idx = 0; idx < metrics.Count; idx++)
                    {
                        var values = metrics[idx];
                        if (values.Count > 0)
                        {
                            seriesList[idx].Add(new Point(cycle,MathSupportFunctions.mean(values.ToArray())));
                        }
                    }
                }
                else if (metrics[0].Count > 0)
                {
                    // One candlestick per cycle summarises that cycle's whole distribution, and
                    // the value count is recorded alongside it.
                    seriesOne.Add(new Candlestick(cycle, metrics[0], true));
                    plotData.NumberOfPoints.Add(metrics[0].Count);
                }
            }

            plotData.AutoScale(true, 1.1f);
            // AutoScale's X range is replaced with a fixed margin past the last cycle, e.g. 151
            // cycles gives an X maximum of 153.
            plotData.Axes.X.Max = maxCycle + 2;

            // Fwhm gets a fixed Y maximum of 6. Intensity only has its maximum lowered to 5, never
            // raised. Base percentage only has its maximum raised to at least 50.
            if (metricsType == MetricType.Fwhm || metricsType == MetricType.FWHM)
                plotData.Axes.Y.Max = 6;
            if (metricsType == MetricType.IntensityCycle1 || metricsType == MetricType.FirstCycleIntensity)
                plotData.Axes.Y.Max = System.Math.Min(5.0f, plotData.Axes.Y.Max);
            if (metricsType == MetricType.PercentBase || metricsType == MetricType.BasePercent)
                plotData.Axes.Y.Max = System.Math.Max(50.0f, plotData.Axes.Y.Max);

            var titleParts = new List<string>();

            titleParts.Add(runMetrics.Run.Flowcell.Barcode);
            titleParts.Add(filterOptions.GetLaneFilterDescription()) ;

            if (metricsType.IsChannelMetric())
            {
                titleParts.Add(filterOptions.GetChannelFilterDescription());
            }

            if (metricsType.IsBaseMetric())
            {
                titleParts.Add(filterOptions.GetBaseFilterDescription());
            }

            // The surface description is added only for multi-surface runs that also have a
            // surface filter set.
            if (runMetrics.SupportsMultiSurface)
            {
                if (filterOptions.Surface != null)
                    titleParts.Add(filterOptions.GetSurfaceFilterDescription());
            }

            plotData.Title = string.Join(" ", titleParts);

            // X
            plotData.Axes.X.Title = "Cycle";

            // Y
            plotData.Axes.Y.Title = metricsType.GetDescription();

            return plotData;
        }

        #endregion
    }
}

/*
 * Builds two candlestick series from Fwhm grid metrics, one box per grid column and one per grid
 * row. Each metric passing the lane, surface, swath, section, tile and cycle filters contributes
 * samples for each selected image channel. Those samples are the mean of each column and of each
 * row of that channel's grid. The plot is then autoscaled and titled from the filters that apply
 * to the chosen metric type.
 */
namespace InterOp.Plot.Logic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using InterOp.Logic.Metrics;
    using InterOp.Logic.Utils;
    using InterOp.Model;
    using InterOp.Model.Enums;
    using InterOp.Model.Metrics;

    public class PlotDataFwhm
    {
        public static PlotData GetPlotData(RunMetrics runMetrics, string metricsTypeString, FilterOptions filterOptions)
        {
            if (runMetrics == null || !runMetrics.FwhmGridData.HasData) { return null; }

            MetricType dataSelectionType;
            // An unparsable string leaves dataSelectionType at its default, which then drives the
            // title choices below.
            Enum.TryParse(metricsTypeString, true, out dataSelectionType);

            var plotData = new PlotData();
            var seriesX = new PlotSeries { TypeEnum = SeriesType.Candlestick, Color = "Blue", Title = "X" };
            var seriesY = new PlotSeries { TypeEnum = SeriesType.Candlestick, Color = "Blue", Title = "Y" };
            plotData.NumberOfPoints = new List<int>();

            var numberGridsX = runMetrics.FwhmGridData.NumberOfGridsX;
            var numberGridsY = runMetrics.FwhmGridData.NumberOfGridsY;
            var channelCounts = runMetrics.Run.Flowcell.ImageChannels.Count;
            var metrics = runMetrics.FwhmGridData.AllMetrics;

            // binsByCycle holds one sample list per grid column; binsByLane below holds one per
            // grid row.
            var binsByCycle = new List<List<float>>();
            for (int i = 0; i < numberGridsX; i++)
            {
                binsByCycle.Add(new List<float>());
            }

            var binsByLane = new List<List<float>>();
            for (int i = 0; i < numberGridsY; i++)
            {
                binsByLane.Add(new List<float>());
            }

            var cycleSum = new float[numberGridsX];
            var laneSum = new float[numberGridsY];
            foreach (var metric in metrics)
            {
                if (filterOptions.Lane.HasValue && filterOptions.Lane != metric.Lane) { continue; }
                // Five-digit tile numbers are read with the EightDigit naming method and others
                // with FourDigit; the section filter applies only to five-digit tiles.
                if (filterOptions.Surface.HasValue && filterOptions.Surface != (Surface)TileLogic.GetSurface(metric.Tile, metric.Tile.ToString().Length == 5 ? TileNamingMethod.EightDigit : TileNamingMethod.FourDigit)) { continue; }
                if (filterOptions.Swath.HasValue && filterOptions.Swath != TileLogic.GetSwath(metric.Tile, metric.Tile.ToString().Length == 5 ? TileNamingMethod.EightDigit : TileNamingMethod.FourDigit)) { continue; }
                if (metric.Tile.ToString().Length == 5 && filterOptions.Section.HasValue && filterOptions.Section != TileLogic.GetSection(metric.Tile, TileNamingMethod.EightDigit)) { continue; }
                if (filterOptions.TileNumber.HasValue && filterOptions.TileNumber != TileLogic.GetTileNumber(metric.Tile)) { continue; }
                if (filterOptions.Cycle.HasValue && filterOptions.Cycle != metric.Cycle) { continue; }

                for (int channelIndex = 0; channelIndex < channelCounts; channelIndex++)
                {
                    // Sums are reset per channel so each channel adds its own means.
                    Array.Clear(cycleSum, 0, cycleSum.Length);
                    Array.Clear(laneSum, 0, laneSum.Length);
                    // With no channel filter every channel contributes; otherwise only the channel
                    // at the filter's position in ImageChannels.
                    if (filterOptions.Channel == null || channelIndex == runMetrics.Run.Flowcell.ImageChannels.IndexOf(filterOptions.Channel))
                    {
                        for (int i = 0; i < numberGridsX; i++)
                        {
                            for (int j = 0; j < numberGridsY; j++)
                            {
                                // Each grid is row-major with numberGridsX values per row, so cell
                                // (i, j) is at j * numberGridsX + i; with 4 columns, cell (1, 2)
                                // is at 9.
                                cycleSum[i] += metric.Fwhm[channelIndex][j * numberGridsX + i];
                                laneSum[j] += metric.Fwhm[channelIndex][j * numberGridsX + i];
                            }
                        }

                        for (int i = 0; i < numberGridsX; i++)
                        {
                            // Column sum over row count gives the column's mean; the row loop
                            // divides by the column count.
                            binsByCycle[i].Add(cycleSum[i] / numberGridsY);
                        }

                        for (int i = 0; i < numberGridsY; i++)
                        {
                            binsByLane[i].Add(laneSum[i] / numberGridsX);
                        }
                    }
                }
            }

            for (int i = 0; i < numberGridsX; i++)
            {
                // Boxes are numbered from 1 and keep outliers; NumberOfPoints records only the
                // per-column sample sizes.
                seriesX.Add(new Candlestick(i + 1, binsByCycle[i], true));
                plotData.NumberOfPoints.Add(binsByCycle[i].Count);
            }

            for (int i = 0; i < numberGridsY; i++)
            {
                seriesY.Add(new Candlestick(i + 1, binsByLane[i], true));
            }

            plotData.Series.Add(seriesX);
            plotData.Series.Add(seriesY);
            // Mins are fixed at zero and the y maximum padded by 10 percent.
            plotData.AutoScale(true, 1.1f);

            var titlePieces = new List<string>();
            titlePieces.Add(runMetrics.Run.Flowcell.Barcode);
            titlePieces.Add(filterOptions.GetLaneFilterDescription());
            // Each description is added only when the metric type depends on cycle, channel or
            // base.
            if (dataSelectionType.IsCycleMetric())
            {
                titlePieces.Add(filterOptions.GetCycleFilterDescription());
            }

            if (dataSelectionType.IsChannelMetric())
            {
                titlePieces.Add(filterOptions.GetChannelFilterDescription());
            }

            if (dataSelectionType.IsBaseMetric())
            {
                titlePieces.Add(filterOptions.GetBaseFilterDescription());
            }

            // The surface appears only for multi-surface runs with a surface filter.
            if (runMetrics.SupportsMultiSurface)
            {
                if (filterOptions.Surface.HasValue) { titlePieces.Add(filterOptions.GetSurfaceFilterDescription()); }
            }

            titlePieces.Add(dataSelectionType.GetDescription());

            plotData.Title = string.Join(" ", titlePieces);
            plotData.Axes.X.Title = "Subtile bin number";
            plotData.Axes.Y.Title = dataSelectionType.GetDescription();
            return plotData;
        }
    }   
}

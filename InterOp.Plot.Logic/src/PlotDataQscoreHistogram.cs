/*
 * Builds the bar-chart data for a Q score histogram from run metrics, and also supplies fixed
 * binning schemes for each instrument type. GetPlotData works out a cycle range from the read and
 * cycle filters and asks QScoreMetricLogic for the summed distribution over that range and for the
 * bins. It turns each nonzero entry into a bar whose position and width come from the matching
 * bin, then fixes the X axis and builds a title from the filter descriptions. GetBinningSchemes
 * does not depend on GetPlotData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InterOp.Logic.Metrics;
using InterOp.Logic;
using InterOp.Logic.Utils;
using InterOp.Model;
using InterOp.Model.Enums;

namespace InterOp.Plot.Logic
{
    public class PlotDataQscoreHistogram
    {
        /// <summary>
        /// Returns null for a null runMetrics, and throws ArgumentException when the filtered read
        /// number is not among the run's reads.
        /// </summary>
        public static PlotData GetPlotData(RunMetrics runMetrics, FilterOptions filterOptions)
        {
            if (runMetrics == null)
            {
                return null;
            }

            // With no read filter, the range runs from cycle 1 to the highest cycle found in the
            // ExtractionV1 metrics.
            var firstCycle = 1;
            var lastCycle = runMetrics.GetMaxCycle(MetricType.ExtractionV1);
            if (filterOptions.Read.HasValue)
            {
                var read = runMetrics.Run.Reads.FirstOrDefault(r => r.Number == filterOptions.Read.Value);
                if (read == null)
                {
                    throw new ArgumentException(String.Format("Read '{0}' does not exist for run", filterOptions.Read));
                }
                // A read filter replaces both ends with that read's own cycles, for example 152 to
                // 159 for a read spanning those cycles.
                firstCycle = read.FirstCycle;
                lastCycle = read.LastCycle;
            }
            if (filterOptions.Cycle.HasValue)
            {
                // The cycle filter only lowers the last cycle: a read spanning 1 to 151 with Cycle
                // 25 gives 1 to 25. The first cycle is left as it is.
                lastCycle = Math.Min(lastCycle, filterOptions.Cycle.Value);
            }

            var plotData = new PlotData();
            var   series = new PlotSeries { TypeEnum = SeriesType.Bar};
            series.Options.Add(BarSeriesOptions.Shifted.ToString());
            series.Title = "Q Score";
            plotData.Series.Add(series);

            // GetDistribution sums the counts in millions.
            string unit = "millions";
            var distribution = QScoreMetricLogic.GetDistribution(runMetrics, filterOptions, firstCycle, lastCycle);
            // Starts at 1, so a distribution with no nonzero entries still gives an X maximum of
            // 1.1.
            var max = 1;
            var bins = QScoreMetricLogic.GetBins(runMetrics);
            for (var i = 0; i < distribution.Count; ++i)
            {
                // Missing Q, do not render
                if (distribution[i] == 0) continue;

                var width  = 1;
                // By default entry i stands for Q score i+1 and gets a bar of width 1.
                var xvalue = i + 1;
                if (bins != null)
                {
                    // For compressed data the bins are read by position, so bins must have an
                    // entry for every distribution index. The bar spans Lower to Upper inclusive:
                    // Lower 20 and Upper 24 give a bar at 20 with width 5.
                    if (runMetrics.QscoreByLaneData.IsCompressed || runMetrics.QscoreData.IsCompressed)
                    {
                        width  = bins[i].Upper - bins[i].Lower + 1;
                        xvalue = bins[i].Lower;
                    }
                    else
                    {
                        // For uncompressed data, looks up the bin whose Value equals the Q score
                        // i+1. If there is no such bin, the bar keeps width 1 at i+1.
                        var bin = bins.FirstOrDefault(b => b.Value == i+1);
                        if (bin != null)
                        {
                            width  = bin.Upper - bin.Lower + 1;
                            xvalue = bin.Lower;
                        }
                    }
                }

                series.Add(new Bar {XValue = xvalue, Height = distribution[i], Width = width});
                // Tracks the right edge of the furthest bar: a bar at 35 with width 5 gives 40,
                // which makes the X maximum 44.
                max = Math.Max(max, xvalue+width);
            }

            // AutoScale runs first, so the X maximum and minimum set after it override whatever it
            // picked.
            plotData.AutoScale(false, 1.1f);
            plotData.Axes.X.Max = max * 1.1f;
            plotData.Axes.X.Min = 1;

            // The barcode and lane description are joined with a space. The read and surface
            // descriptions are added only when those filters are set, and the surface only when
            // the run supports multiple surfaces.
            plotData.Title = String.Join(" ", new List<string>
            {
                            runMetrics.Run.Flowcell.Barcode,
                            filterOptions.GetLaneFilterDescription(),
            });
            if (filterOptions.Read.HasValue)
            {
                plotData.Title += " " + filterOptions.GetReadFilterDescription();
            }
            if (runMetrics.SupportsMultiSurface)
            {
                if (filterOptions.Surface.HasValue)
                {
                    plotData.Title += " " + filterOptions.GetSurfaceFilterDescription();
                }
            }
            plotData.Axes.X.Title = "Q Score";
            plotData.Axes.Y.Title = "Total (" + unit + ")";
            return plotData;
        }

        /// <summary>
        /// NextSeq500 gets a single scheme. Every other instrument type gets seven schemes, in the
        /// order listed, and each scheme is a list of three-integer BinMappings.
        /// </summary>
        public static List<BinningScheme> GetBinningSchemes(InstrumentType type)
        {
            var binningSchemes = new List<BinningScheme>();
            if (type == InstrumentType.NextSeq500)
            {
                binningSchemes.Add(new BinningScheme
                {
                    Mappings = new List<BinMappings>
                    {
                        new BinMappings(8, 0, 10),
                        new BinMappings(13, 10, 10),
                        new BinMappings(22, 20, 5),
                        new BinMappings(27, 25, 5),
                        new BinMappings(32, 30, 5),
                        new BinMappings(37, 35, 5),
                    }
                });
            }
            else
            {
                binningSchemes.Add(new BinningScheme
                {
                    Mappings = new List<BinMappings>
                    {
                        new BinMappings(6, 0, 10),
                        new BinMappings(15, 10, 10),
                        new BinMappings(22, 20, 5),
                        new BinMappings(27, 25, 5),
                        new BinMappings(33, 30, 5),
                        new BinMappings(37, 35, 5),
                        new BinMappings(40, 40, 10),
                    }
                });
                binningSchemes.Add(new BinningScheme
                {
                    Mappings = new List<BinMappings>
                    {
                        new BinMappings(7, 0, 10),
                        new BinMappings(16, 10, 10),
                        new BinMappings(24, 20, 7),
                        new BinMappings(29, 27, 3),
                        new BinMappings(33, 30, 5),
                        new BinMappings(38, 35, 15),
                    }
                });
                binningSchemes.Add(new BinningScheme
                {
                    Mappings = new List<BinMappings>
                    {
                        new BinMappings(7, 0, 10),
                        new BinMappings(16, 10, 10),
                        new BinMappings(25, 20, 10),
                        new BinMappings(33, 30, 5),
                        new BinMappings(38, 35, 15),
                    }
                });
                binningSchemes.Add(new BinningScheme
                {
                    Mappings = new List<BinMappings>
                    {
                        new BinMappings(7, 0, 10),
                        new BinMappings(20, 10, 20),
                        new BinMappings(33, 30, 5),
                        new BinMappings(38, 35, 15),
                    }
                });
                binningSchemes.Add(new BinningScheme
                {
                    Mappings = new List<BinMappings>
                    {
                        new BinMappings(7, 0, 10),
                        new BinMappings(20, 10, 20),
                        new BinMappings(36, 30, 20),
                    }
                });
                binningSchemes.Add(new BinningScheme
                {
                    Mappings = new List<BinMappings>
                    {
                        new BinMappings(13, 0, 28),
                        new BinMappings(35, 28, 22),
                    }
                });
                binningSchemes.Add(new BinningScheme
                {
                    Mappings = new List<BinMappings>
                    {
                        new BinMappings(20, 0, 50),
                    }
                });
            }
            return binningSchemes;
        }
    }
}

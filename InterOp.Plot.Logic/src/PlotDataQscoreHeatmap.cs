/*
 * Builds the Q score heat map. The axes run from 0 to the highest Q score cycle on X, and from 0
 * to the larger of the maximum Q values in the by-lane and overall Q score data on Y. The title is
 * the barcode and lane description, plus the surface description when a multi-surface run has a
 * surface filter. The cells are filled by QScoreMetricLogic.PopulateQscoreHeatmapData using the
 * same filter.
 */
using System.Collections.Generic;
using InterOp.Logic;
using InterOp.Logic.Metrics;
using InterOp.Logic.Utils;
using InterOp.Model;
using InterOp.Model.Enums;

namespace InterOp.Plot.Logic
{
    /// <summary>
    /// Calculating data for the Q Score Heat map, used by both Legacy and Context viewers
    /// </summary>
    public class PlotDataQscoreHeatmap
    {
        public static HeatmapData GetPlotData(RunMetrics runMetrics, FilterOptions filterOptions)
        {
            if (runMetrics == null)
            {
                return null;
            }

            var heatmapData = new HeatmapData
            {
                Axes =
                {
                    X =
                    {
                        Min = 0,
                        Max = runMetrics.GetMaxCycle(MetricType.Qscore),
                        Title = "Cycle"
                    }, 
                    Y =
                    {
                        Min = 0,
                        Max = System.Math.Max(runMetrics.QscoreByLaneData.MaxQVal(),runMetrics.QscoreData.MaxQVal()),
                        Title = "Q Score"
                    }
                } 
            };

            var titleParts = new List<string>{runMetrics.Run.Flowcell.Barcode, filterOptions.GetLaneFilterDescription()};
            if (runMetrics.SupportsMultiSurface)
            {
                if(filterOptions.Surface!=null)
                    titleParts.Add(filterOptions.GetSurfaceFilterDescription());
            }

            heatmapData.Title = string.Join(" ", titleParts);

            heatmapData.Data=QScoreMetricLogic.PopulateQscoreHeatmapData(runMetrics, filterOptions);
            return heatmapData;
        }

    }
}

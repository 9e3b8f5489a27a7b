/*
 * Builds a centered green bar chart of the percentage of PF reads identified for each index in one
 * lane, using that lane's index summary. Each MappedReads entry becomes one bar at x 1 to n.
 */
using System.Linq;
using InterOp.Logic.Summary;
using InterOp.Model;

namespace InterOp.Plot.Logic
{
    public class PlotDataSampleQC
    {
        /// <summary>
        /// Returns null for a null run. If there is no summary, or it has no MappedReads, the
        /// result has axis titles but no series.
        /// </summary>
        public static PlotData GetPlotData(RunMetrics runData, int laneIndex)
        {
            if (runData == null)
            {
                return null;
            }
            var plotData    = new PlotData();
            var plotSeries  = new PlotSeries { TypeEnum = SeriesType.Bar };
            plotSeries.Options.Add(BarSeriesOptions.Centered.ToString());
            plotSeries.Color = "Green";
            plotSeries.Title = "% reads";

            var indexSummary = SummaryLogic.GetIndexSummary(runData, laneIndex);
            if (indexSummary != null && indexSummary.MappedReads != null)
            {
                for (var i = 0; i < indexSummary.MappedReads.Count; i++)
                {
                    plotSeries.Add(new Bar
                        {
                             Height = indexSummary.MappedReads[i],
                             Width  = 1,
                             XValue = i+1
                        });
                }
                plotData.Series.Add(plotSeries);
                plotData.AutoScale(true, 1.1f);
                // Setting the X maximum to n+1 leaves room for the centered bar at x n.
                plotData.Axes.X.Max = indexSummary.MappedReads.Count + 1;
                // The Y maximum is the largest value plus 5, converted to an integer: a largest
                // value of 12 gives 17. DefaultIfEmpty(0) makes an empty list give 5 instead of
                // throwing.
                plotData.Axes.Y.Max = System.Convert.ToInt32(indexSummary.MappedReads.DefaultIfEmpty(0).Max()+5);
            }
            plotData.Axes.X.Title = "Index Number";
            plotData.Axes.Y.Title = "% Reads Identified (PF)";
            return plotData;
        }
    }
}

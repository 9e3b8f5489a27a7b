using System;

using InterOp.Model.Metrics;

namespace InterOp.Logic
{
    public static partial class RunMetricLogic
    {
        /// <summary>
        /// Brings a cycle metric set's MaxCycle up to the highest cycle it holds, and records on each
        /// tile metric the latest cycle this set reached for that tile (extracted, called, error or
        /// Q-scored, by the kind of set).
        /// </summary>
        /// <param name="tileMetrics">Tile metrics of the run</param>
        /// <param name="metricSet">Cycle metric set</param>
        private static void SetMaxCycleForMetricSet<T>(TileMetricSet tileMetrics, BaseCycleMetricSet<T> metricSet) where T : BaseCycleMetric
        {
            foreach (var metric in metricSet.AllMetrics)
            {
                metricSet.MaxCycle = Math.Max(metricSet.MaxCycle, metric.Cycle);
                var tileMetric = tileMetrics.GetMetric(metric.Lane, metric.Tile);
                if (tileMetric == null)
                    continue;
                if (metricSet is ExtractionMetricSet)
                    tileMetric.LatestExtractedCycle = Math.Max(tileMetric.LatestExtractedCycle, metric.Cycle);
                else if (metricSet is CorrectedIntMetricSet)
                    tileMetric.LatestCalledCycle = Math.Max(tileMetric.LatestCalledCycle, metric.Cycle);
                else if (metricSet is ErrorMetricSet)
                    tileMetric.LatestErrorCycle = Math.Max(tileMetric.LatestErrorCycle, metric.Cycle);
                else
                    tileMetric.LatestQScoredCycle = Math.Max(tileMetric.LatestQScoredCycle, metric.Cycle);
            }
        }
    }
}

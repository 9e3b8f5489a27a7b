/*
 * Sums, as a long, the ReadErrors counts for zero through numErrors errors at one lane, tile and
 * cycle, returning 0 when no metric exists.
 */
using System.Linq;
using InterOp.Model.Metrics;

namespace InterOp.Logic.Metrics
{


    public static class ErrorMetricLogic
    {
        public static float GetNumberReadsByError(ErrorMetricSet error, int lane, int tile, int cycle, int numErrors)
        {
            var metric = error.GetMetric(lane, tile, cycle);
            if (metric != null) return metric.ReadErrors.Take(numErrors + 1).Sum(s=> (long) s);

            return 0;
        }

    }
}

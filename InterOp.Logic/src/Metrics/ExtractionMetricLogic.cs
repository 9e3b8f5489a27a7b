/*
 * Estimates a typical cycle duration from the extraction timestamps of one tile, the lane and tile
 * of the first metric in the set. It takes the minute gaps between consecutive cycles and picks a
 * middle value, or returns -1 when no gap can be measured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InterOp.Model;
using InterOp.Model.Metrics;

namespace InterOp.Logic.Metrics {
    public static class ExtractionMetricLogic
    {

        /// <summary>
        /// This is an approximation based on the median cycle time in the first tile.  
        /// 
        /// It is not intended to be definitive
        /// </summary>
        public static float GetMedianCycleTime(ExtractionMetricSet metricSet)
        {
            List<float> deltas = new List<float>();
            if(metricSet.MaxCycle > 0 && metricSet.AllMetrics.Any()) {
                ExtractionMetric first = metricSet.AllMetrics.First();
                // Indexed by cycle minus one, so metric cycles must lie in 1..MaxCycle. Cycles
                // with no metric keep DateTime.MinValue, and any gap touching one is skipped.
                DateTime[] times = new DateTime[metricSet.MaxCycle];
                foreach(ExtractionMetric metric in metricSet.GetMetricsForTile(first.Lane, first.Tile)) {
                    times[metric.Cycle-1] = metric.Time;
                }
                for (int i = 0; i < times.Length-1; i++) { 
                    DateTime time1 = times[i];
                    DateTime time2 = times[i + 1];
                    if(time1 == DateTime.MinValue || time2 == DateTime.MinValue) {
                        continue;
                    }
                    // The gap from index 4 to 5 (cycle 5 to cycle 6) is left out of the deltas.
                    if (i != 4) {
                        deltas.Add((float)(time2.Subtract(time1).TotalMinutes));
                    }
                }
            }
            if(deltas.Count > 0) {
                float[] arr = deltas.ToArray();
                Array.Sort(arr);
                // With an even count this picks the upper middle value, so sorted gaps [3,4,5,6]
                // return 5.
                return arr[arr.Length/2];
            } else {
                return -1;
            }
        }
    }
}

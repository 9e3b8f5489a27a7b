using System;
using System.Collections.Generic;

namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Container for metrics where each metric contains a lane,tile,read.
    /// See derived classes for documentation on metric file documentation and byte layout.
    /// </summary>
    /// <typeparam name="T">The type of the metric</typeparam>
    public class BaseReadMetricSet<T> : BaseMetricSet<T> where T : BaseReadMetric
    {
        /// <summary>
        /// Get a metric for a given lane, tile and read
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <param name="tile">The tile number</param>
        /// <param name="read">The read number</param>
        /// <returns>Returns a metric for a given lane, tile and read</returns>
        public T GetMetric(int lane, int tile, int read)
        {
            // The read number goes into the cycle slot of the key (bit 32 and up), so read and
            // cycle keys share one layout.
            return GetMetric(GetKey(lane, tile, read));
        }

        /// <summary>
        /// This is unsupported
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <param name="tile">The tile number</param>
        /// <returns>Nothing</returns>
        public override T GetMetric(int lane, int tile)
        {
            // Read sets key their entries by lane, tile and read, so a lane-and-tile lookup cannot
            // match.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Add a metric to a set
        /// </summary>
        /// <param name="metric">The metric to be added</param>
        public override void AddMetric(T metric)
        {
            // Two metrics with the same lane, tile and read overwrite each other.
            AddMetric(GetKey(metric.Lane, metric.Tile, metric.Read), metric);
        }

        /// <summary>
        /// Determine if there exists a combination of lane, tile and read in hte set
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <param name="tile">The tile number</param>
        /// <param name="read">The read number</param>
        /// <returns>Returns a boolean indicating whether or not the lane, tile and read exist in the set</returns>
        public bool HasMetric(int lane, int tile, int read)
        {
            return HasMetric(GetKey(lane, tile, read));
        }

        /// <summary>
        /// Return a list of metrics that match the lane, tile and each read in the given list.
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <param name="tile">The tile number</param>
        /// <param name="reads">The read list</param>
        /// <returns>Returns a list of lane and tile pairings given the read</returns>
        public IEnumerable<T> GetMetricsByCycle(int lane, int tile, IEnumerable<int> reads)
        {
            var metrics = new List<T>();
            // The loop variable is named cycle but holds read numbers. Missing reads are skipped.
            foreach (var cycle in reads)
            {
                var m = GetMetric(lane, tile, cycle);
                if (m != null)
                    metrics.Add(m);
            }
            return metrics;
        }
    }
}

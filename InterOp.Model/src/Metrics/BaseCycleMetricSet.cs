using System.Collections.Generic;
using System.Linq;

namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Container for metrics where each metric contains a lane,tile,cycle.
    /// See derived classes for documentation on metric file documentation and byte layout.
    /// </summary>
    /// <typeparam name="T">The type of the metric</typeparam>
    public class BaseCycleMetricSet<T> : BaseMetricSet<T> where T:BaseCycleMetric
    {
        private int _maxCycle;

        /// <summary>
        /// Gets or sets the maximum cycle number
        /// </summary>
        public int MaxCycle
        {
            get { return _maxCycle; }
            // Values above 5000 are clamped to 5000. Example: setting 6000 stores 5000. There is
            // no lower clamp.
            set { _maxCycle = System.Math.Min(value, 5000); }
        }

        /// <summary>
        /// Get a metric for a given lane, tile and cycle
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <param name="tile">The tile number</param>
        /// <param name="cycle">The cycle number</param>
        /// <returns>Returns a metric for a given lane, tile and cycle</returns>
        public T GetMetric(int lane, int tile, int cycle)
        {
            return GetMetric(GetKey(lane, tile, cycle));
        }

        /// <summary>
        /// This is unsupported
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <param name="tile">The tile number</param>
        /// <returns>Nothing</returns>
        public override T GetMetric(int lane, int tile)
        {
            // Cycle sets key their entries by lane, tile and cycle, so a lookup by lane and tile
            // alone could never match. It throws instead of returning null.
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Add a metric to a set
        /// </summary>
        /// <param name="metric">The metric to be added</param>
        public override void AddMetric(T metric)
        {
            // Metrics here are keyed by cycle as well, so the base lane-tile key cannot be used.
            AddMetric(GetKey(metric.Lane, metric.Tile, metric.Cycle), metric);
        }

        /// <summary>
        /// Determine if there exists a combination of lane, tile and cycle in hte set
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <param name="tile">The tile number</param>
        /// <param name="cycle">The cycle number</param>
        /// <returns>Returns a boolean indicating whether or not the lane, tile and cycle exist in the set</returns>
        public bool HasMetric(int lane, int tile, int cycle)
        {
            return HasMetric(GetKey(lane, tile, cycle));
        }

        /// <summary>
        /// Return a list of metrics that match the lane, tile and each cycle in the given list.
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <param name="tile">The tile number</param>
        /// <param name="cycles">The cycle list, retrieved with GetAllCycles()</param>
        /// <returns>Returns a list of metrics given a lane number, tile number, and a list of cycles.</returns>
        public IEnumerable<T> GetMetricsByCycle(int lane, int tile, IEnumerable<int> cycles)
        {
            var metrics = new List<T>();
            foreach (var cycle in cycles)
            {
                var m = GetMetric(lane, tile, cycle);
                // Cycles with no metric are skipped, so the result can be shorter than the input
                // list and carries no placeholders.
                if (m != null)
                    metrics.Add(m);
            }
            return metrics;
        }

        /// <summary>
        /// Returns all metrics corresponding to each cycle in the list.  Does not require lane and tile.
        /// </summary>
        /// <param name="cycles">List of cycles</param>
        /// <returns>Metrics whose cycle is in the list</returns>
        public IEnumerable<T> GetMetricsByCycle(IEnumerable<int> cycles)
        {
            // cycles is enumerated once for every metric. Pass a materialized collection rather
            // than a costly lazy query.
            return from m in Lookup.Values
                   where cycles.Contains(m.Cycle)
                   select m;
        }


        /// <summary>
        /// Get all unique cycles represented in the set, sorted incrementally by cycle in smallest to largest
        /// </summary>
        /// <returns>A list of cycles in the set in increasing order.</returns>
        public IEnumerable<int> GetAllCycles()
        {
            // Deferred query: it is re-evaluated against the current contents on each enumeration.
            return (from m in Lookup.Values
                    select m.Cycle).Distinct().OrderBy(c => c);
        }

        /// <summary>
        /// Get all metrics for a lane,tile
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <param name="tile">The tile number</param>
        /// <returns>Returns a list of metrics for a matching lane and tile.</returns>
        public IEnumerable<T> GetMetricsForTile(int lane, int tile)
        {
             return from m in Lookup.Values
                    where m.Lane == lane && m.Tile == tile
                    select m;
        }
    }
}

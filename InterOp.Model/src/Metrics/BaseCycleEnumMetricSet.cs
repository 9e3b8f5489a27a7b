using System;
using System.Collections.Generic;
using System.Linq;

namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Container for metrics where metric contains a lane, tile and cycle but is identified by an enumerated value.
    /// </summary>
    /// <typeparam name="T">The Type of the metric, including an enumerated value</typeparam>
    /// <typeparam name="TU">The Type of the enumerator</typeparam>
    public class BaseCycleEnumMetricSet<T,TU> : BaseMetricSet<T> where T : BaseCycleEnumMetric<TU> where TU: struct, IConvertible
    {
        /// <summary>
        /// Gets or sets the maximum cycle number.
        /// </summary>
        public int MaxCycle { get; set; }

        /// <summary>
        /// Gets a metric for a given lane, tile and cycle given the type
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <param name="tile">The tile number</param>
        /// <param name="cycle">The cycle number</param>
        /// <param name="tu">The enumerated value</param>
        /// <returns>Returns the metric for the lane, tile, cycle, and enumerated value</returns>
        public T GetMetric(int lane, int tile, int cycle, TU tu)
        {
            // Convert.ToInt32 on a boxed enum gives its underlying value, which is shifted to bit
            // 48 of the key. Enum values must fit in 16 bits to stay distinct.
            return GetMetric(GetKey(lane, tile, cycle, Convert.ToInt32(tu)));
        }

        /// <summary>
        /// This method is unsupported
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <param name="tile">The tile number</param>
        /// <returns>Nothing</returns>
        public override T GetMetric(int lane, int tile)
        {
            // Entries are keyed by lane, tile, cycle and enum value, so a lane-and-tile lookup
            // cannot match.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Adds a metric to the set
        /// </summary>
        /// <param name="metric">The metric to be added</param>
        public override void AddMetric(T metric)
        {
            // Unlike BaseCycleMetricSet, MaxCycle here has no clamp.
            AddMetric(GetKey(metric.Lane, metric.Tile, metric.Cycle, Convert.ToInt32(metric.EType)), metric);
        }

        /// <summary>
        /// Determines if lane, tile, cycle, and enumerator exist in set
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <param name="tile">The tile number</param>
        /// <param name="cycle">The cycle number</param>
        /// <param name="tu">The enumerated value</param>
        /// <returns>A boolean indicating whether the lane, tile, cycle, and enumerator exist in the set</returns>
        public bool HasMetric(int lane, int tile, int cycle, TU tu)
        {
            return HasMetric(GetKey(lane, tile, cycle, Convert.ToInt32(tu)));
        }

        /// <summary>
        /// Return all metrics in the cycle list
        /// </summary>
        /// <param name="cycles">The cycle range</param>
        /// <returns>A list of cycles in the cycle the set.</returns>
        public IEnumerable<T> GetMetricsByCycle(IEnumerable<int> cycles)
        {
            // cycles is enumerated once per metric, so pass a materialized collection.
            return from m in Lookup.Values
                   where cycles.Contains(m.Cycle)
                   select m;
        }
    }
}

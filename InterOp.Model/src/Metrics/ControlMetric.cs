using System.Collections.Generic;

namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Stores the summation of occurrences of an index within a run, as well as base distribution across low complexity and phix controls.
    /// </summary>
    public class ControlMetric : BaseReadMetric
    {
        /// <summary>
        /// Gets or sets the Control Counts
        /// </summary>
        public Dictionary<string,Dictionary<string,uint>> ControlCounts;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <param name="read">Read number</param>
        public ControlMetric(int lane, int tile, int read) : base(lane, tile, read)
        {
        }
    }
}

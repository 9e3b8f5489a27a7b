using System.Collections.Generic;

namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Encapsulates a set of the IndexMetrics where each index contains a Dictionary with a key that corresponds to an index sequence and a int of the total associated index sequences
    /// </summary>
    public class IndexMetricSet : BaseReadMetricSet<IndexMetric>
    {
        /// <summary>
        /// Gets or Sets the indices
        /// </summary>
        public List<string> Indices;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public IndexMetricSet()
        {
            // Starts empty, never null.
            Indices = new List<string>();
        }
    }
}

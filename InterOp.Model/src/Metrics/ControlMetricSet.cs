using System.Collections.Generic;

namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Encapsulation of the control metrics
    /// </summary>
    public class ControlMetricSet : BaseReadMetricSet<ControlMetric>
    {
        /// <summary>
        /// Gets or Sets teh index sequences
        /// </summary>
        public List<string> Indices;
        
        /// <summary>
        /// Constructor
        /// </summary>
        public ControlMetricSet()
        {
            // Starts empty, never null.
            Indices = new List<string>();
        }
    }
}

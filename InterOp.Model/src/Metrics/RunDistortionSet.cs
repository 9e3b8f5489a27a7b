using System.Collections.Generic;

namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Container for the RunDistortion metric.  This will contain one or more RunDistortion metrics.
    /// </summary>
    public class RunDistortionSet : List<RunDistortion>
    {
        /// <summary>
        /// Number of metric versions
        /// </summary>
        public byte Version { get; set; }
    }
}

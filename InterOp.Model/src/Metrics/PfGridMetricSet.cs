namespace InterOp.Model.Metrics
{
    /// <summary>
    /// A set of PF grid metrics
    /// </summary>
    public class PfGridMetricSet : BaseMetricSet<PfGridMetric> 
    {
        /// <summary>
        /// Gets or sets the number of bins in the x column direction
        /// </summary>
        public ushort NumBinsX { get; set; }

        /// <summary>
        /// Gets or sets the number of bins in the y row direction
        /// </summary>
        public ushort NumBinsY { get; set; }

        /// <summary>
        /// Gets or sets the area of cluster locations in mm
        /// </summary>
        public float LocsAreaInMm { get; set; }
    }
}

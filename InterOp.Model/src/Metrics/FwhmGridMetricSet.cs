namespace InterOp.Model.Metrics
{
    /// <summary>
    /// This stores a collection of FwhmGridMetrics in a Dictionary.
    /// </summary>
    public class FwhmGridMetricSet : BaseCycleMetricSet<FwhmGridMetric>
    {
        /// <summary>
        /// Number of X grids
        /// </summary>
        public byte NumberOfGridsX;
        /// <summary>
        /// Number of Y grids
        /// </summary>
        public byte NumberOfGridsY;
    }
}

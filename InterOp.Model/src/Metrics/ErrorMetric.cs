namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Encapsulates a single erro metric
    /// </summary>
    public class ErrorMetric : BaseCycleMetric
    {
        /// <summary>
        /// Error rate
        /// </summary>
        public float ErrorRate;

        /// <summary>
        /// Total number of reads
        /// </summary>
        public uint TotalReads;

        /// <summary>
        /// List of read errors
        /// </summary>
        public uint[] ReadErrors;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <param name="cycle">Cycle</param>
        public ErrorMetric(int lane, int tile, int cycle)
            : base(lane, tile, cycle)
        {
        }
    }
}

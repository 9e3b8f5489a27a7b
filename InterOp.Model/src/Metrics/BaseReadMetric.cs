namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Metric with additional Read specifier.  Contains a lane,tile,read record.
    /// </summary>
    public class BaseReadMetric : BaseMetric
    {
        /// <summary>
        /// Gets the read number
        /// </summary>
        public int Read { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <param name="read">Read number</param>
        public BaseReadMetric(int lane, int tile, int read)
            : base(lane, tile)
        {
            // Read is fixed at construction because BaseReadMetricSet builds its key from it.
            Read = read;
        }
    }
}

namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Stores color balancing ratios for A and C to T and G respectively
    /// </summary>
    public class ColorMatrixMetric : BaseCycleMetric
    {
        /// <summary>
        /// The Color Matrix
        /// </summary>
        public float[] ColorMatrix;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lane">Lane Number</param>
        /// <param name="tile">Tile Number</param>
        /// <param name="cycle">Cycle Number</param>
        public ColorMatrixMetric(int lane, int tile, int cycle)
            : base(lane, tile, cycle)
        {
        }
    }
}

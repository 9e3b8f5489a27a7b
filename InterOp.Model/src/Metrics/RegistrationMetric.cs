namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Stores data for affine transform and offsets used for registration
    /// </summary>
    public class RegistrationMetric : BaseCycleMetric
    {
        /// <summary>
        /// The affine transform for a cycle
        /// </summary>
        public float[][] AffineTransform;

        /// <summary>
        /// The subtile offsets used for registration for a cycle
        /// </summary>
        public float[][] SubTileOffsets;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">The tile number</param>
        /// <param name="cycle">The cycle number</param>
        public RegistrationMetric(int lane, int tile, int cycle) : base(lane, tile, cycle) { }
    }
}

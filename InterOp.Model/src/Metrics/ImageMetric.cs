namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Metric used to visualize the sequence of images
    /// </summary>
    public class ImageMetric : BaseCycleMetric
    {
        /// <summary>
        /// 5% most extreme low value for an image channel
        /// </summary>
        public ushort[] MinContrast;

        /// <summary>
        /// 5% most extreme high value for an image channel
        /// </summary>
        public ushort[] MaxContrast;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <param name="cycle">Cycle number</param>
        public ImageMetric(int lane, int tile, int cycle)
            : base(lane, tile, cycle)
        {
        }
    }
}

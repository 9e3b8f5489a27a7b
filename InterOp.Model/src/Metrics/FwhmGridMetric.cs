namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Metric for Fwhm
    /// </summary>
    public class FwhmGridMetric : BaseCycleMetric
    {
        /// <summary>
        /// Number of X grids
        /// </summary>
        public byte NumberOfGridsX;
        /// <summary>
        /// Number of Y grids
        /// </summary>
        public byte NumberOfGridsY;
        /// <summary>
        /// Full Width Half Max for a tile
        /// </summary>
        public float[][] Fwhm;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <param name="cycle">Cycle number</param>
        public FwhmGridMetric(int lane, int tile, int cycle)
            : base(lane, tile, cycle)
        {
        }
    }
}

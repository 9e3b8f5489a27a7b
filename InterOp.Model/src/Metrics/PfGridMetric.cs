namespace InterOp.Model.Metrics
{
    /// <summary>
    /// This contains pass filtered grid metrics based on the grid size
    /// </summary>
    public class PfGridMetric : BaseMetric
    {
        /// <summary>
        /// count of the total number of clusters in a spatial grid for a tile 
        /// </summary>
        public uint[,] ClusterCount;

        /// <summary>
        /// count of only pass filter clusters in a spatial grid for a tile
        /// </summary>
        public uint[,] PfClusterCount;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        public PfGridMetric(int lane, int tile): base(lane,tile) { }
    }
}

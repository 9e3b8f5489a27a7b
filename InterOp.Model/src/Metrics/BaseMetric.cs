namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Most metrics per tile.  Contains a lane-tile record.
    /// </summary>
    public class BaseMetric
    {
        /// <summary>
        /// Lane for the metric record
        /// </summary>
        public int Lane { get; private set; }

        /// <summary>
        /// Tile number for the metric record
        /// </summary>
        public int Tile { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        public BaseMetric(int lane, int tile)
        {
            // Lane and tile are fixed at construction because the containing set builds its lookup
            // key from them. Changing them after insertion would leave the metric under a stale
            // key.
            Lane = lane;
            Tile = tile;
        }
    }
}

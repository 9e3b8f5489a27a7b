namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Metric across cycles, containing a lane,tile,cycle record
    /// </summary>
    public class BaseCycleMetric : BaseMetric
    {
        /// <summary>
        /// Cycle for the metric
        /// </summary>
        public int Cycle { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <param name="cycle">Cycle number</param>
        public BaseCycleMetric(int lane, int tile, int cycle)
            : base(lane, tile)
        {
            // Cycle is also part of the key in cycle-based sets, so it is read-only for the same
            // reason as lane and tile.
            Cycle = cycle;
        }
    }
}

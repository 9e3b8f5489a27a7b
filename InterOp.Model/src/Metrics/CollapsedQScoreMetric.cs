using InterOp.Model.Metrics;

namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Collapsed Q-score distribution.   Note that only the most important q-values are allowed, which is, 0,10-40 and every increment after
    /// </summary>
    public class CollapsedQScoreMetric : BaseCycleMetric
    {
        /// <summary>
        /// Total for the specific tile and cycle
        /// </summary>
        public uint Total;

        /// <summary>
        /// Cumulative total for all of the tiles and cycles
        /// </summary>
        public ulong CumTotal;

        /// <summary>
        /// Median Q Score for the specific tile and cycle
        /// </summary>
        public float MedianQScore;

        /// <summary>
        /// Number of values greater than 2030 for the specific tile and cycle.
        /// </summary>
        public uint[] Over2030 = new uint[2];

        /// <summary>
        /// Cumulative total of the values greater 2030 for all of the tiles and cycles.
        /// </summary>
        public ulong[] CumOver2030 = new ulong[2];

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <param name="cycle">Cycle</param>
        public CollapsedQScoreMetric(int lane, int tile, int cycle) : base(lane, tile, cycle) { }
    }
}

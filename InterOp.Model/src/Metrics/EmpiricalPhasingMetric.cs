namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Stores the empirical phasing and prephasing values
    /// </summary>
    public class EmpiricalPhasingMetric : BaseCycleMetric
    {
        /// <summary>
        /// The empirical phasing value
        /// </summary>
        public float Phasing;

        /// <summary>
        /// The empirical prephasing value
        /// </summary>
        public float Prephasing;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <param name="cycle">Cycle</param>
        public EmpiricalPhasingMetric(int lane, int tile, int cycle) : base(lane, tile, cycle)
        {
        }
    }
}

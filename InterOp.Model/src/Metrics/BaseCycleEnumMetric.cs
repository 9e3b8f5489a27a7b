namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Metric across cycles with a unique enumerated value describing a unique property
    /// </summary>
    /// <typeparam name="T">The type of the enumerator</typeparam>
    public class BaseCycleEnumMetric<T> : BaseMetric
    {
        /// <summary>
        /// Cycle for the metric
        /// </summary>
        public int Cycle { get; private set; }
        /// <summary>
        /// Enumerator describing teh unique properties of the metric
        /// </summary>
        public T EType { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <param name="tile">The tile numbre</param>
        /// <param name="cycle">The cycle number</param>
        /// <param name="t">The enumerated value</param>
        public BaseCycleEnumMetric(int lane, int tile, int cycle, T t)
            : base(lane, tile)
        {
            // Cycle and EType are fixed at construction because both feed the set key. EType must
            // convert to int or insertion throws.
            Cycle = cycle;
            EType = t;
        }
    }
}

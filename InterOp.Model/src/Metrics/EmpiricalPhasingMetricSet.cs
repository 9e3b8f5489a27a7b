namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Stores all the empirical phasing metrics
    /// </summary>
    public class EmpiricalPhasingMetricSet : BaseCycleMetricSet<EmpiricalPhasingMetric>
    {
    }
}

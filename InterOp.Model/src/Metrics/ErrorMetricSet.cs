namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Stores a colleciton of Error metrics
    /// </summary>
    public class ErrorMetricSet : BaseCycleMetricSet<ErrorMetric>
    {
    }
}

namespace InterOp.Model.Metrics
{
    /// <summary>
    /// A set of regstration metrics
    /// </summary>
    public class RegistrationMetricSet : BaseCycleMetricSet<RegistrationMetric> 
    {
    }
}

namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Encapsulates a Collapsed Q-Score metrics
    /// </summary>
    public class CollapsedQScoreMetricSet : BaseCycleMetricSet<CollapsedQScoreMetric> 
    {
    }
}

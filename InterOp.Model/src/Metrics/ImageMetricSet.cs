namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Stores the set of Image metrics
    /// </summary>
    public class ImageMetricSet : BaseCycleMetricSet<ImageMetric>
    {
    }
}

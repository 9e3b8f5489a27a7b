namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Stores the color matrix metrics
    /// </summary>
    public class ColorMatrixMetricSet : BaseCycleMetricSet<ColorMatrixMetric>
    {
    }
}

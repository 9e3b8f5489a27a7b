namespace InterOp.Model.Metrics
{
    /// <summary>
    /// This is a collection of Corrected Intensity metrics per tile and cycle when using the nextera chemistry
    /// </summary>
    public class CorrectedIntMetricSet : BaseCycleMetricSet<CorrectedIntMetric>
    {
    }
}

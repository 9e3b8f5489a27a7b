namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Stores all the images retreived by the sequencer
    /// </summary>
    public class ExtractionMetricSet : BaseCycleMetricSet<ExtractionMetric>
    {
    }
}

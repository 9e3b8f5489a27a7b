using InterOp.Model.Enums;

namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Endapsulates a set of EventMetrics
    /// </summary>
    public class EventMetricSet : BaseCycleEnumMetricSet<EventMetric, EventType>
    {
    }
}

using System;
using InterOp.Model.Enums;

namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Two events are recorded: Start (value = 0) and End (value = 1).
    /// </summary>
    public class EventMetric : BaseCycleEnumMetric<EventType>
    {
        /// <summary>
        /// Event time: Date and time of the event.
        /// </summary>
        public DateTime PointTime = System.DateTime.MinValue;

        /// <summary>
        /// Event tick for the elapsed time.
        /// </summary>
        public long PointTicks;

        /// <summary>
        /// Event value: Start=0; End= 1.
        /// </summary>
        public int Value;

        /// <summary>
        /// Elapsed time since the start of the window in milliseconds.
        /// </summary>
        public double ElapsedMilliseconds;

        /// <summary>
        /// Elapsed time in ticks since the start of the window in milliseconds.
        /// </summary>
        public long ElapsedTicks;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <param name="cycle">Cycle</param>
        /// <param name="eventType">event type</param>
        public EventMetric(int lane, int tile, int cycle, EventType eventType)
            : base(lane, tile, cycle, eventType)
        {
        }
    }
}

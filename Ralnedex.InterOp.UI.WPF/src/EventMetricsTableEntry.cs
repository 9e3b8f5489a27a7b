using System;
using InterOp.Model.Enums;

namespace Ralnedex.InterOp.UI.WPF
{
    /// <summary>
    /// Event metric table entry
    /// </summary>
    public class EventMetricsTableEntry
    {
        /// <summary>
        /// Lane
        /// </summary>
        public int Lane { get; set; }

        /// <summary>
        /// Tile
        /// </summary>
        public int Tile { get; set; }

        /// <summary>
        /// Cycle
        /// </summary>
        public int Cycle { get; set; }

        /// <summary>
        /// Event type
        /// </summary>
        public EventType EventType { get; set; }

        /// <summary>
        /// The time stamp of the event
        /// </summary>
        public DateTime PointTime { get; set; }

        /// <summary>
        ///  The time stamp point value of the event in .net ticks
        /// </summary>
        public long PointTicks { get; set; }

        /// <summary>
        /// Event specific value
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// Elapsed time in milliseconds
        /// </summary>
        public double ElapsedMilliseconds { get; set; }

        /// <summary>
        /// Elapsed time in ticks
        /// </summary>
        public long ElapsedTicks { get; set; }

        /// <summary>
        /// Surface number
        /// </summary>
        public int Surface { get; set; }

        /// <summary>
        /// Swath number
        /// </summary>
        public int Swath { get; set; }

        /// <summary>
        /// Section number
        /// </summary>
        public int Section { get; set; }

        /// <summary>
        /// Tile number
        /// </summary>
        public int TileNumber { get; set; }
    }
}

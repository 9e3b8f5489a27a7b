using System;

namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Metric used to visualize the progress of an image processing and the sequence of images
    /// </summary>
    public class ExtractionMetric : BaseCycleMetric
    {
        /// <summary>
        /// Date and Time of when this metric started, this isn't recorded in V3 or V5.
        /// </summary>
        public DateTime Time = System.DateTime.MinValue;

        /// <summary>
        /// Intensity for each channel from a spot
        /// </summary>
        public UInt16[] Intensities = new ushort[4];

        /// <summary>
        /// Focus score for each channel
        /// </summary>
        public float[] FocusScores = new float[4];

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <param name="cycle">Cycle</param>
        public ExtractionMetric(int lane, int tile, int cycle)
            : base(lane, tile, cycle)
        {
        }
    }
}

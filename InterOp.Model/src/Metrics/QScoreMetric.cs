using System;
using InterOp.Model.Metrics;

namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Q-Score distribution metrics
    /// </summary>
    public class QScoreMetric : BaseCycleMetric
    {
        /// <summary>
        /// Array of q score counts of binned or all q scores up to 50
        /// </summary>
        public UInt32[] QScoreHist;

        /// <summary>
        /// Array of the cumulative of q scores of binned or all q scores up to 50 over the entire lane
        /// </summary>
        public float[] CumQScoreHist;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile Number</param>
        /// <param name="cycle">Cycle</param>
        /// <param name="numBins">Maximum number of bins</param>
        public QScoreMetric(int lane, int tile, int cycle, int numBins = 50 ) : base(lane,tile,cycle)
        {
            // Both arrays are sized by numBins. The set treats any length other than 50 as
            // compressed.
            QScoreHist = new uint[ numBins ];
            CumQScoreHist = new float[ numBins ];
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Data container which contains QScoreMetrics as well as binned qscores if applicable.
    /// </summary>
    public class QScoreMetricSet : BaseCycleMetricSet<QScoreMetric> 
    {
        /// <summary>
        /// QScore ranges
        /// </summary>
        public List<QScoreBin> QScoreBins { get; set; }
        
        /// <summary>
        /// Determine if QScore ranges are supplied.
        /// </summary>
        public bool IsBinned { get { return QScoreBins.Count > 0; } }

        /// <summary>
        /// Determines if the q-scores have been compressed (a.k.a binned) before being saved to a file
        /// </summary>
        public bool IsCompressed { get
                                   {
                                      // Every metric is assumed to share the first metric's
                                      // histogram length.
                                      int numQScores = NumQVals();
                                      // 0 means no data, and exactly 50 means uncompressed.
                                      // Example: 7 bins gives true, 50 gives false.
                                      return numQScores > 0 && numQScores != 50;
                                   } }
        /// <summary>
        /// Default constructor
        /// </summary>
        public QScoreMetricSet() {QScoreBins = new List<QScoreBin>();}

        /// <summary>
        /// Retrieve the number of q-scores in the metrics
        /// </summary>
        /// <returns>The number of q-scores each metric includes</returns>
        public int NumQVals()
        {
            // Reads only the first metric. Enumeration order is not defined, so mixed lengths
            // would give an arbitrary answer.
            return HasData ? AllMetrics.First().QScoreHist.Length : 0;
        }
        
        /// <summary>
        /// Retrieve the maximum q-score
        /// </summary>
        /// <returns>The maximum observed q-score, or the number of q-scores if q-scores have not been compressed</returns>
        public int MaxQVal()
        {
            // Uses the last bin's Upper, so QScoreBins must be ordered ascending. If compressed
            // data has no bins, Count - 1 is -1 and the indexer throws
            // ArgumentOutOfRangeException.
            return IsCompressed ? QScoreBins[QScoreBins.Count - 1].Upper : NumQVals();

        }
        
    }

    /// <summary>
    /// Encapsulation of a QScore range
    /// </summary>
    public class QScoreBin
    {
        /// <summary>
        /// Gets or sets the lower q-score.
        /// </summary>
        /// <value>The lowest q-score</value>
        public byte Lower { get; set; }

        /// <summary>
        /// Gets or sets the uppper q-score.
        /// </summary>
        /// <value>The upper q-score.</value>
        public byte Upper { get; set; }

        /// <summary>
        /// Gets or sets the q-score value to represent the range from Lower to Upper.
        /// </summary>
        /// <value>The q-score value representing the range.</value>
        public byte Value { get; set; }
        /// <summary>
        /// Basic Blank Constructor
        /// </summary>
        public QScoreBin() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lower">Lower QScore in bin</param>
        /// <param name="upper">Upper QScore in bin</param>
        /// <param name="value">The Single value to represent the QScore range</param>
        public QScoreBin(byte lower, byte upper, byte value)
        {
            Lower = lower;
            Upper = upper;
            Value = value;
        }
    }
}

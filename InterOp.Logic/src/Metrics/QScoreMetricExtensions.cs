using System.Collections.Generic;
using System.Linq;
using InterOp.Model.Metrics;

namespace InterOp.Logic.Metrics
{
    /// <summary>
    /// Handy operations for working with QScore metrics
    /// </summary>
    public static class QScoreMetricExtensions
    {
        /// <summary>
        /// Calculates the total number of scores
        /// </summary>
        /// <param name="metric">QScoreMetric</param>
        /// <param name="cum">Whether to calculate total using the cumulative distribution. True is yes, False is no.</param>
        /// <returns>Total number of scores in the histogram.</returns>
        public static float TotalScores(this QScoreMetric metric, bool cum = false)
        {
            if (!cum)
            {
                return metric.QScoreHist.Sum(s => s);
            }
            return metric.CumQScoreHist.Sum();
        }

        /// <summary>
        /// Calculates the percent of scores over a given number.
        /// </summary>
        /// <remarks>
        /// This will take into account the custom binning, if custom binning exists.
        /// </remarks>
        /// <param name="metric">QScoreMetric</param>
        /// <param name="qScore">QScore threshold</param>
        /// <param name="qBins">Binning metrics. This is optional.</param>
        /// <param name="cum">Whether to calculate using the cumulative distribution. True is yes, False is no.</param>
        /// <returns>Returns the percent of reads over given number</returns>
        public static float PercentOver(this QScoreMetric metric, int qScore, List<QScoreBin> qBins, bool cum = false)
        {
            // A zero total returns NaN rather than dividing, so callers see "no data" instead of a
            // 0 percent or an infinity.
            float total = metric.TotalScores(cum);
            if (total == 0)
            {
                return float.NaN;
            }
            float scoresOverQThreshold;
            if (qBins == null)
            {
                if (!cum)
                {
                    // Histogram index i holds Q-score i + 1, so index qScore - 1 is the first bin
                    // at or above the threshold. For example, qScore 30 sums indices 29 and up.
                    scoresOverQThreshold = metric.QScoreHist.Where((s, i) => i >= qScore - 1 && i < metric.QScoreHist.Length).Sum(s => s);
                }
                else
                {
                    scoresOverQThreshold = metric.CumQScoreHist.Where((s, i) => i >= qScore - 1 && i < metric.CumQScoreHist.Length).Sum();
                }
            }
            else
            {
                if (!cum)
                {
                    // With binning, each histogram slot is compared by its bin's representative
                    // Value rather than its index, so qBins must have at least as many entries as
                    // the histogram has slots.
                    scoresOverQThreshold = metric.QScoreHist.Where((s, i) => qBins[i].Value >= qScore && i < metric.QScoreHist.Length).Sum(s => s);
                }
                else
                {
                    scoresOverQThreshold = metric.CumQScoreHist.Where((s, i) => qBins[i].Value >= qScore && i < metric.CumQScoreHist.Length).Sum();
                }
            }
            return 100 * scoresOverQThreshold / total;
        }

        /// <summary>
        /// Calculates the percent of scores over a given number.
        /// </summary>
        /// <param name="metric">QScoreMetric</param>
        /// <param name="qScore">QScore threshold</param>
        /// <param name="cum">Whether to calculate using the cumulative distribution. True is yes, False is no.</param>
        /// <returns>Returns the percent of reads over given number</returns>
        public static float PercentOver(this QScoreMetric metric, int qScore, bool cum = false)
        {
            float total = metric.TotalScores(cum);
            if (total == 0)
            {
                return float.NaN;
            }
            float scoresOverQThreshold;
            if (!cum)
            {
                scoresOverQThreshold = metric.QScoreHist.Where((s, i) => i >= qScore - 1 && i < metric.QScoreHist.Length).Sum(s => s);
            }
            else
            {
                scoresOverQThreshold = metric.CumQScoreHist.Where((s, i) => i >= qScore - 1 && i < metric.CumQScoreHist.Length).Sum();
            }
            return 100 * scoresOverQThreshold / total;
        }

        /// <summary>
        /// Calculates the total number of scores over a given number.
        /// </summary>
        /// <param name="metric">QScoreMetric</param>
        /// <param name="qScore">QScore threshold</param>
        /// <returns>Total number of scores above threshold</returns>
        public static float ScoresOver(this QScoreMetric metric, int qScore)
        {
            return metric.QScoreHist.Where((s, i) => i >= qScore - 1 && i < metric.QScoreHist.Length).Sum(s => s);
        }

        /// <summary>
        /// Calculates the median score from a QScoreMetric object
        /// </summary>
        /// <param name="metric">QScoreMetric</param>
        /// <param name="qBins">Binning metrics</param>
        /// <returns>Median score in that metric set</returns>
        public static int GetMedianScore(this QScoreMetric metric, List<QScoreBin> qBins = null)
        {
            float total = metric.TotalScores();
            // This is the 1-based rank that the running count must reach. For example, 10 scores
            // give rank 6 and 9 scores give rank 5.
            float medianScore = total % 2 == 0 ? (total / 2) + 1 : (total + 1) / 2;
            long totalInBin = 0;
            for (int i = 0; i < metric.QScoreHist.Length; ++i)
            {
                totalInBin += metric.QScoreHist[i];
                if (totalInBin >= medianScore)
                {
                    if (qBins == null)
                    {
                        // The loop returns the first slot whose running count reaches the median
                        // rank, converted back to a 1-based Q-score.
                        return i + 1;
                    }
                    else
                    {
                        return qBins[i].Value;
                    }
                }
            }
            // A return value of -1 means the rank was never reached, for example when the
            // histogram is empty or all zero.
            return -1;
        }

        /// <summary>
        /// Percent of bases that exceeded 20 or 30 for standard collapsed q-score
        /// </summary>
        /// <param name="metric">CollapsedQScoreMetric</param>
        /// <param name="qScore">Type of qscore metric we want to record (20 or 30).</param>
        /// <param name="cum">Whether to calculate using the cumulative distribution. True is yes, False is no.</param>
        /// <returns>Percent over qscore 20/30</returns>
        public static float PercentOver(this CollapsedQScoreMetric metric, int qScore, bool cum)
        {
            // A metric with no over-20/30 counts reports 0 rather than failing.
            if (metric.Over2030 == null)
            {
                return 0;
            }
            if (qScore == 20)
            {
                if (!cum)
                {
                    // Over2030 index 0 holds the count over Q20 and index 1 the count over Q30. A
                    // zero Total gives NaN through float division, not an exception.
                    return 100 * (float)metric.Over2030[0] / (float)metric.Total;
                }
                return 100 * (float)metric.CumOver2030[0] / (float)metric.CumTotal;
            }
            if (qScore == 30)
            {
                if (!cum)
                {
                    return 100 * (float)metric.Over2030[1] / (float)metric.Total;
                }
                return 100 * (float)metric.CumOver2030[1] / (float)metric.CumTotal;
            }
            // Only 20 and 30 are tracked, so any other threshold yields 0.
            return 0;
        }
    }
}

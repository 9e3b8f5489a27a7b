using System;
using System.Linq;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;

namespace InterOp.Logic.Metrics
{
    /// <summary>
    /// Provides all necessary calculations to produce a bin by decade table
    /// </summary>
    public static class CorrectedIntensityMetricExtensions
    {
        /// <summary>
        /// Percentage of base at specified cycle
        /// </summary>
        /// <param name="metric">Defines the current entry and cycle</param>
        /// <param name="nucleotide">Nucleotide of the entry being counted</param>
        /// <returns> floating point representing the nucleotides percentage</returns>
        public static float PercentBase(this CorrectedIntMetric metric, Base nucleotide)
        {
            // Zero calls would divide by zero, so NaN is returned instead of a percentage.
            uint totalCalls = metric.TotalCalls();
            if (totalCalls != 0)
            {
                // The called count is multiplied by 100 in integer arithmetic before the cast to
                // float.
                return (float)(100 * metric.GetCalledCounts(nucleotide)) / totalCalls;
            }
            return Single.NaN;
        }

        /// <summary>
        /// Percentage of base intensity
        /// </summary>
        /// <param name="metric">Defines the current entry and cycle</param>
        /// <param name="nucleotide">Nucleotide of the entry being counted</param>
        /// <returns> floating point representing the nucleotides percentage</returns>
        public static float PercentInt(this CorrectedIntMetric metric, Base nucleotide)
        {

            uint totalIntensity = metric.TotalIntensity();
            if (totalIntensity != 0)
            {
                // The division is done in float so the percentage keeps its fraction, e.g. 25 of
                // 80 gives 31.25.
                return 100 * metric.GetCorrectedIntAll(nucleotide) / (float)totalIntensity;
            }
            return Single.NaN;
        }
        /// <summary>
        /// Percentage of base intensity called
        /// </summary>
        /// <param name="metric">Defines the current entry and cycle</param>
        /// <param name="nucleotide">Nucleotide of the entry being counted</param>
        /// <returns> floating point representing the nucleotides percentage</returns>
        public static float PercentIntCalled(this CorrectedIntMetric metric, Base nucleotide)
        {
            uint totalIntensity = metric.TotalIntensityCalled();
            if (totalIntensity != 0)
            {
                return 100 * metric.GetCorrectedIntCalled(nucleotide) / (float)totalIntensity;
            }
            return Single.NaN;
        }

        /// <summary>
        /// Computes the total number of calls made at the defined cycle
        /// </summary>
        /// <param name="metric">The metric container for the corrected intensity metric</param>
        /// <returns>An unsigned value for the total number of calls</returns>
        public static uint TotalCalls(this CorrectedIntMetric metric)
        {
            uint totalCalls = 0;
            // Starts at 1 to skip no-calls in slot 0, so the total counts only called bases.
            for (int i = 1; i < metric.CalledCounts.Length; ++i)
            {
                totalCalls += metric.CalledCounts[i];
            }
            return totalCalls;
        }

        /// <summary>
        /// Computes the total signal at the defined cycle
        /// </summary>
        /// <param name="metric">The metric container for the corrected intensity metric</param>
        /// <returns>An unsigned value for the total corrected intensity</returns>
        public static uint TotalIntensity(this CorrectedIntMetric metric)
        {
            // Summed as uint so that adding many ushort intensities does not overflow at 65535.
            return metric.CorrectedIntAll.Aggregate<ushort, uint>(0, (current, t) => current + t);
        }

        /// <summary>
        /// Computes the total corrected intensity for only those bases being aggregated into base calls
        /// </summary>
        /// <param name="metric">The metric container for the corrected intensity metric</param>
        /// <returns>An unsigned value for the total corrected intensity for this specific subset of bases</returns>
        public static uint TotalIntensityCalled(this CorrectedIntMetric metric)
        {
            // Same sum as TotalIntensity, but over intensities of called clusters only.
            return metric.CorrectedIntCalled.Aggregate<ushort, uint>(0, (current, t) => current + t);
        }

    }
}

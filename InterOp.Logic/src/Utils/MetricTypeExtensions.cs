/*
 * Sorts MetricType values into overlapping groups, each method mapping a type through a switch
 * with shared fall-through labels to true, or to false by default. The methods share no state,
 * depend on no call order and can be used in any combination. A value missing from a list,
 * including any newly added enum value, falls to default and belongs to no group until it is
 * listed. Many types sit in several groups: every channel metric here is also a cycle metric, and
 * most per-base metrics are too.
 */
using InterOp.Model.Enums;

namespace InterOp.Logic.Utils {
    /// <summary>
    /// Groups metric types by which filter dimensions apply to them; FilterOptions.Validate uses
    /// these sets to reject filters a metric type cannot honour.
    /// </summary>
    public static class MetricTypeExtensions {

        /// <summary>
        /// Base metrics are the ones that can be split per base, so only these accept a Base
        /// filter.
        /// </summary>
        public static bool IsBaseMetric(this MetricType metricsType) {
            // Fifteen labels return true; thirteen of them also return true from IsCycleMetric,
            // but ErrorCount and Index do not, so those two accept a Base filter yet are not cycle
            // metrics.
            switch (metricsType) {
                case MetricType.CalledByCycle:
                case MetricType.ExtendedTile:
                case MetricType.Corrected:
                case MetricType.ErrorCount:
                case MetricType.Index:
                case MetricType.PercentBase:
                case MetricType.BasePercent:
                case MetricType.CorrectedIntAll:
                case MetricType.CorrectedIntensity:
                case MetricType.CorrectedIntCalled:
                case MetricType.CalledIntensity:
                case MetricType.PercentIntensityAfterN:
                case MetricType.PercentCorrectedInt:
                case MetricType.PercentIntensityAfterNCalled:
                case MetricType.PercentCalledInt:
                    return true;

                // Every unlisted type, MetricType.Any included, is not a per-base metric.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only these types carry per-channel values, so only they accept a Channel filter.
        /// </summary>
        public static bool IsChannelMetric(this MetricType metricsType) {
            // Each of these thirteen types is also listed in IsCycleMetric, and the three FWHM
            // grid types accepted by IsFwhmGridMetric are all in this list, so a grid type passes
            // both checks.
            switch (metricsType) {
                case MetricType.Intensity:
                case MetricType.Scaling:
                case MetricType.FWHMGridMetric:
                case MetricType.FwhmGrid:
                case MetricType.FWHMByTile:
                case MetricType.Extraction:
                case MetricType.Correction:
                case MetricType.FWHM:
                case MetricType.Fwhm:
                case MetricType.ExtractionIntensity:
                case MetricType.ExtractionV1:
                case MetricType.IntensityCycle1:
                case MetricType.FirstCycleIntensity:
                    return true;

                // Unlisted types, including every read and PF type, return false here.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Read metrics are summarised per read, so Validate requires a Read filter for them.
        /// </summary>
        public static bool IsReadMetric(this MetricType metricsType) {
            // None of these five appears in the cycle or per-base lists, so ReadQ30 returns false
            // from IsCycleMetric while Q30 returns true; the two labels are handled apart.
            switch (metricsType) {
                case MetricType.ReadQ20:
                case MetricType.ReadQ30:
                case MetricType.ReadQ40:
                case MetricType.PhasingRate:
                case MetricType.PrephasingRate:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Thirteen PF, phasing and density types; none of them is listed by any other method in
        /// this class, so each returns false from every other check.
        /// </summary>
        public static bool IsPfGridMetric(this MetricType metricsType) {
            switch (metricsType) {
                case MetricType.Pf:
                case MetricType.ClusterCountPf:
                case MetricType.ReadPf:
                case MetricType.PhasingPrePhasing:
                case MetricType.PhasingPrePhasingApplied:
                case MetricType.PercentPfByTile:
                case MetricType.PercentPfByLane:
                case MetricType.PercentPfByLaneByTile:
                case MetricType.PercentPfBySurface:
                case MetricType.PercentPfBySurfaceByTile:
                case MetricType.CountDensity:
                case MetricType.PfCountDensity:
                case MetricType.PfDensity:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// A type can be both a channel and a cycle metric, as Intensity is; these sets overlap on
        /// purpose.
        /// </summary>
        public static bool IsCycleMetric(this MetricType metricsType) {
            // The only list that includes MetricType.Any, so Any counts as a cycle metric here
            // while failing every other check; QScore and Qscore are distinct labels and both are
            // listed.
            switch (metricsType) {
                case MetricType.Any:
                case MetricType.Intensity:
                case MetricType.Scaling:
                case MetricType.FociMetric:
                case MetricType.CalledByCycle:
                case MetricType.Extraction:
                case MetricType.PhasingTotalPhaseRate:
                case MetricType.PhasingSignalDrop:
                case MetricType.QScore:
                case MetricType.ExtendedTile:
                case MetricType.Corrected:
                case MetricType.FWHMGridMetric:
                case MetricType.Correction:
                case MetricType.FWHM:
                case MetricType.Fwhm:
                case MetricType.ExtractionIntensity:
                case MetricType.ExtractionV1:
                case MetricType.IntensityCycle1:
                case MetricType.FirstCycleIntensity:
                case MetricType.ErrorRate:
                case MetricType.ErrRate:
                case MetricType.PercentBase:
                case MetricType.BasePercent:
                case MetricType.CorrectedIntAll:
                case MetricType.CorrectedIntensity:
                case MetricType.CorrectedIntCalled:
                case MetricType.CalledIntensity:
                case MetricType.PercentIntensityAfterN:
                case MetricType.PercentCorrectedInt:
                case MetricType.PercentIntensityAfterNCalled:
                case MetricType.PercentCalledInt:
                case MetricType.SignalToNoise:
                case MetricType.PercentNoCalls:
                case MetricType.Q20:
                case MetricType.Q20Percent:
                case MetricType.Q30:
                case MetricType.Q30Percent:
                case MetricType.Qscore:
                case MetricType.QScoreHistogram:
                case MetricType.QScoreMetric:
                case MetricType.QScoreMetricBinned:
                case MetricType.FwhmGrid:
                case MetricType.FWHMByTile:
                    return true;

                // Read, PF and unlisted types such as ErrorCount and Index end here and return
                // false.
                default:
                    return false;
            }
        }

        /// <summary>
        /// A plain equality test instead of a switch; only these three types return true, and each
        /// of them also returns true from IsChannelMetric and IsCycleMetric.
        /// </summary>
        public static bool IsFwhmGridMetric(this MetricType metricsType) {
            return metricsType == MetricType.FWHMGridMetric || metricsType == MetricType.FwhmGrid || metricsType == MetricType.FWHMByTile;
        }
    }
}

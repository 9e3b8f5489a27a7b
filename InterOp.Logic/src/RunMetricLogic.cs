/*
 * Finishes a run's metrics after loading. It first sets each metric set's maximum cycle from the
 * tile metrics, then computes the median cycle time from extraction data. Next it builds
 * cumulative q-score distributions, and finally derives q-score bins from the data for sets that
 * loaded none.
 */
using System;

using InterOp.Model;
using InterOp.Model.Metrics;
using InterOp.Logic.Metrics;

namespace InterOp.Logic
{

    /// <summary>
    /// Operations on RunMetrics
    /// </summary>
    public static partial class RunMetricLogic
    {

      /// <summary>
        /// Called when data has been loaded to build calculate some extra information.
        /// <remarks>This sets the maximum cycle of each metric set and performs binning.</remarks>
      /// </summary>
      /// <param name="runMetrics">Associated RunMetrics object</param>
        public static void OnDataLoaded( RunMetrics runMetrics )
        {
            SetMaxCycleForMetricSet(runMetrics.TileMetricData, runMetrics.ExtractionData);
            SetMaxCycleForMetricSet(runMetrics.TileMetricData, runMetrics.CorrectedIntensityData);
            SetMaxCycleForMetricSet(runMetrics.TileMetricData, runMetrics.ErrorData);
            // Only one q-score set has its maximum cycle set from tile metrics here: the collapsed
            // set when it has data, otherwise the full q-score set.
            if (runMetrics.CollapsedQScoreData.HasData)
            {
                SetMaxCycleForMetricSet(runMetrics.TileMetricData, runMetrics.CollapsedQScoreData);
            }
            else
            {
                SetMaxCycleForMetricSet(runMetrics.TileMetricData, runMetrics.QscoreData);
            }
            runMetrics.MedianCycleTime = ExtractionMetricLogic.GetMedianCycleTime(runMetrics.ExtractionData);
            // Must run after the maximum-cycle calls above, since it reads their MaxCycle values.
            // It takes the largest of the three sets' maximum cycles, so with q-score 150, by-lane
            // 0 and collapsed 0 it receives 150.
            QScoreMetricLogic.PopulateCumQscoreDist(runMetrics.QscoreData, runMetrics.QscoreByLaneData, runMetrics.CollapsedQScoreData,
                runMetrics.Run.Flowcell.LaneCount, runMetrics.Run.Flowcell.TileCount, Math.Max(
                                                                                                Math.Max(runMetrics.QscoreData.MaxCycle,
                                                                                                         runMetrics.QscoreByLaneData.MaxCycle),
                                                                                                runMetrics.CollapsedQScoreData.MaxCycle
                                                                                                          )
            );
            if (runMetrics.QscoreData.HasData)
            {
                // Bins already present are kept. Only an empty bin list is replaced with bins
                // derived from the data and the instrument type.
                if (runMetrics.QscoreData.QScoreBins.Count == 0)
                {
                    runMetrics.QscoreData.QScoreBins = QScoreMetricLogic.GetBinsFromData(runMetrics.QscoreData, runMetrics.Run.InstrumentType);
                }
            }
            if (runMetrics.QscoreByLaneData.HasData)
            {
                if (runMetrics.QscoreByLaneData.QScoreBins.Count == 0)
                {
                    runMetrics.QscoreByLaneData.QScoreBins = QScoreMetricLogic.GetBinsFromData(runMetrics.QscoreByLaneData, runMetrics.Run.InstrumentType);
                }
            }
        }
    }
}

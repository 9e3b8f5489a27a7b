/*
 * Builds the in-memory RunMetrics shared by the logic tests, with tile, extraction, q-score and
 * error metrics for two tiles. Passing false for load skips RunMetricLogic.OnDataLoaded. A caller
 * can then replace a metric set and load afterwards, as QScoreLogicTests.BinnedRun does.
 */
using System.Collections.Generic;
using InterOp.Logic;
using InterOp.Model;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;

namespace Tests.Logic
{
    /// <summary>
    /// A one-lane run with two tiles (1101 top, 2102 bottom), a 3-cycle read and a 2-cycle index
    /// read, loaded through RunMetricLogic.OnDataLoaded as the reader does.
    /// </summary>
    internal static class LogicTestRun
    {
        public static RunMetrics Build(bool load = true)
        {
            var rm = new RunMetrics();
            // MetricTypePathTests filters on channel "c", so that name must stay in ImageChannels.
            rm.Run.Flowcell = new Flowcell
            {
                LaneCount = 1, SurfaceCount = 2, SwathCount = 2, TileCount = 2, SectionPerLane = 1, LanePerSection = 1,
                TileNamingMethod = TileNamingMethod.FourDigit,
                ImageChannels = new List<string> { "a", "c", "g", "t" }
            };
            // Read 1 spans cycles 1 to 3, and read 2 spans cycles 4 to 5 as the index read.
            rm.Run.Reads.Add(new Read(1, 1, 3, false));
            rm.Run.Reads.Add(new Read(2, 4, 5, true));

            // For tile 1101 vs 2102: PF is 900/1000 = 90 % vs 800/1000 = 80 %, phasing is 0.1 vs
            // 0.3, aligned is 50 vs 60, error rate is 0.5 vs 2.0, and 80 vs 60 of 100 calls are at
            // Q30.
            AddTile(rm, 1101, 200000, 180000, 1000, 900, 0.1f, 50, 0.5f, 80, 20);
            AddTile(rm, 2102, 220000, 160000, 1000, 800, 0.3f, 60, 2.0f, 60, 40);

            if (load)
                RunMetricLogic.OnDataLoaded(rm);
            return rm;
        }

        static void AddTile(RunMetrics rm, int tile, float density, float densityPf, float count, float countPf,
                            float phasing, float aligned, float errorRate, uint q30Calls, uint q20Calls)
        {
            var tm = new TileMetric(1, tile)
            {
                ClusterDensity = density, ClusterDensityPf = densityPf, ClusterCount = count, ClusterCountPf = countPf
            };
            // The phasing and aligned values are stored under read 1, and prephasing is always
            // half of phasing.
            tm.PercentPhasing[1] = phasing;
            tm.PercentPrephasing[1] = phasing / 2;
            tm.PercentAligned[1] = aligned;
            rm.TileMetricData.AddMetric(tm);

            // Extraction and q-score records cover only cycles 1 to 3, so the index read has none.
            for (int cycle = 1; cycle <= 3; cycle++)
            {
                rm.ExtractionData.AddMetric(new ExtractionMetric(1, tile, cycle)
                {
                    Intensities = new ushort[] { 100, 200, 300, 400 },
                    FocusScores = new[] { 2.5f, 2.6f, 2.7f, 2.8f }
                });
                var q = new QScoreMetric(1, tile, cycle);
                // Index 29 holds Q30 and index 19 holds Q20, giving 100 calls per tile and cycle.
                q.QScoreHist[29] = q30Calls;
                q.QScoreHist[19] = q20Calls;
                rm.QscoreData.AddMetric(q);
            }
            // The error rate is reported for the useable cycles 1 and 2.
            for (int cycle = 1; cycle <= 2; cycle++)
                rm.ErrorData.AddMetric(new ErrorMetric(1, tile, cycle) { ErrorRate = errorRate });
        }
    }
}

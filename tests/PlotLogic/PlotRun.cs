using System.Collections.Generic;
using InterOp.Model;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;

namespace Tests.PlotLogic
{
    /// <summary>
    /// A small run built in memory: 2 lanes, one surface, one swath, tiles 1101 and 1102, two
    /// image channels, one read of 4 cycles.
    /// </summary>
    internal static class PlotRun
    {
        public static RunMetrics New()
        {
            var run = new RunMetrics();
            var fc = run.Run.Flowcell;
            fc.Barcode = "FC1";
            fc.LaneCount = 2;
            fc.SurfaceCount = 1;
            fc.SwathCount = 1;
            fc.TileCount = 2;
            fc.SectionPerLane = 1;
            fc.LanePerSection = 1;
            fc.TileNamingMethod = TileNamingMethod.FourDigit;
            fc.ImageChannels = new List<string> { "red", "green" };
            run.Run.Reads.Add(new Read(1, 1, 4, false));
            return run;
        }

        public static void AddTile(RunMetrics run, int lane, int tile, float density, float densityPf, float count, float countPf)
        {
            run.TileMetricData.AddMetric(new TileMetric(lane, tile)
            {
                ClusterDensity = density, ClusterDensityPf = densityPf, ClusterCount = count, ClusterCountPf = countPf
            });
        }

        /// <summary> Four tiles (lanes 1-2, tiles 1101/1102) with the given raw and PF counts.</summary>
        public static void AddTiles(RunMetrics run, float[] counts, float[] countsPf)
        {
            var k = 0;
            foreach (var lane in new[] { 1, 2 })
                foreach (var tile in new[] { 1101, 1102 })
                {
                    AddTile(run, lane, tile, counts[k] / 10, countsPf[k] / 10, counts[k], countsPf[k]);
                    k++;
                }
        }
    }
}

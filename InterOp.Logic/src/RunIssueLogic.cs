/*
 * Scans a run's extraction, image, registration and tile metrics for signs of failure and gathers
 * them into one RunIssues record per key, with one flag for each issue column. GetRunIssues works
 * through each metric set that has data. For each such set it marks that issue column as checkable
 * in feasibleIssues, then calls AddIssue for every record that fails that set's test. AddIssue
 * creates the record the first time it sees a key and then sets the flag, so several issues found
 * under one key end up in the same record.
 */
using System.Collections.Generic;
using InterOp.Model;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;
using InterOp.Logic.Metrics;

namespace InterOp.Logic
{
    public class RunIssueLogic
    {
        /// <summary>
        /// Finds or creates the RunIssues record for key and sets the flag at index, which callers
        /// pass as an IssueColumnOrder value cast to int. Lane, tile, cycle and the location fields
        /// come from whichever call creates the record; later calls with the same key only set
        /// another flag, and a repeat hit on the same column changes nothing.
        /// </summary>
        static void AddIssue(Dictionary<long, RunIssues> table, long key, int lane, int tile, int cycle, int index, TileNamingMethod tileNamingMethod)
        {
            // The flag array has one slot per IssueColumnOrder name, so any column index from that
            // enum fits; surface, swath and section are decoded with the flowcell's naming method,
            // while the tile number is taken from the tile alone.
            if (!table.ContainsKey(key))
                table.Add(key, new RunIssues()
                    {
                        Lane = lane, 
                        Tile = tile, 
                        Cycle = cycle, 
                        Surface = TileLogic.GetSurface(tile, tileNamingMethod), 
                        Swath = TileLogic.GetSwath(tile, tileNamingMethod), 
                        Section = TileLogic.GetSection(tile, tileNamingMethod), 
                        TileNumber = TileLogic.GetTileNumber(tile),
                        Issues = new bool[System.Enum.GetNames(typeof(IssueColumnOrder)).Length]
                    });
            table[key].Issues[index] = true;
        }

        /// <summary>
        /// Returns one record per key that has at least one issue; keys with no issue never appear.
        /// feasibleIssues is true only for columns whose source metric set had data, so a false
        /// flag can be told apart from a check that never ran. Example: if only extraction data is
        /// loaded, only ZeroP90 is feasible and every returned record has just that flag set.
        /// </summary>
        public static IEnumerable<RunIssues> GetRunIssues(RunMetrics runData, out bool[] feasibleIssues)
        {
            var issues = new Dictionary<long, RunIssues>();
            feasibleIssues = new bool[System.Enum.GetNames(typeof(IssueColumnOrder)).Length];
            // zero extraction intensity for each cycle and channel
            if (runData.ExtractionData.HasData)
            {
                feasibleIssues[(int)IssueColumnOrder.ZeroP90] = true;
                var keys = runData.ExtractionData.AllKeys;
                foreach (var id in keys)
                {
                    var metric = runData.ExtractionData.GetMetric(id);
                    // Channels are counted from the flowcell's image channel list, not from the
                    // length of Intensities; a key gets one ZeroP90 flag however many of its
                    // channels read zero.
                    for (int channel = 0; channel < runData.Run.Flowcell.ImageChannels.Count; channel++)
                    {
                        if (metric.Intensities[channel] == 0)
                            AddIssue(issues, id, metric.Lane, metric.Tile, metric.Cycle, (int)IssueColumnOrder.ZeroP90, runData.Run.Flowcell.TileNamingMethod);
                    }
                }
            }
            // zero image contrast for both min and max for each cycle and channel
            if (runData.ImageData.HasData)
            {
                feasibleIssues[(int)IssueColumnOrder.ZeroContrastMetrics] = true;
                var keys = runData.ImageData.AllKeys;
                foreach (var id in keys)
                {
                    var metric = runData.ImageData.GetMetric(id);
                    // Here the channel count comes from the metric's own MaxContrast length, and a
                    // channel counts only when both its max and min contrast are exactly zero.
                    for (int channel = 0; channel < metric.MaxContrast.Length; channel++)
                    {
                        if (metric.MaxContrast[channel] == 0 && metric.MinContrast[channel] == 0)
                            AddIssue(issues, id, metric.Lane, metric.Tile, metric.Cycle, (int)IssueColumnOrder.ZeroContrastMetrics, runData.Run.Flowcell.TileNamingMethod);
                    }
                }
            }
            // Translation set to some huge value for each cycle and channel
            if (runData.RegistrationData.HasData)
            {
                feasibleIssues[(int)IssueColumnOrder.RegistrationFailure] = true;
                var keys = runData.RegistrationData.AllKeys;
                foreach (var id in keys)
                {
                    var metric = runData.RegistrationData.GetMetric(id);
                    // Only the first value of each affine transform row is compared with the
                    // threshold; any single row below it flags the key.
                    foreach (float[] affineMatrixRow in metric.AffineTransform)
                    {
                        if (affineMatrixRow[0] < -512f)
                            AddIssue(issues, id, metric.Lane, metric.Tile, metric.Cycle, (int)IssueColumnOrder.RegistrationFailure, runData.Run.Flowcell.TileNamingMethod);
                    }
                }
            }

            // zero cluster for each cycle and channel
            // this information is present in corrected intensity metrics and
            // tile metrics. The tile metrics are assumed to be faster for search as PF counts are only available in later versions of RTA
            // namely RTA 1.9
            if (runData.TileMetricData.HasData)
            {
                feasibleIssues[(int)IssueColumnOrder.ZeroRawClusterCount] = true;
                feasibleIssues[(int)IssueColumnOrder.ZeroPfClusterCount] = true;
                var keys = runData.TileMetricData.AllKeys;
                foreach (var id in keys)
                {
                    var metric = runData.TileMetricData.GetMetric(id);
                    // Raw and PF counts are tested separately, so a tile with both at zero gets
                    // both flags. The flag is copied to every cycle from 1 to the highest
                    // extraction intensity cycle: a maximum of 3 adds records for cycles 1, 2 and
                    // 3, and a maximum below 1 adds nothing.
                    if (metric.ClusterCount == 0)
                    {
                        for (int cycle = 1; cycle <= runData.GetMaxCycle(MetricType.ExtractionIntensity); cycle++)
                        {
                            // The per-cycle key is built by the corrected intensity data from
                            // lane, tile and cycle, so a flag stored here lands in any record
                            // already held under that same key.
                            var key = runData.CorrectedIntensityData.GetKey(metric.Lane, metric.Tile, cycle);
                            AddIssue(issues, key, metric.Lane, metric.Tile, cycle, (int)IssueColumnOrder.ZeroRawClusterCount, runData.Run.Flowcell.TileNamingMethod);
                        }
                    }
                    if (metric.ClusterCountPf == 0)
                    {
                        for (int cycle = 1; cycle <= runData.GetMaxCycle(MetricType.ExtractionIntensity); cycle++)
                        {
                            var key = runData.CorrectedIntensityData.GetKey(metric.Lane, metric.Tile, cycle);
                            AddIssue(issues, key, metric.Lane, metric.Tile, cycle, (int)IssueColumnOrder.ZeroPfClusterCount, runData.Run.Flowcell.TileNamingMethod);
                        }
                    }
                }
            }

            // Returns the dictionary's live value collection rather than a copied list, in
            // whatever order the dictionary enumerates.
            return issues.Values;
        }
    }
}

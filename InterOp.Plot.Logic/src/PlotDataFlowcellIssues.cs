/*
 * Turns a table of per-tile run issues into flowcell map data. GetPlotData sizes a FlowcellData
 * from the flowcell layout, fills it through SetFlowcellData, then titles it by barcode and the
 * chosen issue column. SetFlowcellData counts matching issue rows per lane and tile. It then
 * writes a count for every tile that passes the filter, zero where none matched, and sets the
 * color range from those counts.
 */
using System;
using System.Collections.Generic;
using InterOp.Logic.Metrics;
using InterOp.Logic.Utils;
using InterOp.Model;
using System.Linq;
using System.Globalization;

namespace InterOp.Plot.Logic
{
    // populate flowcell data with per-tile issue counts
    public class PlotDataFlowcellIssues
    {
        public static FlowcellData GetPlotData(RunMetrics runMetrics, List<RunIssues> issuesTable, FilterOptions filterOptions, int indexToPlot)
        {
            if (runMetrics == null) { return null; }

            // Columns are the swath count, doubled when the run supports multiple surfaces; rows
            // are tile count times sections per lane.
            var data = new FlowcellData(runMetrics.Run.Flowcell.LaneCount, runMetrics.SupportsMultiSurface ? runMetrics.Run.Flowcell.SwathCount * 2 : runMetrics.Run.Flowcell.SwathCount, runMetrics.Run.Flowcell.TileCount * runMetrics.Run.Flowcell.SectionPerLane);
            SetFlowcellData(runMetrics, data, issuesTable, filterOptions, indexToPlot);

            // Index 0 means all issue columns; index n names IssueColumnOrder entry n - 1, the
            // same offset SetFlowcellData uses.
            string indexToPlotLabel = (indexToPlot == 0) ? "All Issues" : Enum.GetName(typeof(IssueColumnOrder), indexToPlot - 1);
            data.Title = string.Format("{0} Issue Count", runMetrics.Run.Flowcell.Barcode);
            data.Subtitle = indexToPlotLabel;
            data.Axis.Title = "Issues";

            return data;
        }

        public static void SetFlowcellData(RunMetrics runMetrics, FlowcellData flowcellData, List<RunIssues> issuesTable, FilterOptions filterOptions, int indexToPlot)
        {
            if (runMetrics == null || !runMetrics.TileMetricData.HasData)
            {
                return;
            }

            Dictionary<long, int> laneTileIssues = new Dictionary<long, int>();
            List<float> tilesWithValues = new List<float>();

            foreach (var tmp in issuesTable)
            {
                bool include = false;
                // For index 0 a row counts once if any issue flag is set, not once per flag.
                if (indexToPlot == 0)
                {
                    for (int i = 0; !include && i < Enum.GetNames(typeof(IssueColumnOrder)).Length; i++)
                    {
                        if (tmp.Issues[i]) { include = true; }
                    }
                }
                else if (tmp.Issues[indexToPlot - 1])
                {
                    include = true;
                }

                if (include)
                {
                    // Rows are grouped by the key TileMetricData builds from lane and tile, so
                    // repeated rows for one tile add up.
                    long key = runMetrics.TileMetricData.GetKey(tmp.Lane, tmp.Tile);

                    if (laneTileIssues.ContainsKey(key))
                    {
                        laneTileIssues[key]++;
                    }
                    else
                    {
                        laneTileIssues.Add(key, 1);
                    }
                }
            }

            var validTiles = FilterLogic.GetFilteredTileSet(runMetrics, Model.Enums.MetricType.IssueCount, filterOptions);
            foreach (var tile in validTiles)
            {
                var lane = tile.Key;
                var tileValue = tile.Value;
                int physicalTile = TileLogic.GetPhysicalTileLocation(tileValue, !filterOptions.Surface.HasValue, runMetrics.Run.Flowcell);

                long key = runMetrics.TileMetricData.GetKey(lane, tileValue);
                float count = laneTileIssues.ContainsKey(key) ? laneTileIssues[key] : 0;
                if (!float.IsNaN(count))
                {
                    // Only counts AddData accepts, with lane and tile inside the grid, feed the
                    // range below.
                    if (flowcellData.AddData(lane, physicalTile, tileValue.ToString(CultureInfo.InvariantCulture), count))
                    {
                        tilesWithValues.Add(count);
                    }
                }
            }

            if (tilesWithValues.Count > 0)
            {
                tilesWithValues.Sort();
                // Quartiles are picked by index into the sorted counts; the range reaches two
                // interquartile ranges beyond them but never past the real min or max. Example:
                // counts 0,0,1,2,10 give q1 = 0 and q3 = 2, so Min = max(0, -4) = 0 and Max =
                // min(10, 6) = 6.
                float q1 = tilesWithValues[(int)(0.25 * tilesWithValues.Count)];
                float q3 = tilesWithValues[(int)(0.75 * tilesWithValues.Count)];

                flowcellData.Axis.Min = Math.Max(tilesWithValues[0], q1 - 2 * (q3 - q1));
                flowcellData.Axis.Max = Math.Min(tilesWithValues[tilesWithValues.Count - 1], q3 + 2 * (q3 - q1));
            }
            else
            {
                flowcellData.Axis.Min = 0;
                flowcellData.Axis.Max = 0;
            }
        }
    }
}

/*
 * Turns a list of per-cycle issue flags into a line chart with one series per issue column.
 * PreCalculateIssueCounts builds a cycles-by-columns matrix that counts, for each cycle, how many
 * entries set each flag. GetPlotData then reads that matrix one column at a time, skipping columns
 * hidden by showIssues. Each series takes its title from the IssueColumnOrder names and its color
 * from Colors, both by column index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InterOp.Model;

namespace InterOp.Plot.Logic
{
    public class PlotIssueByCycle
    {
        /// <summary>
        /// Series i takes Colors[i], so there must be no more issue columns than entries in this
        /// table.
        /// </summary>
        public static string[] Colors =
        {
            "#9BC4E5", "#310106", "#04640D", "#FB5514", "#E115C0", "#00587F", "#0BC582", "#FEB8C8", "#9E8317",
            "#01190F", "#847D81", "#58018B", "#B70639", "#703B01", "#F7F1DF", "#118B8A", "#4AFEFA", "#FCB164",
            "#796EE6", "#000D2C", "#53495F", "#F95475", "#61FC03", "#5D9608", "#DE98FD", "#98A088", "#4F584E",
            "#248AD0", "#5C5300", "#9F6551", "#BCFEC6", "#932C70", "#2B1B04", "#B5AFC4", "#D4C67A", "#AE7AA1",
            "#C2A393", "#0232FD", "#6A3A35", "#BA6801", "#168E5C", "#16C0D0", "#C62100", "#014347", "#233809",
            "#42083B", "#82785D", "#023087", "#B7DAD2", "#196956", "#8C41BB", "#ECEDFE", "#2B2D32", "#94C661",
            "#F8907D", "#895E6B", "#788E95", "#FB6AB8", "#576094", "#DB1474", "#8489AE", "#860E04", "#FEFB0A",
        };

        /// <summary>
        /// Returns null when there are no issues. Series titles come from the IssueColumnOrder
        /// names in declaration order, so the flag columns must follow that same order.
        /// </summary>
        public static PlotData GetPlotData(List<RunIssues> runIssues, bool[] showIssues, int numOfCycles)
        {
            var issues = PreCalculateIssueCounts(runIssues, numOfCycles);
            if (issues == null)
            {
                return null;
            }

            var plotData     = new PlotData();
            var issueTitles  = Enum.GetNames(typeof(IssueColumnOrder));
            var columnSize   = issues.GetLength(1);//Ordered by IssueColumnOrder
            var rowSize      = issues.GetLength(0);
            for (var i = 0; i < columnSize; ++i)
            {
                // A null showIssues shows every column. Otherwise it needs one entry for each
                // column.
                if (null != showIssues && !showIssues[i])
                {
                    continue;
                }
                var plotSeries   = new PlotSeries {
                    Title    = issueTitles[i],
                    Color    = Colors[i],
                    TypeEnum = SeriesType.Line
                };
                plotData.Series.Add(plotSeries);
                for (var c = 0; c < rowSize; ++c)
                {
                    // Row c holds cycle c+1, so the points run from x 1 to numOfCycles.
                    plotSeries.Add(new Point(c + 1, issues[c, i]));
                }
            }

            plotData.AutoScale(true, 1.1f);
            // This is set after AutoScale so that it overrides the X maximum AutoScale picked.
            plotData.Axes.X.Max = rowSize + 2;
            plotData.Title = "Issue Count per Cycle";
            plotData.Axes.X.Title = "Cycle";
            plotData.Axes.Y.Title = "Issue Count";
            return plotData;
        }

        /// <summary>
        /// The column count comes from the first entry, so every entry needs at least that many
        /// flags. Cycles are 1-based and must lie between 1 and numOfCycles, or indexing throws.
        /// For example, two entries for cycle 3 that both set flag 0 give issues[2,0] = 2.
        /// </summary>
        public static int[,] PreCalculateIssueCounts(List<RunIssues> runIssues, int numOfCycles)
        {
            if (runIssues == null || !runIssues.Any())
            {
                return null;
            }
            var columnSize         = runIssues[0].Issues.Length;//Ordered by IssueColumnOrder
            var issues             = new int[numOfCycles, columnSize];
            foreach (var runIssue in runIssues)
            {
		for (var c = 0; c < columnSize; ++c)
		{
			issues[runIssue.Cycle - 1, c] += (runIssue.Issues[c] ? 1 : 0);
		}
            }
            return issues;
        }

    }

}

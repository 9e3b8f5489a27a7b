/*
 * Shows a run's metric summary as WPF grids and exports it as HTML. SetData clears the panel, gets
 * a RunMetricsSummary from SummaryLogic, and fills RunGrid with one row per read followed by
 * non-indexed and overall totals. It also builds one ReadSummaryTable per read, whose grid holds
 * one row per lane. Every cell goes through SetGrid, which wraps the text in a bordered TextBlock
 * and adds grid rows as needed. The summary, the run folder and the _iuo column flag stay in
 * fields, so the Copy, zip and explorer handlers act on the last SetData call. Static helpers
 * write All.htm and FullAll.htm pages that tile plot images by lane and tile.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using InterOp.Logic.Summary;
using InterOp.Model;
using InterOp.Model.Summary;

namespace VelocityAnalysisPanelWPF
{
    /// <summary>
    /// Interaction logic for SummaryPanel.xaml
    /// </summary>
    public partial class SummaryPanel : UserControl
    {
        const string DefaultRunFolderText = "";
        /// <summary>
        /// Set by SetData and read by GetSummaryHtmlString for the Copy button. It stays null until
        /// SetData gets non-null data, and a later call with null data clears the grids but leaves
        /// this value as it was.
        /// </summary>
        private RunMetricsSummary _summary = null;
        /// <summary>
        /// Run folder path passed to SetData; the zip and open-in-explorer handlers check and use
        /// it.
        /// </summary>
        private string _runFolderInfo;
        /// <summary>
        /// Loaded from the application setting on each SetData call. It adds the "% &gt;= Q30 (Last
        /// 10 Cycles)" column to the run grid, to every read grid and to the copied HTML, so header
        /// and data column counts stay aligned as long as this flag does not change between
        /// building headers and rows.
        /// </summary>
        private bool _iuo = false;

        public SummaryPanel()
        {
            InitializeComponent();
        }

        public void ClearData()
        {
            // Child 0 is TotalHeader, declared in XAML, so only the generated cells after it are
            // removed. RemoveRange is given the number of cells after the header.
            RunGrid.Children.RemoveRange(1, RunGrid.Children.Count - 1);

            // The rows go with their tables, so the next SetData adds exactly one row definition
            // per read.
            ReadSummaryGrid.Children.Clear();
            ReadSummaryGrid.RowDefinitions.Clear();

        }

        /// <summary>
        /// Populate average metric values.
        /// </summary>
        public void SetData(RunMetrics runData, string runFolder)
        {
            // Read before SetupRunGridColumns and SetupReadGridColumns so the header cells and the
            // data cells agree on whether column 7 (run grid) or the extra lane column exists.
            _iuo = VelocityAnalysisPanelWPF.Properties.Settings.Default.RalnedexUseOnly;
            // read counts reads from 1; row is the run grid's header row. Their sum gives each
            // read's grid row.
            int read = 1;
            int row = 1;
            // Stored before the null check, so the zip and explorer buttons use the new folder
            // even when no metrics are shown.
            _runFolderInfo = runFolder;

            // Clearing first means a null runData leaves an empty panel rather than the previous
            // run's cells.
            ClearData();

            if(runData == null)
                return;

            // Header cells go in RunGrid row 1, just below TotalHeader at row 0.
            SetupRunGridColumns();

            _summary = SummaryLogic.GetRunSummary(runData);

            // One table per read summary, indexed by read - 1, so the first read fills slot 0.
            ReadSummaryTable[] readTables = new ReadSummaryTable[_summary.SummaryByRead.Count];

            foreach (var readSummary in _summary.SummaryByRead)
            {
                readTables[read - 1] = new ReadSummaryTable
                {
                    Label = "Read " + readSummary.Read.Number + (readSummary.Read.IsIndexed ? " (I)" : "")
                };
                // Worked example: the first read gives 1 + 1 = 2, the second 3, so read rows start
                // directly under the header row 1.
                var gridRow = read + row;
                SetGrid(RunGrid, gridRow, 0, "Read " + readSummary.Read.Number + (readSummary.Read.IsIndexed ? " (I)" : ""));

                SetGrid(RunGrid, gridRow, 1, readSummary.YieldTotalG.ToString("F2"));
                SetGrid(RunGrid, gridRow, 2, readSummary.YieldTotalGProjected.ToString("F2"));
                SetGrid(RunGrid, gridRow, 3, readSummary.AlignedPercent.ToString("F2"));
                SetGrid(RunGrid, gridRow, 4, readSummary.ErrorRate.ToString("F2"));
                SetGrid(RunGrid, gridRow, 5, readSummary.IntensityC1.ToString("F0"));
                SetGrid(RunGrid, gridRow, 6, readSummary.GtQ30Percent.ToString("F2"));
                // Column 7 exists only when _iuo is set, matching the header built in
                // SetupRunGridColumns.
                if (_iuo)
                    SetGrid(RunGrid, gridRow, 7, readSummary.GtQ30PercentLast10Cycles.ToString("F2"));

                readTables[read - 1].Visibility = Visibility.Visible;

                var grid = readTables[read - 1].ReadGrid;
                // Removes every child, including earlier headers, before the header row is rebuilt
                // at row 0.
                grid.Children.RemoveRange(0, grid.Children.Count);
                SetupReadGridColumns(grid);


                var laneSummaries = readSummary.SummaryByLane;
                foreach (var laneSummary in laneSummaries)
                {
                    // Lanes are visited in list order, and the loop stops at the first lane
                    // numbered above the flowcell's lane count; any lanes listed after it are not
                    // shown.
                    if (laneSummary.Lane > Globals.Flowcell.RunData.Run.Flowcell.LaneCount)
                        break;
                    // Worked example: FirstCycle 1 and LastCycle 25 give "1 - 25", while
                    // FirstCycle and LastCycle both 5 give "5". With no CycleStatus the cell is
                    // empty.
                    var errorCycles = "";
                    if (laneSummary.CycleStatus != null)
                    {
                        errorCycles = laneSummary.CycleStatus.ErrorCycleRange.FirstCycle + " - " + laneSummary.CycleStatus.ErrorCycleRange.LastCycle;
                        if (laneSummary.CycleStatus.ErrorCycleRange.FirstCycle == laneSummary.CycleStatus.ErrorCycleRange.LastCycle)
                            errorCycles = laneSummary.CycleStatus.ErrorCycleRange.FirstCycle.ToString();
                    }
                    var laneStr = laneSummary.Lane.ToString(CultureInfo.InvariantCulture);


                    bool highlight = false;
                    // The control lane gets a " (C)" suffix and a highlighted phasing cell.
                    if (laneSummary.Lane == runData.TileMetricData.ControlLane)
                    {
                        laneStr += " (C)";
                        highlight = true;
                    }

                    int col = 0;
                    // The lane number is used as the grid row, so lane 1 lands on row 1 under the
                    // header at row 0 whatever order the lanes arrive in.
                    SetGrid(grid, laneSummary.Lane, col++, laneStr);
                    SetGrid(grid, laneSummary.Lane, col++, laneSummary.NumTiles.ToString("F0"));
                    // Density is divided by 1000 to match the K/mm2 header, so a mean of 250000
                    // shows as "250"; reads below are divided by one million, so 12,345,678 shows
                    // as "12.35".
                    SetGrid(grid, laneSummary.Lane, col++, (laneSummary.Density.Mean / 1000f).ToString("F0") + " +/- " + (laneSummary.Density.Dev / 1000f).ToString("F0"));
                    SetGrid(grid, laneSummary.Lane, col++, laneSummary.ClusterDensityPfPercent.Mean.ToString("F2") + " +/- " + laneSummary.ClusterDensityPfPercent.Dev.ToString("F2"));
                    // Only this cell gets the highlight; the other cells of the control lane's row
                    // stay plain.
                    SetGrid(grid, laneSummary.Lane, col++, laneSummary.Phasing.Mean.ToString("F3") + " / " + laneSummary.PrePhasing.Mean.ToString("F3"), highlight);
                    SetGrid(grid, laneSummary.Lane, col++, (laneSummary.Reads / 1000000f).ToString("F2"));
                    SetGrid(grid, laneSummary.Lane, col++, (laneSummary.ReadsPf / 1000000f).ToString("F2"));
                    SetGrid(grid, laneSummary.Lane, col++, laneSummary.PrcGtQ30.ToString("F2"));
                    if (_iuo)
                        SetGrid(grid, laneSummary.Lane, col++, laneSummary.PrcGtQ30Last10Cycles.ToString("F2"));
                    SetGrid(grid, laneSummary.Lane, col++, laneSummary.YieldG.ToString("F2"));

                    SetGrid(grid, laneSummary.Lane, col++, errorCycles);

                    SetGrid(grid, laneSummary.Lane, col++, laneSummary.AlignedPercent.Mean.ToString("F2") + " +/- " + laneSummary.AlignedPercent.Dev.ToString("F2"));
                    SetGrid(grid, laneSummary.Lane, col++, laneSummary.ErrorRate.Mean.ToString("F2") + " +/- " + laneSummary.ErrorRate.Dev.ToString("F2"));
                    SetGrid(grid, laneSummary.Lane, col++, laneSummary.ErrorRate35.Mean.ToString("F2") + " +/- " + laneSummary.ErrorRate35.Dev.ToString("F2"));
                    SetGrid(grid, laneSummary.Lane, col++, laneSummary.ErrorRate75.Mean.ToString("F2") + " +/- " + laneSummary.ErrorRate75.Dev.ToString("F2"));
                    SetGrid(grid, laneSummary.Lane, col++, laneSummary.ErrorRate100.Mean.ToString("F2") + " +/- " + laneSummary.ErrorRate100.Dev.ToString("F2"));
                    // The last column uses col without incrementing; the column order here must
                    // match SetupReadGridColumns.
                    SetGrid(grid, laneSummary.Lane, col, laneSummary.IntensityC1.Mean.ToString("F0") + " +/- " + laneSummary.IntensityC1.Dev.ToString("F0"));
                }
                read++;
            }

            // Worked example: with three reads, read ends at 4, so the non-indexed total goes in
            // row 5 and the total in row 6, right after read rows 2 to 4.
            row = read + row;

            SetGrid(RunGrid, row, 0, "Non-Indexed Total");
            SetGrid(RunGrid, row, 1, _summary.NonIndexedYieldTotalG.ToString("F2"));
            SetGrid(RunGrid, row, 2, _summary.NonIndexedYieldTotalGProjected.ToString("F2"));
            SetGrid(RunGrid, row, 3, _summary.NonIndexedAlignedPercent.ToString("F2"));
            SetGrid(RunGrid, row, 4, _summary.NonIndexedErrorRate.ToString("F2"));
            SetGrid(RunGrid, row, 5, _summary.NonIndexedIntensityC1.ToString("F0"));
            SetGrid(RunGrid, row, 6, _summary.NonIndexedGtQ30Percent.ToString("F2"));
            if (_iuo)
                SetGrid(RunGrid, row, 7, _summary.NonIndexedGtQ30PercentLast10Cycles.ToString("F2"));
         
            row++;

            SetGrid(RunGrid, row, 0, "Total");
            SetGrid(RunGrid, row, 1, _summary.YieldTotalG.ToString("F2"));
            SetGrid(RunGrid, row, 2, _summary.YieldTotalGProjected.ToString("F2"));
            SetGrid(RunGrid, row, 3, _summary.AlignedPercent.ToString("F2"));
            SetGrid(RunGrid, row, 4, _summary.ErrorRate.ToString("F2"));
            SetGrid(RunGrid, row, 5, _summary.IntensityC1.ToString("F0"));
            SetGrid(RunGrid, row, 6, _summary.GtQ30Percent.ToString("F2"));
            if (_iuo)
                SetGrid(RunGrid, row, 7, _summary.GtQ30PercentLast10Cycles.ToString("F2"));
  

            // Each read table gets its own row in ReadSummaryGrid, in read order, with an 18-unit
            // top gap between tables.
            int j = 0;
            foreach (var t in readTables)
            {
                t.Margin = new Thickness(0, 18, 0, 0);
                Grid.SetRow(t, j);
                Grid.SetColumn(t, 0);
                ReadSummaryGrid.RowDefinitions.Add(new RowDefinition());
                ReadSummaryGrid.Children.Add(t);
                j++;
            }

        }

        /// <summary>
        /// Plain data cell: no header styling and no highlight.
        /// </summary>
        public static void SetGrid(Grid grid, int row, int col, string str)
        {
            SetGrid(grid, row, col, str, false);
        }

        /// <summary>
        /// Data cell with optional highlight; the header flag is always false here.
        /// </summary>
        public static void SetGrid(Grid grid, int row, int col, string str, bool highlight)
        {
            SetGrid(grid, row, col, str, false, highlight);
        }

        /// <summary>
        /// Creates one bordered cell and places it at (row, col). Rows are added to the grid on
        /// demand, but column definitions are not, so the columns must already exist in the grid.
        /// </summary>
        public static void SetGrid(Grid grid, int row, int col, string str, bool header, bool highlight)
        {
            TextBlock textBlock = new TextBlock();

            string fontFamily = "Arial";
            double fontSize = 12.0;

            textBlock.Text = str;
            textBlock.VerticalAlignment = VerticalAlignment.Center;
            textBlock.FontSize = fontSize;
            textBlock.FontFamily = new FontFamily(fontFamily);
            textBlock.FontWeight = FontWeights.Normal;
            textBlock.Margin = new Thickness(7, 5, 7, 5);
            textBlock.TextWrapping = TextWrapping.Wrap;

            // Both the text and its border are painted, so the highlight fills the whole cell
            // rather than just the text's area.
            if(highlight)
            {
                textBlock.Background = Brushes.Yellow;
            }
            
            if (header)
            {
                textBlock.FontWeight = FontWeights.Bold;
                textBlock.HorizontalAlignment = HorizontalAlignment.Center;
                textBlock.TextAlignment = TextAlignment.Center;
            }

            Border border = new Border();
            border.BorderThickness = new Thickness(1);
            border.BorderBrush = Brushes.LightGray;
            border.Child = textBlock;

            if (highlight)
            {
                border.Background = Brushes.Yellow;
            }

            Grid.SetRow(border, row);
            Grid.SetColumn(border, col);

            // Adds row definitions until Count reaches row + 1. Worked example: an empty grid and
            // row 2 run i from -1 to 1, adding three rows with indices 0 to 2. If the grid already
            // has enough rows, nothing is added.
            for (int i = grid.RowDefinitions.Count - 1; i < row; i++)
                grid.RowDefinitions.Add(new RowDefinition());

            grid.Children.Add(border);
        }

        /// <summary>
        /// Header row for RunGrid at row 1. It has seven columns, or eight with _iuo, matching the
        /// cells SetData writes for each read and total row.
        /// </summary>
        private void SetupRunGridColumns()
        {
            SetGrid(RunGrid, 1, 0, "Level", true, false);
            SetGrid(RunGrid, 1, 1, "Yield Total\n(G)", true, false);
            SetGrid(RunGrid, 1, 2, "Projected Total Yield\n(G)", true, false);
            SetGrid(RunGrid, 1, 3, "Aligned\n(%)", true, false);
            SetGrid(RunGrid, 1, 4, "Error Rate\n(%)", true, false);
            SetGrid(RunGrid, 1, 5, "Intensity\nCycle 1", true, false);
            SetGrid(RunGrid, 1, 6, "% >= Q30", true, false);
            if (_iuo)
                SetGrid(RunGrid, 1, 7, "% >= Q30\n(Last 10 Cycles)", true, false);
        }

        /// <summary>
        /// Header row 0 of a read table. The column order and the optional _iuo column must match
        /// the lane cells written in SetData.
        /// </summary>
        private void SetupReadGridColumns(Grid grid)
        {
            int col = 0;

            SetGrid(grid, 0, col++, "Lane", true, false);
            SetGrid(grid, 0, col++, "Tiles", true, false);
            SetGrid(grid, 0, col++, "Density\n(K/mm2)", true, false);
            SetGrid(grid, 0, col++, "Cluster PF\n(%)", true, false);
            SetGrid(grid, 0, col++, "Phas/Prephas\n(%)", true, false);
            SetGrid(grid, 0, col++, "Reads \n(M)", true, false);
            SetGrid(grid, 0, col++, "Reads PF\n(M)", true, false);
            SetGrid(grid, 0, col++, "% >= Q30", true, false);
            if (_iuo)
                SetGrid(grid, 0, col++, "% >= Q30\n(Last 10 Cycles)", true, false);
            SetGrid(grid, 0, col++, "Yield \n(G)", true, false);
            SetGrid(grid, 0, col++, "Cycles\nErr Rated", true, false);

            SetGrid(grid, 0, col++, "Aligned\n(%)", true, false);
            SetGrid(grid, 0, col++, "Error Rate\n(%)", true, false);
            SetGrid(grid, 0, col++, "Error Rate\n35 cycle (%)", true, false);
            SetGrid(grid, 0, col++, "Error Rate\n75 cycle (%)", true, false);
            SetGrid(grid, 0, col++, "Error Rate\n100 cycle (%)", true, false);
            SetGrid(grid, 0, col, "Intensity\nCycle 1", true, false);
        }

        /// <summary>
        /// Wraps an HTML fragment in the clipboard HTML format. A text header gives UTF-8 byte
        /// offsets of the whole document and of the fragment, followed by the HTML page with the
        /// fragment between StartFragment and EndFragment markers.
        /// </summary>
        public static void CopyHtmlToClipBoard(string html)
        {
            Encoding enc = Encoding.UTF8;
            string htmlHeader = "<html>\r\n<head>\r\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + enc.WebName + "\">\r\n<title>HTML clipboard</title>\r\n</head>\r\n<body>\r\n<!--StartFragment-->";

            // A header with zero offsets is built only to measure its byte length. The six-digit
            // fields make that length the same for any offset up to 999999, so the total copied
            // size must stay below one million bytes for the offsets to be correct.
            string header = string.Format("Version:0.9\r\nStartHTML:{0:000000}\r\nEndHTML:{1:000000}\r\nStartFragment:{2:000000}\r\nEndFragment:{3:000000}\r\n",
                0, 0, 0, 0);

            int preLength = enc.GetByteCount(header);
            int startHTMLLength = enc.GetByteCount(htmlHeader);
            int fragmentLength = enc.GetByteCount(html);
            int postLength = enc.GetByteCount("<!--EndFragment-->\r\n</body>\r\n</html>\r\n");

            // Worked example: the zero header is 89 bytes, so StartHTML is 89, StartFragment is 89
            // plus the page-head length, and EndFragment adds the fragment's byte count. EndHTML
            // also adds the closing markup.
            string begin = string.Format("Version:0.9\r\nStartHTML:{0:000000}\r\nEndHTML:{1:000000}\r\nStartFragment:{2:000000}\r\nEndFragment:{3:000000}\r\n",
                (object)preLength,
                (object)(preLength + startHTMLLength + fragmentLength + postLength),
                (object)(preLength + startHTMLLength),
                (object)(preLength + startHTMLLength + fragmentLength));
            string information = begin + htmlHeader + html + "<!--EndFragment-->\r\n</body>\r\n</html>\r\n";
            DataObject obj = new DataObject();
            obj.SetData(DataFormats.Html, new MemoryStream(enc.GetBytes(information)));
            // Passing true asks the clipboard to keep the data after this application exits.
            Clipboard.SetDataObject(obj, true);
        }

        /// <summary>
        /// Any exception from building or copying the HTML, including one from _summary still being
        /// null before the first SetData, is shown as a message box instead of escaping the click.
        /// </summary>
        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CopyHtmlToClipBoard(GetSummaryHtmlString());
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the on-screen tables as HTML from _summary: a run table with per-read rows and
        /// the two total rows, then one lane table per read.
        /// </summary>
        private string GetSummaryHtmlString()
        {
            using (StringWriter html = new StringWriter())
            {
                html.WriteLine("<BR><H3>Run Summary</H3>");
                html.WriteLine("<table border=\"1\" cellpadding=\"5\">");
                html.WriteLine(" <tr>");
                html.WriteLine("  <th><font size=-1>Level</font></th> ");
                html.WriteLine("  <th><font size=-1>Yield Total (G)</th> ");
                html.WriteLine("  <th><font size=-1>Projected Total Yield (G)</th> ");
                html.WriteLine("  <th><font size=-1>Aligned (%)</th> ");
                html.WriteLine("  <th><font size=-1>Error Rate (%)</th> ");
                html.WriteLine("  <th><font size=-1>Intensity Cycle 1</font></th> ");
                html.WriteLine("  <th><font size=-1> % >= Q30</font></th> ");
                if (_iuo)
                    html.WriteLine("  <th><font size=-1> % >= Q30 (Last 10 Cycles)</font></th> ");
                html.WriteLine(" </tr>");


                // Run-table rows are labelled by position ("Read 1", "Read 2", ...), without the
                // read number or the "(I)" marker used in the on-screen grid.
                int i = 1;
                foreach (var readSummary in _summary.SummaryByRead)
                {
                    var levelString = "Read " + i;

                    html.WriteLine(" <tr>");
                    html.WriteLine("  <td><font size=-1>" + levelString + "</font></td> ");

                    html.WriteLine("  <td><font size=-1>" + readSummary.YieldTotalG.ToString("F2") + "</font></td> ");
                    html.WriteLine("  <td><font size=-1>" + readSummary.YieldTotalGProjected.ToString("F2") + "</font></td> ");
                    html.WriteLine("  <td><font size=-1>" + readSummary.AlignedPercent.ToString("F2") + "</font></td> ");
                    html.WriteLine("  <td><font size=-1>" + readSummary.ErrorRate.ToString("F2") + "</font></td> ");
                    html.WriteLine("  <td><font size=-1>" + readSummary.IntensityC1.ToString("F0") + "</font></td> ");
                    html.WriteLine("  <td><font size=-1>" + readSummary.GtQ30Percent.ToString("F2") + "</font></td> ");
                    if (_iuo)
                        html.WriteLine("  <td><font size=-1>" + readSummary.GtQ30PercentLast10Cycles.ToString("F2") + "</font></td> ");
                    html.WriteLine(" </tr>");
                    i++;
                }

                html.WriteLine(" <tr>");
                html.WriteLine("  <td><font size=-1>Non-Indexed Total</font></td> ");
                html.WriteLine("  <td><font size=-1>" + _summary.NonIndexedYieldTotalG.ToString("F2") + "</font></td> ");
                html.WriteLine("  <td><font size=-1>" + _summary.NonIndexedYieldTotalGProjected.ToString("F2") + "</font></td> ");
                html.WriteLine("  <td><font size=-1>" + _summary.NonIndexedAlignedPercent.ToString("F2") + "</font></td> ");
                html.WriteLine("  <td><font size=-1>" + _summary.NonIndexedErrorRate.ToString("F2") + "</font></td> ");
                html.WriteLine("  <td><font size=-1>" + _summary.NonIndexedIntensityC1.ToString("F0") + "</font></td> ");
                html.WriteLine("  <td><font size=-1>" + _summary.NonIndexedGtQ30Percent.ToString("F2") + "</font></td> ");
                if (_iuo)
                    html.WriteLine("  <td><font size=-1>" + _summary.NonIndexedGtQ30PercentLast10Cycles.ToString("F2") + "</font></td> ");
                html.WriteLine(" </tr>");

                html.WriteLine(" <tr>");
                html.WriteLine("  <td><font size=-1>Total</font></td> ");
                html.WriteLine("  <td><font size=-1>" + _summary.YieldTotalG.ToString("F2") + "</font></td> ");
                html.WriteLine("  <td><font size=-1>" + _summary.YieldTotalGProjected.ToString("F2") + "</font></td> ");
                html.WriteLine("  <td><font size=-1>" + _summary.AlignedPercent.ToString("F2") + "</font></td> ");
                html.WriteLine("  <td><font size=-1>" + _summary.ErrorRate.ToString("F2") + "</font></td> ");
                html.WriteLine("  <td><font size=-1>" + _summary.IntensityC1.ToString("F0") + "</font></td> ");
                html.WriteLine("  <td><font size=-1>" + _summary.GtQ30Percent.ToString("F2") + "</font></td> ");
                if (_iuo)
                    html.WriteLine("  <td><font size=-1>" + _summary.GtQ30PercentLast10Cycles.ToString("F2") + "</font></td> ");
                html.WriteLine(" </tr>");

                html.WriteLine("</table>");

                foreach (var readSummary in _summary.SummaryByRead)
                {
                    html.WriteLine("<BR><H3>Read " + readSummary.Read.Number + "</H3>");
                    html.WriteLine("<table border=\"1\" cellpadding=\"5\">");
                    html.WriteLine(" <tr>");
                    html.WriteLine("  <th><font size=-1>Lane</font></th> ");
                    html.WriteLine("  <th><font size=-1>Tiles</th> ");
                    html.WriteLine("  <th><font size=-1>Density (K/mm2)</th> ");
                    html.WriteLine("  <th><font size=-1>Clusters PF (%)</th> ");
                    html.WriteLine("  <th><font size=-1>Phas/Prephas (%)</th> ");
                    html.WriteLine("  <th colspan=\"1\"><font size=-1>Reads (M)</th> ");
                    html.WriteLine("  <th colspan=\"1\"><font size=-1>Reads PF (M)</th> ");
                    html.WriteLine("  <th colspan=\"1\"><font size=-1> % >= Q30</th> ");
                    if (_iuo)
                        html.WriteLine("  <th colspan=\"1\"><font size=-1> % >= Q30 (Last 10 Cycles)</th> ");
                    html.WriteLine("  <th colspan=\"1\"><font size=-1>Yield(G)</font></th> ");
                    html.WriteLine("  <th><font size=-1>Cycles Err Rated</th> ");
                    html.WriteLine("  <th><font size=-1>Aligned (%)</th> ");
                    html.WriteLine("  <th colspan=\"1\"><font size=-1>Error Rate (%)</font></th> ");
                    html.WriteLine("  <th colspan=\"1\"><font size=-1>Error Rate 35 cycle (%)</font></th> ");
                    html.WriteLine("  <th colspan=\"1\"><font size=-1>Error Rate 75 cycle (%)</font></th> ");
                    html.WriteLine("  <th colspan=\"1\"><font size=-1>Error Rate 100 cycle (%)</font></th> ");
                    html.WriteLine("  <th colspan=\"1\"><font size=-1>Intensity Cycle 1</font></th> ");
                    html.WriteLine(" </tr>");

                    var laneSummaries = readSummary.SummaryByLane;
                    // Unlike the on-screen grid, lanes are sorted here and there is no cutoff at
                    // the flowcell lane count and no control-lane marker.
                    var laneSummariesSorted = laneSummaries.OrderBy(lane => lane.Lane).ToList(); // sort by number ascending
                    foreach (var laneSummary in laneSummariesSorted)
                    {
                        var errorCycles = "";
                        // The lane row is written inside this block, so a lane whose CycleStatus
                        // is null gets no row in the copied table.
                        if (laneSummary.CycleStatus != null)
                        {
                            errorCycles = laneSummary.CycleStatus.ErrorCycleRange.FirstCycle + " - " + laneSummary.CycleStatus.ErrorCycleRange.LastCycle;
                            if (laneSummary.CycleStatus.ErrorCycleRange.FirstCycle == laneSummary.CycleStatus.ErrorCycleRange.LastCycle)
                                errorCycles = laneSummary.CycleStatus.ErrorCycleRange.FirstCycle.ToString(CultureInfo.InvariantCulture);

                            html.WriteLine(" <tr>");
                            html.WriteLine("  <td><font size=-1>" + laneSummary.Lane + "</font></td> ");
                            html.WriteLine("  <td><font size=-1>" + laneSummary.NumTiles.ToString("F0") + "</font></td> ");
                            html.WriteLine("  <td><font size=-1>" + (laneSummary.Density.Mean / 1000f).ToString("F0") + " +/- " + (laneSummary.Density.Dev / 1000f).ToString("F0") + "</font></td> ");
                            html.WriteLine("  <td><font size=-1>" + laneSummary.ClusterDensityPfPercent.Mean.ToString("F2") + " +/- " + laneSummary.ClusterDensityPfPercent.Dev.ToString("F2") + "</font></td> ");
                            html.WriteLine("  <td><font size=-1>" + laneSummary.Phasing.Mean.ToString("F3") + " / " + laneSummary.PrePhasing.Mean.ToString("F3") + "</font></td> ");
                            html.WriteLine("  <td><font size=-1>" + (laneSummary.Reads / 1000000f).ToString("F2") + "</font></td> ");
                            html.WriteLine("  <td><font size=-1>" + (laneSummary.ReadsPf / 1000000f).ToString("F2") + "</font></td> ");
                            html.WriteLine("  <td><font size=-1>" + laneSummary.PrcGtQ30.ToString("F2") + "</font></td> ");
                            if (_iuo)
                                html.WriteLine("  <td><font size=-1>" + laneSummary.PrcGtQ30Last10Cycles.ToString("F2") + "</font></td> ");
                            html.WriteLine("  <td><font size=-1>" + laneSummary.YieldG.ToString("F2") + "</font></td> ");
                            
                            html.WriteLine("  <td><font size=-1>" + errorCycles + "</font></td> ");
                            html.WriteLine("  <td><font size=-1>" + laneSummary.AlignedPercent.Mean.ToString("F2") + " +/- " + laneSummary.AlignedPercent.Dev.ToString("F2") + "</font></td> ");
                            html.WriteLine("  <td><font size=-1>" + laneSummary.ErrorRate.Mean.ToString("F2") + " +/- " + laneSummary.ErrorRate.Dev.ToString("F2") + "</font></td> ");
                            html.WriteLine("  <td><font size=-1>" + laneSummary.ErrorRate35.Mean.ToString("F2") + " +/- " + laneSummary.ErrorRate35.Dev.ToString("F2") + "</font></td> ");
                            html.WriteLine("  <td><font size=-1>" + laneSummary.ErrorRate75.Mean.ToString("F2") + " +/- " + laneSummary.ErrorRate75.Dev.ToString("F2") + "</font></td> ");
                            html.WriteLine("  <td><font size=-1>" + laneSummary.ErrorRate100.Mean.ToString("F2") + " +/- " + laneSummary.ErrorRate100.Dev.ToString("F2") + "</font></td> ");
                            html.WriteLine("  <td><font size=-1>" + laneSummary.IntensityC1.Mean.ToString("F0") + " +/- " + laneSummary.IntensityC1.Dev.ToString("F0") + "</font></td> ");
                            html.WriteLine(" </tr>");
                        }
                    }

                    html.WriteLine("</table>");
                }
                return html.ToString();
            }
        }

        /// <summary>
        /// Lane numbers come from the names of the per-lane "s_&lt;lane&gt;_percent_all.png" files,
        /// for example "s_3_percent_all.png" gives "3".
        /// </summary>
        static private List<string> GetPlotsLanes(string plotsDirectory)
        {
            var pngs = Directory.GetFiles(plotsDirectory, "s_*_percent_all.png");
            // The sort compares strings, not numbers, so lane "10" can sort before lane "2".
            Array.Sort(pngs);
            return pngs.Select(file => GetPartFromPngFileName(file, 1)).ToList();
        }

        /// <summary>
        /// Splits the extension-less file name on '_' and returns the zero-based part. For
        /// "s_1_0012_all" part 1 is "1" and part 2 is "0012". A name with fewer parts makes the
        /// index throw.
        /// </summary>
        static private string GetPartFromPngFileName(string fileName, int part)
        {
            fileName = Path.GetFileNameWithoutExtension(fileName);
            if (fileName != null)
            {
                var parts = fileName.Split('_');
                return (parts[part]);
            }
            return "";

        }

        /// <summary>
        /// Writes an HTML page into the parent of plotsDirectory that shows a tile-by-lane grid of
        /// thumbnail links. allHtm picks All.htm, which also links to FullAll.htm, or FullAll.htm
        /// itself; an existing file of that name is overwritten.
        /// </summary>
        static private void CreateAllFullAllHtm(string run, string plotsDirectory, bool allHtm, string queueDirectory)
        {
            // Path.GetDirectoryName drops the last segment, so a plotsDirectory that ends with a
            // separator yields that directory itself instead of its parent.
            var htmlFileName = Path.Combine(Path.GetDirectoryName(plotsDirectory), allHtm ? "All.htm" : "FullAll.htm");
            using (var stream = new StreamWriter(htmlFileName))
            {
                stream.WriteLine("<html>");
                stream.WriteLine("<head>");
                // The generation time is written into an HTML comment in the page head.
                stream.WriteLine("<!--RUN_TIME {0} {1}-->", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString());
                stream.WriteLine("</head>");
                stream.WriteLine("<title>{0} All</title>", run);
                stream.WriteLine("<h1 align=\"center\">{0} All</h1>", run);
                stream.WriteLine("<body>");

                if (allHtm)
                    stream.WriteLine("<a href=\"FullAll.htm\">Full output (Warning: may overload your browser!)</a><br><br>");
                stream.WriteLine("<table border=\"1\" cellpadding=\"5\">");
                var lanes = GetPlotsLanes(plotsDirectory);
                var tiles = GetPlotsTiles(plotsDirectory, lanes);


                stream.WriteLine("<tr>");
                stream.WriteLine("<td><b>Tile</b></td>");
                foreach (var lane in lanes) //write out each lane
                    stream.WriteLine("<td><b>Lane {0}</b></td>", lane);
                stream.WriteLine("</tr>");

                foreach (var tile in tiles) //write out each tile
                {
                    // Tiles come back without leading zeros and are padded again for file names,
                    // so "12" becomes "0012". An all-zero tile trimmed to "" becomes "0000".
                    var tileFormatted = tile.PadLeft(4, '0');
                    stream.WriteLine("<tr>");
                    stream.WriteLine("<td><b>{0}</b></td>", tileFormatted);

                    foreach (var lane in lanes) // write out each lane for a given tile
                    {
                        // Links are relative to the page's folder and assume the plot images sit
                        // in a subfolder named Plots.
                        var plotsFileName = String.Format("Plots/s_{0}_{1}_all.png", lane, tileFormatted);
                        stream.WriteLine("<td><a href=\"{0}\"> <img height=84 width=84 src=\"{0}\"></a></td>", plotsFileName);
                    }
                    stream.WriteLine("</tr>");
                }
                stream.WriteLine("</table>");
                stream.WriteLine("</body>");
                stream.WriteLine("</html>");
            }


        }

        /// <summary>
        /// Writes the two pages in turn, All.htm and then FullAll.htm, from the same plot files.
        /// </summary>
        static internal void CreateHtmFiles(string plotsDirectory, string runFolder, string queueDirectory)
        {
            CreateAllFullAllHtm(runFolder, plotsDirectory, true, queueDirectory);
            CreateAllFullAllHtm(runFolder, plotsDirectory, false, queueDirectory);
        }

        /// <summary>
        /// Tile list for the HTML pages. It returns an empty list when there are no lanes, so the
        /// pages then have only a header row.
        /// </summary>
        static private List<string> GetPlotsTiles(string plotsDirectory, List<string> lanes)
        {
            var retVal = new List<string>();
            if (lanes == null || lanes.Count == 0)
                return retVal;
            // Tiles are taken from the first lane's files only, and every lane is assumed to have
            // the same tiles.
            var pngFileName = string.Format("s_{0}_????_all.png", lanes[0]);
            var tilePngs = Directory.GetFiles(plotsDirectory, pngFileName);
            Array.Sort(tilePngs);

            foreach (var tilePng in tilePngs)
            {
                // Leading zeros are trimmed here, for example "0012" becomes "12", and restored
                // with PadLeft when the page links are built.
                var tileNumber = GetPartFromPngFileName(tilePng, 2).TrimStart('0'); // 2 = 3rd part
                retVal.Add(tileNumber);
            }
            return retVal;
        }

        /// <summary>
        /// Before the save dialog opens, the run folder must also still exist on disk.
        /// </summary>
        private void ZipButton_Click(object sender, RoutedEventArgs e)
        {
            // A null or empty string means no folder has been chosen yet.
            if (string.IsNullOrEmpty(_runFolderInfo))
            {
                MessageBox.Show("Please select a run folder.");
                return;
            }
            if (!Directory.Exists(_runFolderInfo))
            {
                MessageBox.Show("Run folder does not exist.  Please select a new run folder.");
                return;
            }
            RunFolder_ExtractThisRunData(sender, e);
        }

        /// <summary>
        /// Asks for a zip path and passes it with the run folder to RunDataExtractor.SaveZip, then
        /// reports the source and destination in a message box.
        /// </summary>
        private void RunFolder_ExtractThisRunData(object sender, RoutedEventArgs routedEventArgs)
        {
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();

            // The default name is the folder's last segment, so "D:\Runs\RunA" suggests "RunA";
            // any text after a dot in the folder name is dropped as if it were an extension.
            saveFileDialog.FileName = Path.GetFileNameWithoutExtension(_runFolderInfo);
            saveFileDialog.Filter = "Zip file | *.zip";
            saveFileDialog.DefaultExt = "zip";
            saveFileDialog.InitialDirectory = _runFolderInfo;

            var savePath = saveFileDialog.ShowDialog();

            // ShowDialog returns a nullable bool, and only an explicit true (Save pressed) with a
            // non-empty name leads to the zip call.
            if (saveFileDialog.FileName != "")
            {
                if (savePath != null && (bool)savePath)
                {
                    var zippedFile = saveFileDialog.FileName;
                    var fileToZip = _runFolderInfo;
                    RunDataExtractor.RunDataExtractor.SaveZip(zippedFile, fileToZip);
                    MessageBox.Show("Run data from \"" + fileToZip + "\" has been saved to " + zippedFile + ".");
                }
            }

        }

        /// <summary>
        /// Opens the stored run folder in a file browser, or reports that it is missing.
        /// </summary>
        private void RunFolder_OpenInExplorer(object sender, RoutedEventArgs e)
        {
            string openInExplorer = _runFolderInfo;
            
            // Starting a process on a directory path lets the shell open that folder. When the
            // folder is missing, the message is queued through the Dispatcher instead of being
            // shown inside the handler.
            if(Directory.Exists(openInExplorer))
                Process.Start(openInExplorer);
            else
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                {
                    MessageBox.Show("Run folder does not exist.");
                    return;
                }));
        }

        /// <summary>
        /// Calls the single-argument SaveZip with the current user's Desktop folder, then shows a
        /// fixed message once that call returns.
        /// </summary>
        private void RunFolder_ExtractAllRunData(object sender, RoutedEventArgs routedEventArgs)
        {
            var desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            RunDataExtractor.RunDataExtractor.SaveZip(desktop);
            MessageBox.Show("Extract All Run Data");
        }
    }
}

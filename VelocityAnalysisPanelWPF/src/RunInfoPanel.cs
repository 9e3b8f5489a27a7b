/*
 * Shows run metadata for the loaded flowcell in one of two views, chosen by a combo box. The first
 * three options load an XML file from the run folder and show it re-indented in a text box. The
 * last two read tab-separated warning or error logs into a data grid whose columns come from a
 * header line. Refresh drives both paths from Globals.Flowcell and keeps only one view visible at
 * a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;
using System.IO;

namespace VelocityAnalysisPanelWPF
{
	/// <summary>
	/// Interaction logic for RunInfoPanel.xaml
	/// </summary>
    public partial class RunInfoPanel : UserControl
    {

        public RunInfoPanel()
        {
            InitializeComponent();
            // Positions 0 to 4 in this array are the indexes Refresh switches on, so adding or
            // reordering names means changing Refresh too.
            ComboBoxLogic.AddOptionsToComboBox(RunInfoComboBox, new string[] { "Run Info", "Run Parameters", "RTA Configuration", "Warning LogEntry", "Error LogEntry" }, false);

        }

        private void RunInfo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing is shown until run data has been loaded.
            if (Globals.Flowcell.RunData == null)
                return; // pass
            Refresh();
        }

        /// <summary>
        /// Matches a line that starts with three slash-separated digit groups, which GetLogData
        /// treats as the start of a new record.
        /// </summary>
        Regex startWithDate = new Regex(@"^[\d]+/[\d]+/[\d]+");
        /// <summary>
        /// Paths are sorted in place, so files are read in sorted order and their records are
        /// concatenated. The header comes only from the first existing file, and later files are
        /// read from their first line as data. Example: after the header, lines A (matches), B (no
        /// match) and C (matches) give two records, A+B and C.
        /// </summary>
        private IEnumerable<string[]> GetLogData(List<string> paths, out List<string> headerEntries)
        {
            headerEntries = new List<string>();
            var records = new List<string[]>();
            int pathIdx = 0;

            paths.Sort();
            bool first = true;
            foreach(var path in paths)
            {
                if (!File.Exists(path))
                    continue;
                using (var strm = new StreamReader(path))
                {
                    if (first && pathIdx == 0)
                    {
                        first = false;
                        var header = strm.ReadLine();
                        // An empty first file ends the whole read, with no header and no records.
                        if (header == null)
                            return records;
                        headerEntries.AddRange(header.Split(new char[] { '\t' }));
                    }
                    // The first line after the header starts a record even if it lacks the date
                    // pattern.
                    var currentRecord = strm.ReadLine();
                    while (true)
                    {
                        var line = strm.ReadLine();
                        if (line == null)
                        {
                            // Flushes the pending record at end of file; for a file with no data
                            // lines, currentRecord is null and nothing is added.
                            if (currentRecord != null)
                                records.Add(currentRecord.Split(new char[] { '\t' }));
                            break;
                        }
                        // Detect if line starts with something like 1/28/2015
                        var match = startWithDate.Match(line);
                        if (match.Success)
                        {
                            records.Add(currentRecord.Split(new char[] { '\t' }));
                            currentRecord = line;
                        }
                        else
                        {
                            // Continuation lines are joined with no separator, so their text
                            // extends the last field of the record.
                            currentRecord += line;
                        }
                    }
                    ++pathIdx;
                }
            }

            return records;
        }
        private void UpdateDataGrid(List<string> paths)
        {
            RunInfo.Visibility = Visibility.Hidden;
            _dataGrid.Visibility = Visibility.Visible;

            _dataGrid.Columns.Clear();
            // Get Column Names
            List<string> headerEntries;
            var records = GetLogData(paths, out headerEntries);
            // Each column binds to index i of a row's string[], so fields beyond the header count
            // are not shown.
            for (int i = 0; i < headerEntries.Count; ++i)
            {
                var col = new DataGridTextColumn();
                col.Header = headerEntries[i];
                col.Binding = new Binding(string.Format("[{0}]", i));
                _dataGrid.Columns.Add(col);
            }

            _dataGrid.ItemsSource = (records);
        }
        private void UpdateRunInfo(string text)
        {
            RunInfo.Visibility = Visibility.Visible;
            _dataGrid.Visibility = Visibility.Hidden;
            RunInfo.Text = text;
        }
        public void Refresh()
        {
            // Clearing first stops stale text from the previous selection staying on screen when
            // no run data is loaded.
            UpdateRunInfo("");
            if (Globals.Flowcell.RunData == null)
                return;
            StringBuilder builder = new StringBuilder();
            if (RunInfoComboBox.SelectedIndex == 0 || RunInfoComboBox.SelectedIndex == 1 || RunInfoComboBox.SelectedIndex == 2)
            {
                string path = "";
                switch (RunInfoComboBox.SelectedIndex)
                {
                    case 0: path = InterOp.IO.Utils.Filenames.RunInfoPath(Globals.Flowcell.RunFolder); break;
                    case 1: path = InterOp.IO.Utils.Filenames.RunParametersPath(Globals.Flowcell.RunFolder); break;
                    case 2: path = InterOp.IO.Utils.Filenames.RtaConfigurationPath(Globals.Flowcell.RunFolder); break;
                    // Unreachable, because the enclosing check already limits the index to 0 to 2.
                    default: throw new Exception("Impossible");
                }

                if (File.Exists(path))
                {
                    var doc = new XmlDocument();
                    // A null resolver stops loading from fetching external DTDs or entities.
                    doc.XmlResolver = null;
                    using (var strm = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        doc.Load(strm);
                        // The document is re-serialised with indentation into builder, so the text
                        // box shows a formatted copy instead of the raw file text.
                        using (TextWriter tw = new StringWriter(builder))
                        {
                            using (XmlTextWriter w = new XmlTextWriter(tw))
                            {
                                w.Formatting = System.Xml.Formatting.Indented;
                                doc.Save(w);
                            }
                        }
                    }
                    UpdateRunInfo(builder.ToString());
                }
                else
                {
                    builder.Append("File: "+ path + " does not exist");
                    UpdateRunInfo(builder.ToString());
                }
                return;
            }
            else if (RunInfoComboBox.SelectedIndex == 3 || RunInfoComboBox.SelectedIndex == 4)
            {

                List<string> paths = null;
                string logType;
                switch (RunInfoComboBox.SelectedIndex)
                {
                    case 3:
                        paths = InterOp.IO.Utils.Filenames.WarningLogPaths(Globals.Flowcell.RunFolder).ToList();
                        logType = "warning log";
                        break;
                    case 4:
                        paths = InterOp.IO.Utils.Filenames.ErrorLogPaths(Globals.Flowcell.RunFolder).ToList();
                        logType = "error log";
                        break;
                    default: throw new Exception("Impossible");
                }
                // Filtering here lets the case where every file is missing show a message instead
                // of an empty grid.
                var validPaths = paths.Where(File.Exists).ToList();
                if (validPaths.Count == 0)
                {
                    builder.Append(string.Format("No {0} is present for the most recent analysis", logType));
                    UpdateRunInfo(builder.ToString());
                    return;
                }

                UpdateDataGrid(validPaths);

                return;
            }
            // Reached for any selected index outside 0 to 4.
            throw new Exception("Impossible");
        }
	}
}

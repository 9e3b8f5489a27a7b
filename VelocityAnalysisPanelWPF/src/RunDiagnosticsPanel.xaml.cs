/*
 * Shows run issues in a filterable table, a per-cycle issue plot, a flowcell heatmap and a
 * distortion plot. The constructor adds an "All Issues" radio button, then one radio button and
 * one checkbox for each IssueColumnOrder value. Refresh rebuilds the filter combo boxes and the
 * issue table from Globals.Flowcell.RunData, then runs FilterTable, SetDataToPlot, UpdatePtsSet
 * and PopulateChartControl. A combo-box change runs the same chain. The table is filtered through
 * query text, while the plotted rows are filtered separately from the table's full data. Selecting
 * a row passes its lane, tile and cycle to TileSelectionHandler.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using Ralnedex.InterOp.UI.WPF;
using InterOp.Logic;
using InterOp.Logic.Utils;
using InterOp.Model;
using InterOp.Model.Enums;
using InterOp.Plot.Logic;
using RadioButton = System.Windows.Controls.RadioButton;
using UserControl = System.Windows.Controls.UserControl;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace VelocityAnalysisPanelWPF
{
    public partial class RunDiagnosticsPanel : UserControl
    {
        /// <summary>
        /// Optional callback set by the owner and called with the selected row's lane, tile and
        /// cycle; nothing is called when it is null.
        /// </summary>
        public ImagingTabSelectionHandler TileSelectionHandler;
        /// <summary>
        /// Backs both the grid and the plots; Refresh clears its Data and rebuilds it from the run.
        /// </summary>
        readonly RunIssuesTable _runIssuesTable = new RunIssuesTable();
        /// <summary>
        /// Rows of the issue table that match the current combo-box selections; both the cycle plot
        /// and the heatmap draw from this list.
        /// </summary>
        List<RunIssues> _dataToPlot = new List<RunIssues>();
        /// <summary>
        /// Set by ConstructTable in Refresh, with one flag per issue type telling whether the run
        /// can have that issue; it decides which checkboxes and radio buttons stay visible.
        /// </summary>
        bool[] _feasibleIssues;
        /// <summary>
        /// One flag per IssueColumnOrder value, in the same order as the checkboxes in cbSp; true
        /// means that issue's line is drawn on the cycle plot.
        /// </summary>
        readonly bool[] _issuePlotLines;

        public class MultipleComboItem
        {
            public string Value { get; set; }
            public bool IsChecked { get; set; }
        }

        /// <summary>
        /// The three values come straight from the selected RunIssues row.
        /// </summary>
        public delegate void ImagingTabSelectionHandler(int lane, int tile, int cycle);

        public RunDiagnosticsPanel()
        {
            InitializeComponent();
            FlowcellControl.MetricsType = MetricType.Isree;
            FlowcellControl.FilterOptions = new FilterOptions();

            RunDiagnosticsTableControl.SelectedRowIndexChangedEvent += RunDiagnosticsTableControl_SelectedRowIndexChangedEvent;

            // "All Issues" is added first, so radioSp index 0 means all issues and index k+1 is
            // the k-th IssueColumnOrder value. PopulateChartControl passes this position as the
            // plot choice.
            var radioButton = new RadioButton()
            {
                Content = "All Issues"
            };
            radioSp.Children.Add(radioButton);
            radioButton.Checked += ChartComboBoxChanged;
            radioButton.Unchecked += ChartComboBoxChanged;
            // Each issue type gets a radio button, for the heatmap's single choice, and a
            // checkbox, for the cycle plot's lines, both in enum order. Checkbox k therefore lines
            // up with _issuePlotLines[k] and _feasibleIssues[k].
            foreach (var item in Enum.GetValues(typeof(IssueColumnOrder)))
            {
                radioButton = new RadioButton()
                {
                    Content = item
                };
                radioSp.Children.Add(radioButton);
                radioButton.Checked += ChartComboBoxChanged;
                radioButton.Unchecked += ChartComboBoxChanged;

                var checkBox = new CheckBox()
                {
                    Content = item
                };
                cbSp.Children.Add(checkBox);
                checkBox.Checked += PlotSelectionChecked;
                checkBox.Unchecked += PlotSelectionUnChecked;

            }
            // Every line starts enabled, even though the checkboxes start unchecked; Refresh then
            // sets each box, and each change copies the box states into these flags.
            _issuePlotLines = new bool[Enum.GetValues(typeof(IssueColumnOrder)).Length];

            for (int i = 0; i < _issuePlotLines.Length; i++)
            {
                _issuePlotLines[i] = true;
            }

            RunDiagnosticsTableControl.HeaderHeight = 75;
            RunDiagnosticsTableControl.ITable = _runIssuesTable;
            // The count-based combos are filled with a count of zero here, and Refresh refills
            // them from the run's lane, cycle, swath, tile and section counts.
            ComboBoxLogic.AddOptionsToComboBox(LaneComboBox, 0);
            ComboBoxLogic.AddOptionsToComboBox(SubsectionComboBox, 0);
            ComboBoxLogic.AddOptionsToComboBox(SwathComboBox, 0);
            ComboBoxLogic.AddOptionsToComboBox(SurfaceComboBox, Enum.GetNames(typeof(Surface)));
            ComboBoxLogic.AddOptionsToComboBox(CycleComboBox, 0);
            // The order of these labels sets the index PlotSelectionChanged switches on: 0 is the
            // cycle plot, 1 the heatmap and 2 the distortion plot.
            ComboBoxLogic.AddOptionsToComboBox(PlotSelection, new object[] { "Issues by Cycle", "Flowcell Heatmap", "Distortion" }, false);

            DistortionCoefficientPlotLayout.Visibility = Visibility.Collapsed;
            // With no run loaded, this only clears the plot and returns.
            UpdatePtsSet();
        }

        /// <summary>
        /// Update the point set that will be plotted.
        /// </summary>
        private void UpdatePtsSet()
        {
            // The plot is cleared first, so any early return below leaves it empty instead of
            // showing old lines.
            RunDiagnosticsCyclePlotControl.ClearPlot();

            if (_dataToPlot == null) return;

            if (Globals.Flowcell == null) return;
            if (Globals.Flowcell.RunData == null) return;
            PlotData ptsSet = PlotIssueByCycle.GetPlotData(_dataToPlot, _issuePlotLines, Globals.Flowcell.RunData.GetMaxCycle(MetricType.Any));

            RunDiagnosticsCyclePlotControl.RefreshCyclePlot(ptsSet);
        }

        /// <summary>
        /// When you select a row in the table. 
        /// </summary>
        /// <param name="newRowIndex"></param>
        private void RunDiagnosticsTableControl_SelectedRowIndexChangedEvent(int newRowIndex)
        {
            // The new index is used directly into the table's Data, and the row's location is
            // forwarded only if a handler is set.
            RunIssues rowData = _runIssuesTable.Data[newRowIndex];

            TileSelectionHandler?.Invoke(rowData.Lane, rowData.Tile, rowData.Cycle);
        }

        /// <summary>
        /// Creates the filter query based on filter/selected parameters
        /// </summary>
        private void FilterTable()
        {
            using (new TempWaitCursor(this))
            {
                int selectedLaneIndex = LaneComboBox.SelectedIndex;
                // Cycle index 0 means no cycle filter and gives -1. Otherwise the selected item's
                // text is parsed as the cycle number, which is why the cycle test below uses >= 0
                // while the others use > 0.
                int selectedCycle = CycleComboBox.SelectedIndex > 0 ? int.Parse((string)CycleComboBox.SelectedValue) : -1;
                int selectedSurface = SurfaceComboBox.SelectedIndex;
                int selectedSubSection = SubsectionComboBox.SelectedIndex;
                int selectedSwath = SwathComboBox.SelectedIndex;
                int selectedTileNum = TileNumberComboBox.SelectedIndex;
                // The filter text is cleared first, so with every combo at index 0 RunFilter
                // leaves the table unfiltered.
                RunDiagnosticsTableControl.TableFilter.Text = "";

                if (selectedLaneIndex > 0 || selectedCycle >= 0 || selectedSurface > 0 || selectedSubSection > 0 || selectedSwath > 0 || selectedTileNum > 0)
                {
                    List<string> parameters = new List<string>();
                    if (selectedLaneIndex > 0) parameters.Add("(\"Lane\" = " + selectedLaneIndex + ")");
                    // A hidden combo adds no term even if it still holds a selection, because
                    // Refresh collapses the combos that don't apply to the run.
                    if (selectedSurface > 0 && SurfaceComboBox.Visibility == Visibility.Visible) parameters.Add("(\"Surface\" = " + selectedSurface + ")");
                    // Section and tile number use the selected item's text, while lane, surface
                    // and swath use the index.
                    if (selectedSubSection > 0 && SubsectionComboBox.Visibility == Visibility.Visible) parameters.Add("(\"Section\" = " + SubsectionComboBox.SelectedItem + ")");
                    if (selectedSwath > 0 && SwathComboBox.Visibility == Visibility.Visible) parameters.Add("(\"Swath\" = " + selectedSwath + ")");
                    if (selectedCycle >= 0) parameters.Add("(\"Cycle\" = " + selectedCycle + ")");
                    if (selectedTileNum > 0 && TileNumberComboBox.Visibility == Visibility.Visible) parameters.Add("(\"Tile Number\" = " + TileNumberComboBox.SelectedItem + ")");

                    if (parameters.Count > 0)
                    {
                        // Example: lane index 2 with cycle "5" selected gives [("Lane" = 2) AND
                        // ("Cycle" = 5)].
                        var query = "[" + parameters[0];
                        for (int i = 1; i < parameters.Count; i++) query += " AND " + parameters[i];
                        query += "]";
                        RunDiagnosticsTableControl.TableFilter.Text = query;
                    }
                }
                RunDiagnosticsTableControl.RunFilter();
                RunDiagnosticsTableControl.Invalidate(true);
            }
        }


        /// <summary>
        /// The order matters: the table filter is set first, then the plot rows are rebuilt, and
        /// only then do the heatmap and the cycle plot read them.
        /// </summary>
        private void ComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            FilterTable();
            SetDataToPlot();
            PopulateChartControl();
            UpdatePtsSet();
            this.InvalidateVisual();
        }

        /// <summary>
        /// In addition to the filter from the drop downs lists, this will only include the metrics 
        /// that are to be plotted checked in the plots section to data to plot. Both will 
        /// be used to plot the data. 
        /// </summary>
        private void SetDataToPlot()
        {
            _dataToPlot.Clear();
            // Reads the table's full data, not its filtered view, and compares each combo's index
            // with the row's field; index 0 means no restriction. It checks combos whatever their
            // visibility and compares the cycle by index.
            foreach (var item in _runIssuesTable.Data)
            {
                if (LaneComboBox.SelectedIndex > 0 && LaneComboBox.SelectedIndex != item.Lane) continue;
                if (SurfaceComboBox.SelectedIndex > 0 && SurfaceComboBox.SelectedIndex != item.Surface) continue;
                if (SubsectionComboBox.SelectedIndex > 0 && SubsectionComboBox.SelectedIndex != item.Section) continue;
                if (SwathComboBox.SelectedIndex > 0 && SwathComboBox.SelectedIndex != item.Swath) continue;
                if (TileNumberComboBox.SelectedIndex > 0 && TileNumberComboBox.SelectedIndex != item.TileNumber) continue;
                if (CycleComboBox.SelectedIndex > 0 && CycleComboBox.SelectedIndex != item.Cycle) continue;
                _dataToPlot.Add(item);
            }
        }

        private FilterOptions GetFilterOptions()
        {
            var options = new FilterOptions();
            // Each option is set only for an index above zero, and a field left unset means no
            // restriction on the heatmap.
            if (SwathComboBox.SelectedIndex > 0) options.Swath = SwathComboBox.SelectedIndex;
            if (SubsectionComboBox.SelectedIndex > 0) options.Section = SubsectionComboBox.SelectedIndex;
            if (CycleComboBox.SelectedIndex > 0) options.Cycle = CycleComboBox.SelectedIndex;
            if (LaneComboBox.SelectedIndex > 0) options.Lane = LaneComboBox.SelectedIndex;
            if (TileNumberComboBox.SelectedIndex > 0) options.TileNumber = TileNumberComboBox.SelectedIndex;
            // Surface is set whenever the index is a defined Surface value, so index 0 is passed
            // on too if Surface defines it.
            if (Enum.IsDefined(typeof(Surface), SurfaceComboBox.SelectedIndex)) options.Surface = (Surface)SurfaceComboBox.SelectedIndex;
            return options;
        }

        /// <summary>
        /// Refreshes the panel
        /// </summary>
        public void Refresh()
        {
            // These resets and the combo rebuilds below run even when no run is loaded; only table
            // construction and plotting wait for run data.
            DistortionCoefficientPlot.Refresh();
            _runIssuesTable.Data.Clear();
            SurfaceComboBox.Visibility = Globals.Flowcell.RunData != null && Globals.Flowcell.RunData.SupportsMultiSurface ? Visibility.Visible : Visibility.Collapsed;
            // Index 0 is the no-filter choice.
            SurfaceComboBox.SelectedIndex = 0;
            ComboBoxLogic.AddOptionsToComboBox(LaneComboBox, Globals.Flowcell.RunData == null ? 0 : Globals.Flowcell.RunData.Run.Flowcell.LaneCount);
            RunDiagnosticsTableControl.ClearSelected(false);
            ComboBoxLogic.AddOptionsToComboBox(CycleComboBox,  Globals.Flowcell.RunData == null ? 0 : Globals.Flowcell.RunData.TotalCycles);
            // The swath filter is shown only when the flowcell has more than one swath.
            if (Globals.Flowcell.RunData != null && Globals.Flowcell.RunData.Run.Flowcell.SwathCount > 1)
            {
                SwathComboBox.Visibility = Visibility.Visible;
                var swathCount = Globals.Flowcell.RunData.Run.Flowcell.SwathCount;
                string[] names = new string[swathCount];

                // Names: 2 swaths give Left/Right and 3 give Left/Middle/Right; any other count
                // gives numbers, e.g. 4 gives "1" to "4" in invariant culture. FilterTable filters
                // swaths by index, so these names only change what is displayed.
                switch (swathCount)
                {
                    case 2:
                        names[0] = "Left";
                        names[1] = "Right";
                        break;
                    case 3:
                        names[0] = "Left";
                        names[1] = "Middle";
                        names[2] = "Right";
                        break;
                    default:
                        names = Enumerable.Range(1, swathCount).Select(n => n.ToString(CultureInfo.InvariantCulture)).ToArray();
                        break;
                }
                ComboBoxLogic.AddOptionsToComboBox(SwathComboBox, names);
            }
            else
            {
                SwathComboBox.Visibility = Visibility.Collapsed;
            }


            ComboBoxLogic.AddOptionsToComboBox(TileNumberComboBox, Globals.Flowcell.RunData == null ? 0 : Globals.Flowcell.RunData.Run.Flowcell.TileCount);

            int sectionPerLane = Globals.Flowcell.RunData == null ? 0 : Globals.Flowcell.RunData.Run.Flowcell.SectionPerLane;
            int lanePerSection = Globals.Flowcell.RunData == null ? 0 : Globals.Flowcell.RunData.Run.Flowcell.LanePerSection;
            // The section filter is shown when either count is above one.
            if (sectionPerLane > 1 || lanePerSection > 1)
            {
                SubsectionComboBox.Visibility = Visibility.Visible;
                var largeSectionPerLane = Globals.Flowcell.RunData.Run.Flowcell.LaneCount;
                // Integer division comes before the multiplication. Example: 8 lanes, 2 lanes per
                // section and 2 sections per lane give 8 / 2 * 2 = 8 options. With 3 lanes per
                // section and 1 section per lane, 8 / 3 * 1 gives 2.
                var smallSectionPerLane = largeSectionPerLane / lanePerSection * sectionPerLane;
                ComboBoxLogic.AddOptionsToComboBox(SubsectionComboBox, smallSectionPerLane);
            }
            else
            {
                SubsectionComboBox.Visibility = Visibility.Collapsed;
            }


            if (Globals.Flowcell.RunData == null) return;
            // Fills the table's data and gives one feasibility flag per issue type.
            _runIssuesTable.ConstructTable(Globals.Flowcell.RunData, out _feasibleIssues);
            RunDiagnosticsTableControl.ITable = _runIssuesTable;

            FilterTable();

            //Default to "All Issues" Plot
            ((RadioButton)radioSp.Children[0]).IsChecked = true;

            // Checkbox i and radio button i+1 belong to issue i. When IsChecked actually changes,
            // its handler runs UpdatePlotSelection, which copies every box's state into
            // _issuePlotLines, so unchecked issues drop out of the cycle plot.
            for(int i = 0; i < _feasibleIssues.Length; i++)
            {
                var cb = (CheckBox)cbSp.Children[i];
                var rb = (RadioButton)radioSp.Children[i+1];
                if (_feasibleIssues[i]) //If the run can have this issue, include it
                {
                    cb.IsChecked = true;
                    cb.Visibility = Visibility.Visible;
                    rb.Visibility = Visibility.Visible;
                }
                else
                {
                    cb.IsChecked = false;
                    cb.Visibility = Visibility.Collapsed;
                    rb.Visibility = Visibility.Collapsed;
                }
            }
            
            // The plot rows are rebuilt only after the table and checkbox states are settled, so
            // both plots use the new run's data.
            SetDataToPlot();
            UpdatePtsSet();
            PopulateChartControl();
            RunDiagnosticsCyclePlotControl.InvalidateVisual();
            this.InvalidateVisual();
        }

        /***
        * PlotSelectionChanged updates the Tab/Plot shown to the user.
        */
        private void PlotSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // With no run loaded, changing the plot choice does nothing.
            if (Globals.Flowcell.RunData == null) return;
            if (PlotSelection.SelectedIndex == 0)
            {
                RunDiagnosticsCyclePlot.Visibility = Visibility.Visible;
                RunDiagnosticsFlowcellChart.Visibility = Visibility.Collapsed;
                DistortionCoefficientPlotLayout.Visibility = Visibility.Collapsed;
            }
            else if (PlotSelection.SelectedIndex == 1)
            {
                RunDiagnosticsCyclePlot.Visibility = Visibility.Collapsed;
                RunDiagnosticsFlowcellChart.Visibility = Visibility.Visible;
                DistortionCoefficientPlotLayout.Visibility = Visibility.Collapsed;
            }
            else if (PlotSelection.SelectedIndex == 2)
            {
                RunDiagnosticsCyclePlot.Visibility = Visibility.Collapsed;
                RunDiagnosticsFlowcellChart.Visibility = Visibility.Collapsed;
                DistortionCoefficientPlotLayout.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Filter options are set before the refresh so the heatmap uses the current combo
        /// selections. The position of the first checked radio button is passed on: 0 for all
        /// issues, k+1 for the k-th issue type. If no radio button is checked, the heatmap is not
        /// refreshed.
        /// </summary>
        private void PopulateChartControl()
        {
            int i = 0;
            FlowcellControl.FilterOptions = GetFilterOptions();
            foreach (RadioButton rb in radioSp.Children)
            {
                if (rb.IsChecked == true)
                {
                    FlowcellControl.RefreshIssuePlot(Globals.Flowcell.RunData, _dataToPlot, i);
                    break;
                }
                i++;
            }
        }

        /// <summary>
        /// Action associated when selecting the drop down menu with metrics 
        /// to plot on the right. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChartComboBoxChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // Both Checked and Unchecked of every radio button end up here.
            PopulateChartControl();
        }


        private void PlotSelectionChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdatePlotSelection();
        }

        private void PlotSelectionUnChecked(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdatePlotSelection();
        }


        /// <summary>
        /// Based on user selection of metrics to plot, update the plot to include the newly added
        /// metric or re-plot plot without the removed.
        /// </summary>
        private void UpdatePlotSelection()
        {
            // cbSp holds only the issue checkboxes, in enum order, so position i matches
            // _issuePlotLines[i]; an unset (null) box counts as off.
            int i = 0;
            foreach (CheckBox cb in cbSp.Children)
            {
                _issuePlotLines[i] = cb.IsChecked ?? false;
                i++;
            }
            // Only the cycle plot depends on these flags; the heatmap follows the radio buttons.
            UpdatePtsSet();
            this.InvalidateVisual();
        }
    }
}

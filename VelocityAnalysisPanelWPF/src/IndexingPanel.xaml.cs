/*
 * Plots the percentage of reads identified for each index number in one lane as dots, next to a
 * grid of index counts. SetData hands run data to the view model, which is also the DataContext,
 * resets the lane to the first one and redraws. A lane change or a grid selection change each
 * rebuild the plot from the view model's MappedReadsList, and the selected grid row is drawn as a
 * larger red dot at its index number.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ralnedex.InterOp.UI.WPF;

using InterOp.Model;
using InterOp.Model.Summary;

namespace VelocityAnalysisPanelWPF
{
    /// <summary>
    /// Interaction logic for IndexingPanel.xaml
    /// </summary>
    public partial class IndexingPanel : UserControl
    {
        /// <summary>
        /// Bound as DataContext, and the source of MappedReadsList for the plot.
        /// </summary>
        private readonly IndexingPanelViewModel _currentVm;
        private RunMetrics _currentRunData;
        /// <summary>
        /// -1 means no grid row is selected; otherwise it is a zero-based position in
        /// MappedReadsList.
        /// </summary>
        private int _selectedEntryIndex;

        public IndexingPanel()
        {
            InitializeComponent();

            _currentVm = new IndexingPanelViewModel();
            DataContext = _currentVm;

            // Setup initial comboBox choices
            ComboBoxLogic.AddOptionsToComboBox(LaneComboBox, 8, false);

            // setup graphs
            DataIndexingControl.SimplePlot.BackColor = Colors.Transparent;
            DataIndexingControl.SimplePlot.ShowGridLines = true;
            DataIndexingControl.ShowTooltip = true;

            // Placeholder x range before any data; UpdateCycleControlData replaces it with 0 to
            // the entry count.
            DataIndexingControl.SimplePlot.SetUpXAxis(0, 25);

            _selectedEntryIndex = -1;
        }

        private void LaneComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Rebuilds the plot from whatever MappedReadsList the view model holds now.
            UpdateCycleControlData();
        }

        private void UpdateCycleControlData()
        {
            // The plot is cleared before the null check, so without run data it stays empty with a
            // blank title.
            DataIndexingControl.SimplePlot.GraphObjects.Clear();
            DataIndexingControl.SimplePlot.Title = "";

            if (_currentRunData == null)
                return;

            var graphData = new GraphPointSet(DataIndexingControl.SimplePlot);
            var selectedPoint = new GraphPointSet(DataIndexingControl.SimplePlot);

            // Points are numbered from 1, so a list of 90 and 5 gives dots at (1, 90) and (2, 5).
            var count = 1;
            foreach (float mappedRead in _currentVm.MappedReadsList)
            {
                var mappedReadValue = mappedRead;
                graphData.AddPoint(new Point(count, mappedReadValue), count);
                count++;
            }

            // The bounds check skips the highlight when a selection is left over from a lane with
            // more entries.
            if (_selectedEntryIndex >= 0 && _currentVm.MappedReadsList.Count > _selectedEntryIndex)
                selectedPoint.AddPoint(new Point(_selectedEntryIndex + 1, _currentVm.MappedReadsList[_selectedEntryIndex]), _selectedEntryIndex);

            graphData.Color = Colors.Blue;
            selectedPoint.Color = Colors.Red;
            graphData.LinkDots = false;
            selectedPoint.LinkDots = false;
            graphData.DotWidth = 2.0f;
            selectedPoint.DotWidth = 4.0f;

            DataIndexingControl.SimplePlot.SetUpXAxis(0, _currentVm.MappedReadsList.Count);
            DataIndexingControl.SimplePlot.RecalculateAxes();
            DataIndexingControl.SimplePlot.RecalculateObjects();
            DataIndexingControl.SimplePlot.YLabel = "% Reads Identified (PF)";
            DataIndexingControl.SimplePlot.XLabel = "Index Number";
            DataIndexingControl.SimplePlot.AutoScaleAxes();
            DataIndexingControl.InvalidateVisual();
        }

        public void SetData(RunMetrics runData)
        {
            _currentRunData = runData;
            // Zero lane options when there is no run data; otherwise run data must carry its Run
            // and Flowcell.
            ComboBoxLogic.AddOptionsToComboBox(LaneComboBox, runData == null ? 0 : runData.Run.Flowcell.LaneCount, false);
            // The SelectedLane setter already runs UpdateData against the previous run data;
            // InitializeData then stores the new run and rebuilds again.
            _currentVm.SelectedLane = 0;
            _currentVm.InitializeData(_currentRunData);
            UpdateCycleControlData();
        }

        private void IndexingDetailDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Id is turned into a zero-based position, so Id 3 highlights the third entry, drawn
            // at x = 3.
            var count = (IndexingCount)IndexingDetailDataGrid.SelectedItem;
            if (count != null)
            {
                // Select the point
                _selectedEntryIndex = count.Id - 1;
            }
            else
            {
                // There is no current selection.
                _selectedEntryIndex = -1;
            }
            UpdateCycleControlData();
        }
    }
}

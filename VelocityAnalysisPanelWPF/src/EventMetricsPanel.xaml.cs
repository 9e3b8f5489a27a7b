/*
 * Shows event timing metrics for a run in three views: a filterable table, a per-cycle line plot
 * of average times for each event kind, and a box plot of each kind's spread. Refresh is the main
 * entry point. It resizes the filter combo boxes from Globals.Flowcell.RunData, rebuilds the
 * shared EventMetricsTable, reapplies the filter and redraws both plots. FilterTable turns the
 * combo box selections into a bracketed AND expression for the table control. There are eight
 * parallel series, one per _colorSet entry, and each has an enabled flag and a point set. The plot
 * picker sets the flags, UpdatePtsSet recreates point sets for the enabled series, and
 * FillOutGraphs fills them and builds box plots, so all of these rely on the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Ralnedex.InterOp.UI.WPF;
using InterOp.Model.Metrics;
using EventType = InterOp.Model.Enums.EventType;
using Surface = InterOp.Model.Enums.Surface;

namespace VelocityAnalysisPanelWPF
{
    public partial class EventMetricsPanel
    {
        /// <summary>
        /// One entry of the plot picker. The constructor makes one for each _colorSet entry with
        /// IsSelected true, and UpdatePlotSelection reads IsSelected by position to set the eight
        /// enabled flags.
        /// </summary>
        public class MultipleComboItem
        {
            public int Key { get; set; }
            public string Value { get; set; }
            public bool IsSelected { get; set; }
        }

        /// <summary>
        /// Shared by the table and both plots. Refresh rebuilds it from the run data, the table
        /// control displays and filters it, and FillOutGraphs reads its per-cycle averages and
        /// candlesticks.
        /// </summary>
        private readonly EventMetricsTable _eventMetricsTable = new EventMetricsTable();
        /// <summary>
        /// Each series has a point set and an enabled flag. The point set is null while its flag is
        /// false, which is how FillOutGraphs skips disabled series.
        /// </summary>
        private GraphPointSet _averageRegistrationPerCycleGraphPointSet;

        private bool _averageRegistrationPerCycleGraphPointSetEnabled;
        private GraphPointSet _averageBasecallingPerCycleGraphPointSet;
        private bool _averageBasecallingPerCycleGraphPointSetEnabled;
        private GraphPointSet _averageNeighborCorrectionPerCycleGraphPointSet;

        private bool _averageNeighborCorrectionPerCycleGraphPointSetEnabled;
        private GraphPointSet _averageColorMatrixCorrectionPerCycleGraphPointSet;

        private bool _averageColorMatrixCorrectionPerCycleGraphPointSetEnabled;
        private GraphPointSet _averageSequenceAlignmentPerCycleGraphPointSet;

        private bool _averageSequenceAlignmentPerCycleGraphPointSetEnabled;
        private GraphPointSet _averageBclWritingPerCycleGraphPointSet;

        private bool _averageBclWritingPerCycleGraphPointSetEnabled;
        private GraphPointSet _averageIntensityFileReadingPerCycleGraphPointSet;

        private bool _averageIntensityFileReadingPerCycleGraphPointSetEnabled;
        private GraphPointSet _averageIntensityFileWritingPerCycleGraphPointSet;

        private bool _averageIntensityFileWritingPerCycleGraphPointSetEnabled;

        /// <summary>
        /// Names and colors of the eight series, in the order shared by the picker items, the
        /// enabled flags, the point sets in UpdatePtsSet and the candlestick list in FillOutGraphs.
        /// These are matched by position, so adding, removing or reordering an entry means changing
        /// all of them. The colors are repeated literally in UpdatePtsSet, so a color change must
        /// be made in both places.
        /// </summary>
        private readonly List<KeyValuePair<string, System.Windows.Media.Color>> _colorSet = new List<KeyValuePair<string, System.Windows.Media.Color>>()
        {
            new KeyValuePair<string, System.Windows.Media.Color>("Registration", System.Windows.Media.Colors.Blue),
            new KeyValuePair<string, System.Windows.Media.Color>("Basecalling", System.Windows.Media.Colors.CadetBlue),
            new KeyValuePair<string, System.Windows.Media.Color>("Neighbor", System.Windows.Media.Colors.BurlyWood),
            new KeyValuePair<string, System.Windows.Media.Color>("Color Matrix", System.Windows.Media.Colors.Chartreuse),
            new KeyValuePair<string, System.Windows.Media.Color>("Alignment", System.Windows.Media.Colors.Chocolate),
            new KeyValuePair<string, System.Windows.Media.Color>("BCL Writing", System.Windows.Media.Colors.Coral),
            new KeyValuePair<string, System.Windows.Media.Color>("Intensity Reading", System.Windows.Media.Colors.CornflowerBlue),
            new KeyValuePair<string, System.Windows.Media.Color>("Intensity Writing", System.Windows.Media.Colors.Crimson)
        };

        /// <summary>
        /// Every series starts enabled and every picker item checked, so the first draw includes
        /// all eight. The lane, subsection, swath and cycle boxes start with an empty option list,
        /// and Refresh refills them from the run data.
        /// </summary>
        public EventMetricsPanel()
        {
            InitializeComponent();
            PlotComboBox.ItemsSource=_colorSet.Select(item => new MultipleComboItem() { IsSelected = true, Value = item.Key }).ToList();
            EventTableControl.HeaderHeight = 75;
            EventTableControl.ITable = _eventMetricsTable;
            ComboBoxLogic.AddOptionsToComboBox(LaneComboBox, new object[0], true);
            ComboBoxLogic.AddOptionsToComboBox(SubsectionComboBox, new object[0], true);
            ComboBoxLogic.AddOptionsToComboBox(SwathComboBox, new object[0], true);
            ComboBoxLogic.AddOptionsToComboBox(SurfaceComboBox, Enum.GetNames(typeof(Surface)), true);
            ComboBoxLogic.AddOptionsToComboBox(CycleComboBox, new object[0], true);
            EventTypeComboBox.Visibility = Visibility.Visible;
            ComboBoxLogic.AddOptionsToComboBox(EventTypeComboBox, Enum.GetNames(typeof(EventType)), true);
            PictureBox.HorizontalAlignment = HorizontalAlignment.Center;
            PictureBox.VerticalAlignment = VerticalAlignment.Center;
            this._averageRegistrationPerCycleGraphPointSetEnabled = true;
            this._averageBasecallingPerCycleGraphPointSetEnabled = true;
            this._averageNeighborCorrectionPerCycleGraphPointSetEnabled = true;
            this._averageColorMatrixCorrectionPerCycleGraphPointSetEnabled = true;
            this._averageSequenceAlignmentPerCycleGraphPointSetEnabled = true;
            this._averageBclWritingPerCycleGraphPointSetEnabled = true;
            this._averageIntensityFileReadingPerCycleGraphPointSetEnabled = true;
            this._averageIntensityFileWritingPerCycleGraphPointSetEnabled = true;

            // Relies on the enabled flags set just above, because it creates point sets only for
            // enabled series.
            UpdatePtsSet();

            EventCyclePlotControl.SimplePlot.XLabel = "Cycle";
            EventCyclePlotControl.SimplePlot.YLabel = "Ms";

            EventAveragesPlotControl.SimplePlot.XLabel = "Event Type";
            EventAveragesPlotControl.SimplePlot.YLabel = "Ms";
        }

        /// <summary>
        /// Discards all eight point sets and creates new ones, bound to the per-cycle plot, only
        /// for series whose flag is true. A disabled series stays null, so FillOutGraphs adds no
        /// points to it. Each new set has LinkDots on, so a series is drawn as a connected line
        /// across cycles.
        /// </summary>
        private void UpdatePtsSet()
        {
            _averageRegistrationPerCycleGraphPointSet = null;
            _averageBasecallingPerCycleGraphPointSet = null;
            _averageNeighborCorrectionPerCycleGraphPointSet = null;
            _averageColorMatrixCorrectionPerCycleGraphPointSet = null;
            _averageSequenceAlignmentPerCycleGraphPointSet = null;
            _averageBclWritingPerCycleGraphPointSet = null;
            _averageIntensityFileReadingPerCycleGraphPointSet = null;
            _averageIntensityFileWritingPerCycleGraphPointSet = null;

            if (_averageRegistrationPerCycleGraphPointSetEnabled)
            {
                _averageRegistrationPerCycleGraphPointSet = new GraphPointSet(EventCyclePlotControl.SimplePlot,
                    System.Windows.Media.Colors.Blue)
                {LinkDots = true};
            }
            if (_averageBasecallingPerCycleGraphPointSetEnabled)
            {
                _averageBasecallingPerCycleGraphPointSet = new GraphPointSet(EventCyclePlotControl.SimplePlot,
                    System.Windows.Media.Colors.CadetBlue)
                {LinkDots = true};
            }
            if (_averageNeighborCorrectionPerCycleGraphPointSetEnabled)
            {
                _averageNeighborCorrectionPerCycleGraphPointSet = new GraphPointSet(EventCyclePlotControl.SimplePlot,
                    System.Windows.Media.Colors.BurlyWood)
                {LinkDots = true};
            }
            if (_averageColorMatrixCorrectionPerCycleGraphPointSetEnabled)
            {
                _averageColorMatrixCorrectionPerCycleGraphPointSet = new GraphPointSet(
                    EventCyclePlotControl.SimplePlot, System.Windows.Media.Colors.Chartreuse)
                {LinkDots = true};
            }
            if (_averageSequenceAlignmentPerCycleGraphPointSetEnabled)
            {
                _averageSequenceAlignmentPerCycleGraphPointSet = new GraphPointSet(
                    EventCyclePlotControl.SimplePlot, System.Windows.Media.Colors.Chocolate)
                {LinkDots = true};
            }
            if (_averageBclWritingPerCycleGraphPointSetEnabled)
            {
                _averageBclWritingPerCycleGraphPointSet = new GraphPointSet(EventCyclePlotControl.SimplePlot,
                    System.Windows.Media.Colors.Coral)
                {LinkDots = true};
            }
            if (_averageIntensityFileReadingPerCycleGraphPointSetEnabled)
            {
                _averageIntensityFileReadingPerCycleGraphPointSet = new GraphPointSet(
                    EventCyclePlotControl.SimplePlot, System.Windows.Media.Colors.CornflowerBlue)
                {LinkDots = true};
            }
            if (_averageIntensityFileWritingPerCycleGraphPointSetEnabled)
            {
                _averageIntensityFileWritingPerCycleGraphPointSet = new GraphPointSet(
                    EventCyclePlotControl.SimplePlot, System.Windows.Media.Colors.Crimson)
                {LinkDots = true};
            }

            // A new legend is built on every call from the full color list, so disabled series are
            // still listed in it, and the instance is not kept.
            new PlotLegend(EventCyclePlotControl.SimplePlot,
                _colorSet.ToDictionary(pair => pair.Key, pair => pair.Value));
        }

        /// <summary>
        /// Turns the combo box selections into a filter expression for the table control, then
        /// reruns the filter and repaints. Index 0 in each box means no constraint, and any higher
        /// index adds one clause; clauses are joined with AND and wrapped in brackets. Example:
        /// lane index 2 and cycle text "5", with everything else at 0, gives [("Lane" = 2) AND
        /// ("Cycle" = 5)].
        /// </summary>
        private void FilterTable()
        {
            using (var wait = new TempWaitCursor(this))
            {
                var laneNum = LaneComboBox.SelectedIndex;
                // Cycle is the only filter parsed from the option text, so the selected value must
                // be a string of digits or the cast or parse throws. -1 stands for no cycle
                // filter, which is why the later checks use >= 0 rather than > 0.
                var matchCycle = CycleComboBox.SelectedIndex > 0 ? int.Parse((string)CycleComboBox.SelectedValue) : -1;
                var surfaceNum = SurfaceComboBox.SelectedIndex;
                var subsectionNum = SubsectionComboBox.SelectedIndex;
                var swathNum = SwathComboBox.SelectedIndex;
                var matchTile = TileNumberComboBox.SelectedIndex;
                var eventType = EventTypeComboBox.SelectedIndex;

                // Cleared first so that putting every box back to index 0, or selecting only in
                // hidden boxes, drops the previous filter.
                EventTableControl.TableFilter.Text = "";
                if (laneNum > 0 || matchCycle >= 0 || surfaceNum > 0 || subsectionNum > 0 || swathNum > 0 ||
                    matchTile > 0 || eventType > 0)
                {
                    var filterString = new List<string>();
                    if (laneNum > 0)
                        filterString.Add("(\"Lane\" = " + laneNum + ")");
                    // Surface and swath filter by selected index, so the swath names Left, Middle
                    // and Right become 1, 2 and 3. A collapsed box adds no clause even if an index
                    // is still selected in it. Lane and cycle have no visibility check.
                    if (surfaceNum > 0 && SurfaceComboBox.Visibility == Visibility.Visible)
                        filterString.Add("(\"Surface\" = " + surfaceNum + ")");
                    // Section, tile and event clauses use the selected item's text rather than its
                    // index.
                    if (subsectionNum > 0 && SubsectionComboBox.Visibility == Visibility.Visible)
                        filterString.Add("(\"Section\" = " + SubsectionComboBox.SelectedItem + ")");
                    if (swathNum > 0 && SwathComboBox.Visibility == Visibility.Visible)
                        filterString.Add("(\"Swath\" = " + swathNum + ")");
                    if (matchCycle >= 0)
                        filterString.Add("(\"Cycle\" = " + matchCycle + ")");
                    if (matchTile > 0 && TileNumberComboBox.Visibility == Visibility.Visible)
                        filterString.Add("(\"Tile Number\" = " + TileNumberComboBox.SelectedItem + ")");
                    if (eventType > 0 && EventTypeComboBox.Visibility == Visibility.Visible)
                        filterString.Add("(\"Event\" = " + EventTypeComboBox.SelectedItem + ")");
                    // The count can be 0 when the only nonzero indices are in hidden boxes; the
                    // filter text then stays empty.
                    if (filterString.Count > 0)
                    {
                        var filterStringFinal = "[" + filterString[0];
                        for (var index = 1; index < filterString.Count; index++)
                        {
                            filterStringFinal += " AND " + filterString[index];
                        }
                        filterStringFinal += "]";
                        EventTableControl.TableFilter.Text = filterStringFinal;
                    }
                }
                // Runs whether or not a filter was built, so an emptied filter is also applied.
                EventTableControl.RunFilter();
                EventTableControl.Invalidate(true);
            }
        }

        /// <summary>
        /// Each call refilters the whole table from the current state of every filter box.
        /// </summary>
        private void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            FilterTable();
        }

        /// <summary>
        /// Rebuilds the panel from Globals.Flowcell.RunData: it resizes the filter options,
        /// reconstructs the table, reapplies the filter and redraws both plots. When RunData is
        /// null, lanes, cycles, tiles and sections get zero options, and the surface and swath
        /// boxes are hidden.
        /// </summary>
        public void Refresh()
        {
            SurfaceComboBox.Visibility = Globals.Flowcell.RunData != null && Globals.Flowcell.RunData.SupportsMultiSurface
                ? Visibility.Visible
                : Visibility.Collapsed;
            // The surface choice is reset to its first option, meaning no surface constraint, on
            // every refresh.
            SurfaceComboBox.SelectedIndex = 0;
            // Option counts come from the run data: lanes from LaneCount, cycles from TotalCycles
            // and, below, tiles from TileCount.
            ComboBoxLogic.AddOptionsToComboBox(LaneComboBox, Globals.Flowcell.RunData == null ? 0 : Globals.Flowcell.RunData.Run.Flowcell.LaneCount, true);
            EventTableControl.ClearSelected(false);
            ComboBoxLogic.AddOptionsToComboBox(CycleComboBox, Globals.Flowcell.RunData == null ? 0 : Globals.Flowcell.RunData.TotalCycles, true);

            // Swath selection is offered only when there is more than one swath. With one swath or
            // no run data, the box is hidden, its options are left as they were, and FilterTable
            // ignores it.
            if (Globals.Flowcell.RunData != null && Globals.Flowcell.RunData.Run.Flowcell.SwathCount > 1)
            {
                SwathComboBox.Visibility = Visibility.Visible;
                // Lines below setup the names for the Swath combo box.
                int swathCount = Globals.Flowcell.RunData.Run.Flowcell.SwathCount;
                string[] swathNames = new string[swathCount];
                // Two and three swaths get positional names. Any other count gets 1 to swathCount
                // as invariant-culture text; for example, four swaths give 1, 2, 3 and 4.
                switch (swathCount)
                {
                    case 2:
                        swathNames[0] = "Left";
                        swathNames[1] = "Right";
                        break;
                    case 3:
                        swathNames[0] = "Left";
                        swathNames[1] = "Middle";
                        swathNames[2] = "Right";
                        break;
                    default:
                        swathNames = Enumerable.Range(1, swathCount).Select(n => n.ToString(System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                        break;
                }
                ComboBoxLogic.AddOptionsToComboBox(SwathComboBox, swathNames, true);
            }

            else
            {
                SwathComboBox.Visibility = Visibility.Collapsed;
            }
            ComboBoxLogic.AddOptionsToComboBox(TileNumberComboBox,  Globals.Flowcell.RunData == null ? 0 : Globals.Flowcell.RunData.Run.Flowcell.TileCount, true);
            if (Globals.Flowcell.RunData != null)
            {
                int laneCount = Globals.Flowcell.RunData.Run.Flowcell.LaneCount;
                int sectionPerLane = Globals.Flowcell.RunData.Run.Flowcell.SectionPerLane;
                int lanePerSection = Globals.Flowcell.RunData.Run.Flowcell.LanePerSection;
                // Uses integer division. Eight lanes with 2 lanes per section and 4 sections per
                // lane give (8 / 2) * 4 = 16 sections, while 3 lanes give (3 / 2) * 4 = 4. A
                // LanePerSection of zero makes this throw DivideByZeroException.
                int sectionCount = (laneCount / lanePerSection) * sectionPerLane;
                ComboBoxLogic.AddOptionsToComboBox(SubsectionComboBox, sectionCount, true);
            }
            else
            {
                ComboBoxLogic.AddOptionsToComboBox(SubsectionComboBox, 0, true);
            }
            // The table must be rebuilt before FilterTable and FillOutGraphs, because both read
            // it; ITable is assigned again after the rebuild.
            _eventMetricsTable.ConstructTable(Globals.Flowcell.RunData);
            EventTableControl.ITable = _eventMetricsTable;
            FilterTable();
            FillOutGraphs();
            EventCyclePlotControl.InvalidateVisual();
            EventAverages.InvalidateVisual();
            InvalidateVisual();
        }

        /// <summary>
        /// Walks rows in the table control's display order and selects, focuses and scrolls to the
        /// first row whose lane, tile and cycle all match. If no row matches, nothing changes.
        /// </summary>
        internal void Select(int lane, int tile, int cycle)
        {
            foreach (var rowIndex in EventTableControl.DisplayRowOrder)
            {
                var entry = _eventMetricsTable.GetEntry(rowIndex);
                if (entry.Lane == lane && entry.Tile == tile && entry.Cycle == cycle)
                {
                    EventTableControl.Select();
                    EventTableControl.Focus();
                    EventTableControl.SelectAndShowRow(rowIndex);
                    return;
                }
            }
        }

        private void Plots_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Refills both plots from _eventMetricsTable. Point sets are cleared first so repeated
        /// calls do not stack points. Without run data or event data, the plots are rescaled and
        /// repainted, the box plot is emptied, and the method returns before reading any table
        /// values.
        /// </summary>
        private void FillOutGraphs()
        {
            if(_averageRegistrationPerCycleGraphPointSet!=null)
                _averageRegistrationPerCycleGraphPointSet.Clear();
            if(_averageBasecallingPerCycleGraphPointSet!=null)
                _averageBasecallingPerCycleGraphPointSet.Clear();
            if(_averageNeighborCorrectionPerCycleGraphPointSet!=null)
                _averageNeighborCorrectionPerCycleGraphPointSet.Clear();
            if(_averageColorMatrixCorrectionPerCycleGraphPointSet!=null)
                _averageColorMatrixCorrectionPerCycleGraphPointSet.Clear();
            if(_averageSequenceAlignmentPerCycleGraphPointSet!=null)
                _averageSequenceAlignmentPerCycleGraphPointSet.Clear();
            if(_averageBclWritingPerCycleGraphPointSet!=null)
                _averageBclWritingPerCycleGraphPointSet.Clear();
            if(_averageIntensityFileReadingPerCycleGraphPointSet!=null)
                _averageIntensityFileReadingPerCycleGraphPointSet.Clear();
            if(_averageIntensityFileWritingPerCycleGraphPointSet!=null)
                _averageIntensityFileWritingPerCycleGraphPointSet.Clear();
            if (Globals.Flowcell.RunData == null || !Globals.Flowcell.RunData.EventData.HasData)
            {
                EventAveragesPlotControl.SimplePlot.AutoScaleAxes();
                EventAveragesPlotControl.InvalidateVisual();
                EventAveragesPlotControl.SimplePlot.GraphObjects.Clear();
                EventCyclePlotControl.SimplePlot.AutoScaleAxes();
                EventCyclePlotControl.InvalidateVisual();
                return;
            }
            // The cycle count is taken from the basecalling averages, so every other per-cycle
            // list read here must hold at least that many values. X is the zero-based index rather
            // than the cycle number, so the first cycle plots at x = 0.
            for (var i = 0; i < _eventMetricsTable.AverageBasecallingPerCycle.Count; i++)
            {
                if (_averageRegistrationPerCycleGraphPointSet!=null)
                    _averageRegistrationPerCycleGraphPointSet.AddPoint(
                    new System.Windows.Point(i, _eventMetricsTable.AverageRegistrationPerCycle[i]), i);
                if (_averageBasecallingPerCycleGraphPointSet!=null)
                    _averageBasecallingPerCycleGraphPointSet.AddPoint(
                    new System.Windows.Point(i, _eventMetricsTable.AverageBasecallingPerCycle[i]), i);
                if (_averageNeighborCorrectionPerCycleGraphPointSet!=null)
                    _averageNeighborCorrectionPerCycleGraphPointSet.AddPoint(
                    new System.Windows.Point(i, _eventMetricsTable.AverageNeighborCorrectionPerCycleGraphPointSet[i]),
                    i);
                if (_averageColorMatrixCorrectionPerCycleGraphPointSet!=null)
                    _averageColorMatrixCorrectionPerCycleGraphPointSet.AddPoint(
                    new System.Windows.Point(i, _eventMetricsTable.AverageColorMatrixCorrectionPerCycleGraphPointSet[i]),
                    i);
                if (_averageSequenceAlignmentPerCycleGraphPointSet != null)
                    _averageSequenceAlignmentPerCycleGraphPointSet.AddPoint(
                    new System.Windows.Point(i, _eventMetricsTable.AverageSequenceAlignmentPerCycleGraphPointSet[i]), i);
                if (_averageBclWritingPerCycleGraphPointSet!=null)
                    _averageBclWritingPerCycleGraphPointSet.AddPoint(
                    new System.Windows.Point(i, _eventMetricsTable.AverageBclWritingPerCycleGraphPointSet[i]), i);
                if (_averageIntensityFileReadingPerCycleGraphPointSet!=null)
                    _averageIntensityFileReadingPerCycleGraphPointSet.AddPoint(
                    new System.Windows.Point(i, _eventMetricsTable.AverageIntensityFileReadingPerCycleGraphPointSet[i]),
                    i);
                if (_averageIntensityFileWritingPerCycleGraphPointSet!=null)
                    _averageIntensityFileWritingPerCycleGraphPointSet.AddPoint(
                    new System.Windows.Point(i, _eventMetricsTable.AverageIntensityFileWritingPerCycleGraphPointSet[i]),
                    i);
            }
            EventCyclePlotControl.SimplePlot.AutoScaleAxes();
            EventCyclePlotControl.InvalidateVisual();

            // Holds one candlestick per _colorSet entry, in the same order, with null for disabled
            // series. The loop below pairs candleSticks[i] with _colorSet[i], so both lists must
            // stay the same length.
            var candleSticks = new List<InterOp.Plot.Logic.Candlestick>()
            {
                this._averageRegistrationPerCycleGraphPointSetEnabled
                    ? _eventMetricsTable.CandleStickRegistration
                    : null,
                this._averageBasecallingPerCycleGraphPointSetEnabled
                    ? _eventMetricsTable.CandleStickBasecalling
                    : null,
                this._averageNeighborCorrectionPerCycleGraphPointSetEnabled
                    ? _eventMetricsTable.CandleStickNeighborCorrection
                    : null,
                this._averageColorMatrixCorrectionPerCycleGraphPointSetEnabled
                    ? _eventMetricsTable.CandleStickColorMatrixCorrection
                    : null,
                this._averageSequenceAlignmentPerCycleGraphPointSetEnabled
                    ? _eventMetricsTable.CandleStickSequenceAlignment
                    : null,
                this._averageBclWritingPerCycleGraphPointSetEnabled
                    ? _eventMetricsTable.CandleStickBclWriting
                    : null,
                this._averageIntensityFileReadingPerCycleGraphPointSetEnabled
                    ? _eventMetricsTable.CandleStickIntensityFileReading
                    : null,
                this._averageIntensityFileWritingPerCycleGraphPointSetEnabled
                    ? _eventMetricsTable.CandleStickIntensityFileWriting
                    : null
            };
            // Old box plots are removed before new ones are added, because each
            // SimpleBoxPlotObject is created without being stored.
            EventAveragesPlotControl.SimplePlot.GraphObjects.Clear();
            for (int i = 0; i < _colorSet.Count; i++)
            {
                var candleStick = candleSticks[i];

                if(candleStick !=null) 
                {
                    // Values are passed in this order: x position, maximum, 75th percentile,
                    // median, 25th percentile and minimum.
                    List<float> candleStickDataArray = new List<float>
                        {
                            candleStick.XValue,
                            candleStick.MaxValue,
                            candleStick.P75,
                            candleStick.P50,
                            candleStick.P25,
                            candleStick.MinValue
                        };
                    // DefaultIfEmpty makes an empty outlier list give 0 for both max and min,
                    // rather than Max and Min throwing on an empty sequence.
                    List<float> outliners= new List<float>
                        {
                            candleStick.Outliers.DefaultIfEmpty().Max(), 
                            candleStick.Outliers.DefaultIfEmpty().Min()
                        };
                    new SimpleBoxPlotObject(EventAveragesPlotControl.SimplePlot,
                        candleStickDataArray,
                        _colorSet[i].Key, 0, outliners,
                        _colorSet[i].Value, true);
                }
            }
            EventAveragesPlotControl.SimplePlot.AutoScaleAxes();
            EventAveragesPlotControl.InvalidateVisual();
        }

        /// <summary>
        /// The combo box change, check and uncheck handlers all lead to UpdatePlotSelection, which
        /// rereads every item rather than only the one that changed.
        /// </summary>
        private void PlotComboBoxChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdatePlotSelection();
        }

        private void PlotSelectionChecked(object sender, RoutedEventArgs e)
        {
            UpdatePlotSelection();
        }
        private void PlotSelectionUnChecked(object sender, RoutedEventArgs e)
        {
            UpdatePlotSelection();
        }

        /// <summary>
        /// A missing item, or an item of another type, counts as unchecked.
        /// </summary>
        private static bool GetChecked(MultipleComboItem comboItem)
        {
            return comboItem != null && comboItem.IsSelected;
        }
        
        /// <summary>
        /// Reads the eight picker items by position into the enabled flags, so the picker must hold
        /// at least eight items in _colorSet order or indexing throws. The per-cycle plot's objects
        /// are cleared before UpdatePtsSet creates fresh point sets for the enabled series. Refresh
        /// at the end rebuilds the table, fills both plots a second time and resets the surface
        /// choice.
        /// </summary>
        private void UpdatePlotSelection()
        {
            this._averageRegistrationPerCycleGraphPointSetEnabled = GetChecked(PlotComboBox.Items[0] as MultipleComboItem);
            this._averageBasecallingPerCycleGraphPointSetEnabled = GetChecked(PlotComboBox.Items[1] as MultipleComboItem);
            this._averageNeighborCorrectionPerCycleGraphPointSetEnabled = GetChecked(PlotComboBox.Items[2] as MultipleComboItem);
            this._averageColorMatrixCorrectionPerCycleGraphPointSetEnabled = GetChecked(PlotComboBox.Items[3] as MultipleComboItem);
            this._averageSequenceAlignmentPerCycleGraphPointSetEnabled = GetChecked(PlotComboBox.Items[4] as MultipleComboItem);
            this._averageBclWritingPerCycleGraphPointSetEnabled = GetChecked(PlotComboBox.Items[5] as MultipleComboItem);
            this._averageIntensityFileReadingPerCycleGraphPointSetEnabled = GetChecked(PlotComboBox.Items[6] as MultipleComboItem);
            this._averageIntensityFileWritingPerCycleGraphPointSetEnabled = GetChecked(PlotComboBox.Items[7] as MultipleComboItem);
            EventCyclePlotControl.SimplePlot.GraphObjects.Clear();
            UpdatePtsSet();
            FillOutGraphs();
            InvalidateVisual();
            Refresh();
        }
    }
}

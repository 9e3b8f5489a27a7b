/*
 * Connects option combo boxes to five plots of run metrics (a by-cycle chart, a by-lane chart, a
 * flowcell chart, a Q-score histogram and a Q-score heatmap) and reads the current run from
 * Globals.Flowcell.RunData. The constructor fills default choices. Refresh, called when a run is
 * opened, rebuilds the run-dependent choices and redraws every plot while the _updating flag is
 * set. Each Populate method turns the current selections into filter options on its plot and
 * refreshes it, and the selection handlers call them only while the panel is visible and no
 * Refresh is running. The EnableDisable methods show only the boxes that apply to the chosen
 * metric, and the maximize buttons switch the grid between showing all plots and showing one.
 */
#region

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using InterOp.Model;
using InterOp.Model.Enums;
using InterOp.Plot.Logic;
using InterOp.Logic;
using Ralnedex.InterOp;
using InterOp.Logic.Utils;

using System.Globalization;
#endregion

namespace VelocityAnalysisPanelWPF
{
    /// <summary>
    /// Interaction logic for AnalysisPanel.xaml
    /// </summary>
    public partial class AnalysisPanel : UserControl
    {
        /// <summary>
        /// True while one plot fills the grid; MaxButton_Click reads it to decide whether to
        /// restore all plots or maximize the clicked one, then flips it.
        /// </summary>
        private bool _maximized;
        /// <summary>
        /// Set for the whole of Refresh so the selection-changed handlers, which fire as boxes are
        /// refilled, do not redraw plots from half-rebuilt options; Refresh redraws each plot once
        /// at the end instead.
        /// </summary>
        private bool _updating = false;

        /// <summary>
        /// Cycle chosen for the flowcell chart as a 1-based number, so index 4 gives cycle 5. It
        /// returns 0 when nothing is selected, or when EnableDisableChartControls has hidden the
        /// box because the metric has no cycle or the run has one intensity cycle.
        /// </summary>
        public int SelectedCycle
        {
            get
            { 
                if (!ChartCycleComboBox.IsVisible) return 0;
                if (ChartCycleComboBox.SelectedIndex < 0) return 0;
                return ChartCycleComboBox.SelectedIndex + 1;   
            }
        }

        /// <summary>
        /// Creates the analysis panel
        /// </summary>
        public AnalysisPanel()
        {
            InitializeComponent();
          
            //initialize byCycle options only
            ComboBoxLogic.AddOptionsToComboBox(CycleValueComboBox, ByCycleValueOptions, false);
            // The lane list starts empty and is filled in Refresh once the run's lane count is
            // known.
            ComboBoxLogic.AddOptionsToComboBox(CycleLaneComboBox, new object[0], true);// all is default
            ComboBoxLogic.AddOptionsToComboBox(CycleSurfaceComboBox, Enum.GetNames(typeof (Surface)), true);
            ComboBoxLogic.AddOptionsToComboBox(CycleChannelComboBox, Enum.GetNames(typeof (Base)), false);
            ComboBoxLogic.AddOptionsToComboBox(CycleBaseComboBox, Enum.GetNames(typeof (Base)), false);
            // The by-cycle plot shows cycles 0 to 100 until a run's data is drawn.
            DataCycleControl.SetupXAxis(0, 100); // default view 100 cycles

            //initialize base graph options only
            ComboBoxLogic.AddOptionsToComboBox(ChartValueComboBox, FlowcellValueOptions, false);
            ComboBoxLogic.AddOptionsToComboBox(ChartSurfaceComboBox, Enum.GetNames(typeof(Surface)), true); // Default = total
            ComboBoxLogic.AddOptionsToComboBox(ChartChannelComboBox, Enum.GetNames(typeof(Base)), false);
            ComboBoxLogic.AddOptionsToComboBox(ChartBaseComboBox, Enum.GetNames(typeof(Base)), false);
            // The read boxes get one entry per read later, in SetRunParams.
            ComboBoxLogic.AddOptionsToComboBox(ChartReadComboBox, new object[0], true); // Default = first read
            ComboBoxLogic.AddOptionsToComboBox(ChartCycleComboBox, new[] {"1"}, false);
            
            //Intitialize Lane plot-------------------------------------------------------------
            DataLaneControl.SetupXAxis(0, 9-0.001f); // default view 8 lanes x.999 to make sure every lane is visible
            ComboBoxLogic.AddOptionsToComboBox(LaneValueComboBox, ByLaneValueOptions, false);
            ComboBoxLogic.AddOptionsToComboBox(LaneSurfaceComboBox, Enum.GetNames(typeof(Surface)), true); // Default = total
            ComboBoxLogic.AddOptionsToComboBox(LaneReadComboBox, new[] { "1" }, false);

            //Initialize QScore histogram--------------------------------------------------------
            QHistControl.SetupXAxis(0, 40); // default 40 Q bins
            ComboBoxLogic.AddOptionsToComboBox(QHistSurfaceComboBox, Enum.GetNames(typeof(Surface)), true);
            ComboBoxLogic.AddOptionsToComboBox(QHistLaneComboBox, new object[0], true);
            ComboBoxLogic.AddOptionsToComboBox(QHistReadComboBox, new object[0], true);
            ComboBoxLogic.AddOptionsToComboBox(QHistCycleComboBox, new object[0], true);
            // The histogram's metric is set once here; no selection on the panel changes it.
            QHistControl.MetricsType = MetricType.QScoreHistogram;

            //Initialize Qscore Heatmap --------------------------------------------------------
            QHeatmapControl.FontSize = 8;
            ComboBoxLogic.AddOptionsToComboBox(QHeatLaneComboBox, new object[0], true);
            ComboBoxLogic.AddOptionsToComboBox(QHeatSurfaceComboBox, Enum.GetNames(typeof(Surface)), true);
            QHeatmapControl.HeatMap.XLabel = "Cycle";
            QHeatmapControl.HeatMap.YLabel = "Q Score";
                       
        }

        // This is needed to clear plots for empty runs
        public void ClearPanel()
        {
            // Resets the status counts to zero and refreshes each plot with null run data. The
            // heatmap instead gets a single-cell array, so it still has an array to draw.
            ExtractedText.Text = "0";
            CalledText.Text = "0";
            ScoredText.Text = "0";

            DataCycleControl.RefreshCycle(null);
            DataLaneControl.RefreshLane(null);
            FlowcellControl.Refresh(null);
            QHistControl.Refresh(null);

            QHeatmapControl.HeatMap.SetData(new float[1, 1]);
            QHeatmapControl.Title = "";
        }

        /// <summary>
        /// Metric choices for the by-cycle box. PopulateCycleControl and EnableDisableCycleControls
        /// map the box's selected index back through this array, so the order here must match the
        /// order of the items in the box.
        /// </summary>
        private static readonly object[] ByCycleValueOptions = new object[]
        {
            MetricType.Intensity, 
            MetricType.ErrorRate, MetricType.PercentNoCalls,  MetricType.PercentIntensity0, 
            MetricType.PercentPfClusters, MetricType.PercentUniquenessEstimation,
            MetricType.FirstCycleIntensity,MetricType.QScoreHistogram,
            MetricType.QScoreMetric, MetricType.QScoreMetricBinned
        };
        /// <summary>
        /// The same list without its final QScoreMetricBinned entry, shown for runs with binned
        /// Q-scores. Only the last entry is dropped, so each index names the same metric in both
        /// lists; this lets the by-cycle code always index ByCycleValueOptions, whichever list the
        /// box shows.
        /// </summary>
        private static readonly object[] ByCycleValueOptionsBinned = new object[]
        {
            MetricType.Intensity, 
            MetricType.ErrorRate, MetricType.PercentNoCalls,  MetricType.PercentIntensity0, 
            MetricType.PercentPfClusters, MetricType.PercentUniquenessEstimation,
            MetricType.FirstCycleIntensity,MetricType.QScoreHistogram,
            MetricType.QScoreMetric
        };
        /// <summary>
        /// Choices for the lane box, indexed by PopulateLaneControl and EnableDisableLaneControls
        /// through LaneValueComboBox's selection.
        /// </summary>
        private static readonly object[] ByLaneValueOptions = new object[]
        {
            MetricType.Density, MetricType.Density_Pf,
            MetricType.PercentPf, MetricType.PhasingRate,
            MetricType.PrephasingRate,  
        };
        /// <summary>
        /// Flowcell chart choices: the by-cycle metrics followed by the by-lane ones plus the
        /// cluster counts, indexed by ChartValueComboBox's selection.
        /// </summary>
        private static readonly object[] FlowcellValueOptions = new object[]
        {
            MetricType.Intensity, 
            MetricType.ErrorRate, MetricType.PercentNoCalls,  MetricType.PercentIntensity0, 
            MetricType.PercentPfClusters, MetricType.PercentUniquenessEstimation,
            MetricType.FirstCycleIntensity,MetricType.QScoreHistogram,
            MetricType.QScoreMetric, MetricType.QScoreMetricBinned, 
            MetricType.Density, MetricType.ClusterCount, MetricType.Density_Pf,
            MetricType.ClusterCount_Pf,
            MetricType.PercentPf, MetricType.PhasingRate,
            MetricType.PrephasingRate
        };

        /// <summary>
        /// Initializes the run controls based on the run setup
        /// </summary>
        private void SetRunParams()
        {
            // A missing run counts as multi-surface, so the surface boxes stay visible before any
            // run is loaded.
            var isMultiSurface = Globals.Flowcell.RunData == null || Globals.Flowcell.RunData.SupportsMultiSurface;
            UpdateMultiSurfaceData(isMultiSurface);
            // Falls back to one read when there is no run. Only the histogram's read box gets the
            // extra first entry that PopulateQScoreHistogram treats as all reads; the other two
            // map index 0 to read 1.
            int reads = 1;
            if (Globals.Flowcell.RunData!=null)
                reads = Globals.Flowcell.RunData.Run.Reads.Count;
            ComboBoxLogic.AddOptionsToComboBox(LaneReadComboBox, reads, false);
            ComboBoxLogic.AddOptionsToComboBox(ChartReadComboBox, reads, false);
            ComboBoxLogic.AddOptionsToComboBox(QHistReadComboBox, reads, true);
        }

        private void PopulateCycleControl()
        {
            // Index 0 of the lane box is the no-filter entry, so any index n above it is lane n.
            if (CycleLaneComboBox.SelectedIndex > 0)
                DataCycleControl.FilterOptions.Lane = CycleLaneComboBox.SelectedIndex;
            else
                DataCycleControl.FilterOptions.Lane = null;


            // The fixed scale is kept only when the box is checked and the chosen metric equals
            // the plot's current MetricsType. This must run before the next assignment changes
            // MetricsType, so choosing a new metric always rescales.
            DataCycleControl.FixScale = CycleFixScale.IsChecked.Value && (MetricType)ByCycleValueOptions[CycleValueComboBox.SelectedIndex] == DataCycleControl.MetricsType;
            DataCycleControl.CumQScore = CycleCumQscoreCB.IsChecked.Value;
            DataCycleControl.MetricsType = (MetricType) ByCycleValueOptions[CycleValueComboBox.SelectedIndex];
            // Index 0 of the channel box is the no-filter entry, hence the minus one into the
            // run's image channel list. With no run, or a metric that has no channel, the channel
            // filter is cleared.
            if (Globals.Flowcell.RunData !=null && DataCycleControl.MetricsType.IsChannelMetric() && CycleChannelComboBox.SelectedIndex > 0 )
                DataCycleControl.FilterOptions.Channel = Globals.Flowcell.RunData.Run.Flowcell.ImageChannels[CycleChannelComboBox.SelectedIndex-1];
            else
                DataCycleControl.FilterOptions.Channel = null;

            // Base uses the same offset: base box index 2 gives (Base)1.
            if (DataCycleControl.MetricsType.IsBaseMetric() && CycleBaseComboBox.SelectedIndex > 0)
                DataCycleControl.FilterOptions.Base = (Base) (CycleBaseComboBox.SelectedIndex - 1);
            else
                DataCycleControl.FilterOptions.Base = null;

            // The surface box index is cast straight to Surface. An index that names no Surface
            // value, including -1 for no selection, leaves the surface unfiltered.
            if (Enum.IsDefined(typeof(Surface), CycleSurfaceComboBox.SelectedIndex))
                DataCycleControl.FilterOptions.Surface = (Surface)CycleSurfaceComboBox.SelectedIndex;
            else
                DataCycleControl.FilterOptions.Surface = null;
            DataCycleControl.RefreshCycle(Globals.Flowcell.RunData);
        }

        private void PopulateLaneControl()
        {
            // Builds the lane plot's filter from its boxes and redraws it; the read filter applies
            // only to read metrics.
            DataLaneControl.MetricsType = (MetricType) ByLaneValueOptions[LaneValueComboBox.SelectedIndex];
            if (Enum.IsDefined(typeof(Surface), LaneSurfaceComboBox.SelectedIndex))
                DataLaneControl.FilterOptions.Surface = (Surface)LaneSurfaceComboBox.SelectedIndex;
            else
                DataLaneControl.FilterOptions.Surface = null;
            if (DataLaneControl.MetricsType.IsReadMetric())
                DataLaneControl.FilterOptions.Read = LaneReadComboBox.SelectedIndex+1;
            else
                DataLaneControl.FilterOptions.Read = null;
            DataLaneControl.RefreshLane(Globals.Flowcell.RunData);
        }

        private void PopulateChartControl()
        {
            // Same fixed-scale rule as the by-cycle plot: the comparison uses the previous metric,
            // so this line must come before MetricsType is reassigned.
            FlowcellControl.FixScale = ChartFixScale.IsChecked.Value && (MetricType)FlowcellValueOptions[ChartValueComboBox.SelectedIndex] == FlowcellControl.MetricsType;
            FlowcellControl.MetricsType = (MetricType) FlowcellValueOptions[ChartValueComboBox.SelectedIndex];

            // A fresh filter is built on every call, so values set for an earlier metric cannot
            // carry over; read index 0 means read 1.
            FlowcellControl.FilterOptions = new FilterOptions
                {Read = ChartReadComboBox.SelectedIndex+1};

            if (Enum.IsDefined(typeof(Surface), ChartSurfaceComboBox.SelectedIndex))
                FlowcellControl.FilterOptions.Surface = (Surface)ChartSurfaceComboBox.SelectedIndex;
            else
                FlowcellControl.FilterOptions.Surface = null;

            // The chart channel box has no no-filter entry, so its index maps directly into the
            // run's image channels.
            if (Globals.Flowcell.RunData != null && FlowcellControl.MetricsType.IsChannelMetric() )
                FlowcellControl.FilterOptions.Channel = Globals.Flowcell.RunData.Run.Flowcell.ImageChannels[ChartChannelComboBox.SelectedIndex];
            else
                FlowcellControl.FilterOptions.Channel = null;

            // The chart base box likewise has no no-filter entry, so index 0 is (Base)0.
            if (FlowcellControl.MetricsType.IsBaseMetric())
                FlowcellControl.FilterOptions.Base = (Base)ChartBaseComboBox.SelectedIndex;
            else
                FlowcellControl.FilterOptions.Base = null;

            // Cycle index 0 is cycle 1, the same mapping SelectedCycle uses.
            if (FlowcellControl.MetricsType.IsCycleMetric())
                FlowcellControl.FilterOptions.Cycle = ChartCycleComboBox.SelectedIndex+1;
            else
                FlowcellControl.FilterOptions.Cycle = null;

            FlowcellControl.CumQScore = ChartCumQscoreCB.IsChecked.Value;
            FlowcellControl.Refresh(Globals.Flowcell.RunData);
        }

        private void PopulateQScoreHistogram()
        {
            if (Enum.IsDefined(typeof(Surface), QHistSurfaceComboBox.SelectedIndex))
                QHistControl.FilterOptions.Surface = (Surface)QHistSurfaceComboBox.SelectedIndex;
            else
                QHistControl.FilterOptions.Surface = null;
            // Index 0 is all reads here, so index n is read n without an offset.
            if (QHistReadComboBox.SelectedIndex > 0)
                QHistControl.FilterOptions.Read = QHistReadComboBox.SelectedIndex;
            else
                QHistControl.FilterOptions.Read = null;
            if (QHistLaneComboBox.SelectedIndex > 0)
                QHistControl.FilterOptions.Lane = QHistLaneComboBox.SelectedIndex;
            else
                QHistControl.FilterOptions.Lane = null;
            // The cycle list can hold a sub-range of cycles for one read (see
            // QHistOptions_ReadChanged), so the cycle is parsed from the selected text rather than
            // taken from the index; entry "102" gives cycle 102.
            if (QHistCycleComboBox.SelectedIndex > 0)
                QHistControl.FilterOptions.Cycle = int.Parse((string)QHistCycleComboBox.SelectedValue);
            else
                QHistControl.FilterOptions.Cycle = null;
            // Unlike the chart and cycle plots, the histogram's fixed scale follows the checkbox
            // alone, because its metric never changes.
            QHistControl.FixScale = QHistFixScale.IsChecked.Value;
            QHistControl.Refresh(Globals.Flowcell.RunData);
            
        }

        private void PopulateQScoreHeatmap()
        {
            // The heatmap gets a new filter on each call instead of keeping one on the control.
            FilterOptions filter = new FilterOptions();
            if (QHeatLaneComboBox.SelectedIndex > 0)
                filter.Lane = QHeatLaneComboBox.SelectedIndex;
            else filter.Lane = null;

            // Unlike the other surface boxes, index 0 here means no surface filter, and any
            // positive index is cast to Surface.
            if (QHeatSurfaceComboBox.SelectedIndex > 0)
                filter.Surface = (Surface)QHeatSurfaceComboBox.SelectedIndex;
            else
                filter.Surface = null;

            HeatmapData heatMapData = PlotDataQscoreHeatmap.GetPlotData(Globals.Flowcell.RunData, filter);
            // With no run, a single-cell array and an empty title are used in place of the
            // computed data.
            QHeatmapControl.HeatMap.SetData(Globals.Flowcell.RunData == null ? new float[1,1] :heatMapData.Data);
            QHeatmapControl.Title = Globals.Flowcell.RunData == null ?"": heatMapData.Title;
            // Requests a redraw so the new data and title appear.
            QHeatmapControl.InvalidateVisual();
        }

        /// <summary>
        /// Updates the text boxes for the Min-Max 
        /// </summary>
        /// <param name="textBlock">Text Block to Update</param>
        /// <param name="minValue">Min Value</param>
        /// <param name="maxValue">Max Value</param>
        public void UpdateStatusEntry(TextBlock textBlock, string minValue, string maxValue)
        {
            // The strings are compared by value: "50" and "52" give "50-52", and "50" with "50"
            // gives "50".
            if (minValue == maxValue)
                textBlock.Text = minValue.ToString(CultureInfo.InvariantCulture);
            else
                textBlock.Text = minValue.ToString(CultureInfo.InvariantCulture) + "-" +
                                 maxValue.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Refreshes the figures when a new run is opened
        /// </summary>
        public void Refresh()
        {
            // The finally block clears the flag even if a step throws; without it, every later
            // selection change would skip its redraw.
            _updating = true;
            try
            {
                // Runs before the plots are populated because PopulateCycleControl indexes through
                // the by-cycle selection that this step restores.
                RemoveMedianQscoreForBinnedData();
                
                //Initialize run parameters
                SetRunParams();

                // Without tile metrics the three counts read 0. Otherwise each count shows the
                // lowest and highest value across all tiles of the latest extracted, called or
                // Q-scored cycle.
                if (Globals.Flowcell.RunData == null || !Globals.Flowcell.RunData.TileMetricData.HasData)
                {
                    ExtractedText.Text = "0";
                    CalledText.Text = "0";
                    ScoredText.Text = "0";
                }
                else
                {
                    UpdateStatusEntry(ExtractedText,
                                  Globals.Flowcell.RunData.TileMetricData.AllMetrics.Min(m => m.LatestExtractedCycle).
                                      ToString(CultureInfo.InvariantCulture), Globals.Flowcell.RunData.TileMetricData.AllMetrics.Max(m => m.LatestExtractedCycle).
                                                                                  ToString(CultureInfo.InvariantCulture));
                    UpdateStatusEntry(CalledText,
                                      Globals.Flowcell.RunData.TileMetricData.AllMetrics.Min(m => m.LatestCalledCycle).ToString(CultureInfo.InvariantCulture), Globals.Flowcell.RunData.TileMetricData.AllMetrics.Max(m => m.LatestCalledCycle).
                                                                                                                                                 ToString(CultureInfo.InvariantCulture));
                    UpdateStatusEntry(ScoredText,
                                      Globals.Flowcell.RunData.TileMetricData.AllMetrics.Min(m => m.LatestQScoredCycle).ToString(CultureInfo.InvariantCulture), Globals.Flowcell.RunData.TileMetricData.AllMetrics.Max(m => m.LatestQScoredCycle).
                                                                                                                                                 ToString(CultureInfo.InvariantCulture));
                }
                // Lane names run from "1" to the run's lane count, or to 8 when there is no run.
                string[] laneOptions = Enumerable.Range(1, Globals.Flowcell.RunData == null ? 8 : Globals.Flowcell.RunData.Run.Flowcell.LaneCount).
                            Select(n => n.ToString()).ToArray();
                ComboBoxLogic.AddOptionsToComboBox(CycleLaneComboBox, laneOptions, true);
                ComboBoxLogic.AddOptionsToComboBox(QHistLaneComboBox, laneOptions, true);
                ComboBoxLogic.AddOptionsToComboBox(QHeatLaneComboBox, laneOptions, true);//update lane display

                // The chart channel box gets no all entry, but the by-cycle channel and base boxes
                // do; this matches the minus-one offsets in PopulateCycleControl and the direct
                // indexing in PopulateChartControl.
                ComboBoxLogic.AddOptionsToComboBox(ChartChannelComboBox, Globals.Flowcell.RunData == null ? Enum.GetNames(typeof(Base)) : Globals.Flowcell.RunData.Run.Flowcell.ImageChannels.ToArray(), false);
                ComboBoxLogic.AddOptionsToComboBox(CycleBaseComboBox, Enum.GetNames(typeof(Base)), true);
                ComboBoxLogic.AddOptionsToComboBox(CycleChannelComboBox, Globals.Flowcell.RunData == null ? Enum.GetNames(typeof(Base)) : Globals.Flowcell.RunData.Run.Flowcell.ImageChannels.ToArray(), true);

                // Cycle choices for the chart and the Q histogram are rebuilt before the plots are
                // drawn, so the plots use the first entry that the boxes then show.
                ComboBoxLogic.AddOptionsToComboBox(ChartCycleComboBox, Globals.Flowcell.RunData == null ? 1 : Globals.Flowcell.RunData.GetMaxCycle(MetricType.Intensity), false);

                // The histogram cycle list covers every cycle of histogram data, with an all entry
                // first.
                ComboBoxLogic.AddOptionsToComboBox(QHistCycleComboBox, Globals.Flowcell.RunData == null ? 1 : Globals.Flowcell.RunData.GetMaxCycle(MetricType.QScoreHistogram), true);

                // update plots
                PopulateChartControl();
                // Every plot is populated here while _updating is still set, because the handlers
                // will not redraw them.
                PopulateCycleControl(); 
                // Room is added past the last lane: 8 lanes give a LaneCount of 9.5.
                float laneCount = Globals.Flowcell.RunData == null ? 8 : Globals.Flowcell.RunData.Run.Flowcell.LaneCount;
                laneCount += 1.5F; // add extra space for graph
                PopulateLaneControl();
                PopulateQScoreHistogram();
                PopulateQScoreHeatmap();
                // LaneCount is assigned after PopulateLaneControl has run.
                DataLaneControl.LaneCount = laneCount;
                
            }
            finally
            {
                _updating = false;
            }
        }

        /// <summary>
        /// Switches the by-cycle list between the full and binned versions to match the run, then
        /// restores the earlier selection when it still exists.
        /// </summary>
        private void RemoveMedianQscoreForBinnedData()
        {
            int cycleIndex = CycleValueComboBox.SelectedIndex; // store this because adding the array will reset the index
            // The full list is rebuilt only when the item count differs from it, which is the case
            // when the binned list was showing; an unbinned run that already has the full list
            // keeps its items.
            if (Globals.Flowcell.RunData != null && Globals.Flowcell.RunData.QscoreData.IsBinned)
            {
                ComboBoxLogic.AddOptionsToComboBox(CycleValueComboBox, ByCycleValueOptionsBinned, false);
            }
            else if (CycleValueComboBox.Items.Count != ByCycleValueOptions.Length)
            {
                ComboBoxLogic.AddOptionsToComboBox(CycleValueComboBox, ByCycleValueOptions, false);
            }

            // Index 9 (QScoreMetricBinned) is out of range once a binned run brings a nine-item
            // list, so the selection falls back to index 0.
            if (cycleIndex >= 0 && cycleIndex < CycleValueComboBox.Items.Count)
                CycleValueComboBox.SelectedIndex = cycleIndex;
            else
                CycleValueComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Hides the by-cycle base and channel boxes, then shows each one the selected metric uses.
        /// The cumulative Q-score checkbox is shown only for QScoreHistogram and QScoreMetric.
        /// </summary>
        private void EnableDisableCycleControls()
        {
            CycleBaseComboBox.Visibility = Visibility.Hidden;
            CycleChannelComboBox.Visibility = Visibility.Hidden;
            if (CycleValueComboBox.SelectedIndex < 0)
                return;
            MetricType type = (MetricType)ByCycleValueOptions[CycleValueComboBox.SelectedIndex];
            if (type.IsBaseMetric())
                CycleBaseComboBox.Visibility = Visibility.Visible;
            if (type.IsChannelMetric())
                CycleChannelComboBox.Visibility = Visibility.Visible;
            if (type == MetricType.QScoreHistogram || type == MetricType.QScoreMetric)
            {
                CycleCumQscoreText.Visibility = Visibility.Visible;
                CycleCumQscoreCB.Visibility = Visibility.Visible;
            }
            else
            {
                CycleCumQscoreText.Visibility = Visibility.Hidden;
                CycleCumQscoreCB.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// All four option boxes start hidden. The cycle box appears only when intensity data has
        /// more than one cycle, and the read box only when the run has more than one read.
        /// PopulateChartControl still reads the hidden boxes, which then give read 1 and cycle 1.
        /// </summary>
        private void EnableDisableChartControls()
        {
            ChartCycleComboBox.Visibility = Visibility.Hidden;
            ChartReadComboBox.Visibility = Visibility.Hidden;
            ChartBaseComboBox.Visibility = Visibility.Hidden;
            ChartChannelComboBox.Visibility = Visibility.Hidden;
            if (ChartValueComboBox.SelectedIndex < 0)
                return;
            MetricType type = (MetricType) FlowcellValueOptions[ChartValueComboBox.SelectedIndex];
            if (type.IsChannelMetric())
                ChartChannelComboBox.Visibility = Visibility.Visible;
            if (type.IsBaseMetric())
                ChartBaseComboBox.Visibility = Visibility.Visible;
            if (type.IsCycleMetric() && Globals.Flowcell.RunData != null && Globals.Flowcell.RunData.GetMaxCycle(MetricType.Intensity) > 1)
                ChartCycleComboBox.Visibility = Visibility.Visible;
            if (type.IsReadMetric() && Globals.Flowcell.RunData != null && Globals.Flowcell.RunData.Run.Reads.Count > 1)
                ChartReadComboBox.Visibility = Visibility.Visible;
            if (type == MetricType.QScoreHistogram || type == MetricType.QScoreMetric)
            {
                ChartCumQscoreText.Visibility = Visibility.Visible;
                ChartCumQscoreCB.Visibility = Visibility.Visible;
            }else
            {
                ChartCumQscoreText.Visibility = Visibility.Hidden;
                ChartCumQscoreCB.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Shows the lane read box only for read metrics on runs with more than one read.
        /// </summary>
        private void EnableDisableLaneControls()
        {
            LaneReadComboBox.Visibility = Visibility.Hidden;

            if (LaneValueComboBox.SelectedIndex < 0)
                return;
            MetricType type = (MetricType)ByLaneValueOptions[LaneValueComboBox.SelectedIndex];
            if (type.IsReadMetric() && Globals.Flowcell.RunData != null && Globals.Flowcell.RunData.Run.Reads.Count > 1)
                LaneReadComboBox.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Respond to graphing option selection change by updating figure
        /// </summary>
        /// <param name="sender">Not used</param>
        /// <param name="e">Not used</param>
        private void ChartType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The visibility update runs even during Refresh, so the boxes match the new metric;
            // only the redraw waits for the panel to be visible and not updating.
            EnableDisableChartControls();
            if (IsVisible && !_updating)
                PopulateChartControl();
        }

        /// <summary>
        /// Respond to cycle plot option selection change by updating figure
        /// </summary>
        /// <param name="sender">Not used</param>
        /// <param name="e">Not used</param>
        private void CyclePlotInputs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EnableDisableCycleControls();
            if (IsVisible && !_updating)
                PopulateCycleControl();
        }

        private void LanePlotInputs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EnableDisableLaneControls();
            if (IsVisible&& !_updating)
                PopulateLaneControl();
        }

        private void Panel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }


        private void QHeatOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsVisible && !_updating)
                PopulateQScoreHeatmap();
        }

        private void QHistOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsVisible && !_updating)
                PopulateQScoreHistogram();
        }

        /// <summary>
        /// Rebuilds the histogram's cycle list for the chosen read, then redraws. With no run or
        /// all reads chosen, the list covers all cycles; otherwise it lists that read's cycles,
        /// clipped to the cycles that have data.
        /// </summary>
        private void QHistOptions_ReadChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Globals.Flowcell.RunData == null)
            {
                ComboBoxLogic.AddOptionsToComboBox(QHistCycleComboBox, 1, true);
            }
            else if (QHistReadComboBox.SelectedIndex <= 0)
                ComboBoxLogic.AddOptionsToComboBox(QHistCycleComboBox, Globals.Flowcell.RunData.GetMaxCycle(MetricType.QScoreHistogram), true);
            else
            {
                int totalCycle = Globals.Flowcell.RunData.GetMaxCycle(MetricType.QScoreHistogram);
                // Example: read 2 with FirstCycle 102 and TotalCycles 100, and data up to cycle
                // 150. This gives start 102 and count min(100, 49) = 49, so cycles 102 to 150 are
                // listed. If data ends at cycle 80, start becomes 80 and count becomes 1, so only
                // "80" is listed.
                int start = Math.Min(Globals.Flowcell.RunData.Run.Reads[QHistReadComboBox.SelectedIndex - 1].FirstCycle, totalCycle);
                int count = Math.Min(Globals.Flowcell.RunData.Run.Reads[QHistReadComboBox.SelectedIndex - 1].TotalCycles, Math.Max(0, totalCycle - start + 1));
                string[] values =
                    Enumerable.Range(start, count).
                        Select(n => n.ToString(CultureInfo.InvariantCulture)).ToArray();
                ComboBoxLogic.AddOptionsToComboBox(QHistCycleComboBox, values, true);
            }

            // Hands off to the normal selection handler, so the redraw follows the same visible
            // and not-updating rule.
            QHistOptions_SelectionChanged(sender, e);
        }

        /// <summary>
        /// Resize window when user clicks on the resize button
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">not used</param>
        private void MaxButton_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's own grid cell decides which plot is enlarged, so each maximize
            // button must share its plot's row and column.
            UIElement button = sender as UIElement;
            if (_maximized)
            {
                HidePlots(false);
                _maximized = false;
                Button instance = button as Button;
                // The button's style alternates between DashboardDetailsButton when all plots are
                // shown and DashboardDetailsButtonReverse while one is maximized.
                if (instance != null) instance.Style = FindResource("DashboardDetailsButton") as Style;
            }
            else
            {
                HidePlots(true);
                Button instance = button as Button;
                if (instance != null) instance.Style = FindResource("DashboardDetailsButtonReverse") as Style;
                // HidePlots(true) must run first: it hides every child and sets every row and
                // column to Auto, and ShowPlot then reopens just one cell.
                ShowPlot(Grid.GetRow(button), Grid.GetColumn(button));
                _maximized = true;
            }
        }

        /// <summary>
        /// Hide or Show the plots
        /// </summary>
        /// <param name="hide">True if all plots should be hidden</param>
        private void HidePlots(bool hide)
        {
            // Auto-sized rows and columns make the hidden children take no space. Row 0's minimum
            // height is dropped as well, since it would otherwise keep that row open.
            if (hide)
            {
                FlowcellGroupBox.Visibility = Visibility.Hidden;

                foreach (UIElement child in ExpandableGrid.Children)
                    child.Visibility = Visibility.Hidden;
                foreach (RowDefinition def in ExpandableGrid.RowDefinitions)
                    def.Height = new GridLength(0, GridUnitType.Auto);
                ExpandableGrid.RowDefinitions[0].MinHeight = 0;
                foreach (ColumnDefinition def in ExpandableGrid.ColumnDefinitions)
                    def.Width = new GridLength(0, GridUnitType.Auto);
            }
            else
            {
                FlowcellGroupBox.Visibility = Visibility.Visible;
                foreach (UIElement child in ExpandableGrid.Children)
                    child.Visibility = Visibility.Visible;
                foreach (RowDefinition def in ExpandableGrid.RowDefinitions)
                    def.Height = new GridLength(1, GridUnitType.Star);
                // Restores the 330 minimum height on row 0 along with even star sizing for every
                // row and column.
                ExpandableGrid.RowDefinitions[0].MinHeight = 330;
                foreach (ColumnDefinition def in ExpandableGrid.ColumnDefinitions)
                    def.Width = new GridLength(1, GridUnitType.Star);
            }
        }

        /// <summary>
        /// Show Plot at the specific row index and column index
        /// </summary>
        /// <param name="rowIndex">Plot Row Index</param>
        /// <param name="columnIndex">Plot Column Index</param>
        private void ShowPlot(int rowIndex, int columnIndex)
        {
            // Only children placed in the given cell are shown, and only that row and column
            // become star-sized. The rest keep the Auto sizes that HidePlots set, which collapses
            // them.
            foreach (UIElement child in ExpandableGrid.Children)
            {
                if (Grid.GetRow(child) == rowIndex && Grid.GetColumn(child) == columnIndex)
                    child.Visibility = Visibility.Visible;
            }
            ExpandableGrid.RowDefinitions[rowIndex].Height = new GridLength(1, GridUnitType.Star);
            ExpandableGrid.ColumnDefinitions[columnIndex].Width = new GridLength(1, GridUnitType.Star);
        }

        /// <summary>
        /// Updates the surface options with multi surface data
        /// </summary>
        /// <param name="isMultiSurface"></param>
        private void UpdateMultiSurfaceData(bool isMultiSurface)
        {
            // Collapsed rather than Hidden, so single-surface runs also give up the space these
            // boxes would take.
            var visibility = isMultiSurface ? Visibility.Visible : Visibility.Collapsed;
            CycleSurfaceComboBox.Visibility = visibility;
            QHistSurfaceComboBox.Visibility = visibility;
            LaneSurfaceComboBox.Visibility = visibility;
            QHeatSurfaceComboBox.Visibility = visibility;
            ChartSurfaceComboBox.Visibility = visibility;
        }

        /// <summary>
        /// Redraws the chart when the cumulative Q-score box changes, under the same visible and
        /// not-updating rule as the selection handlers.
        /// </summary>
        private void ChartCumQscoreCB_Checked(object sender, RoutedEventArgs e)
        {
            if (IsVisible && !_updating)
                PopulateChartControl();
        }
        /// <summary>
        /// Same rule for the by-cycle plot's cumulative Q-score box.
        /// </summary>
        private void CycleCumQscoreCB_Checked(object sender, RoutedEventArgs e)
        {
            if (IsVisible && !_updating)
                PopulateCycleControl();
        }

        
    }
}

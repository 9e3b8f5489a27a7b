/*
 * Shows subtile metrics of the run held in Globals.Flowcell.RunData in two ways: a chart with one
 * grid per tile (SubtileControl) plus an enlarged single-tile view, and a pair of aggregate plots
 * (AggregatePlotControlX and AggregatePlotControlY). Refresh rebuilds the metric choices from the
 * grid data the run actually has, refills every filter combo box, and then calls
 * PopulateChartControl and PopulateAggregateControl. The selection handlers first show or hide the
 * filters that apply to the chosen metric, and they replot only while the panel is visible.
 * FlowcellValueOptions is shared state: both value combo boxes map their SelectedIndex into it, so
 * it must stay in the same order as their items.
 */
namespace VelocityAnalysisPanelWPF
{
    using System.Collections.Generic;
    using System.Globalization;
    using InterOp.Logic.Utils;
    using InterOp.Model.Enums;
    using InterOp.Model.Metrics;
    using InterOp.Plot.Logic;
    using Ralnedex.InterOp.UI.WPF;
    using System;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for SubtilePanel.xaml
    /// </summary>
    public partial class SubtilePanel
    {
        /// <summary>
        /// Gets the selected cycle
        /// </summary>
        public int SelectedCycle
        {
            // Returns 0 when the cycle box is hidden or when its first entry or nothing is
            // selected; otherwise it parses the selected text, so choosing "25" gives 25.
            get { return !ChartCycleComboBox.IsVisible ? 0 :  (ChartCycleComboBox.SelectedIndex <= 0 ? 0 : int.Parse(ChartCycleComboBox.SelectedValue.ToString())); }
        }
        /// <summary>
        /// Zoom into a particular grid
        /// </summary>
        /// <param name="data">grid data</param>
        /// <param name="lowVal">low range for zoom plot</param>
        /// <param name="highVal">high range for zoom plot</param>
        /// <param name="displayTitle">display title for zoom plot</param>
        /// <param name="lane">lane number</param>
        /// <param name="displayTile">display tile</param>
        void ZoomToTile(float[][] data, float lowVal, float highVal, string displayTitle, int lane, string displayTile)
        {
            // With no tile name there is nothing to label, so the zoom view keeps whatever it
            // showed before.
            if(displayTile == null)
                return;
            // The grid is sized from the number of rows and the length of the first row, so data
            // must hold at least one row; the given lane is the only lane.
            var flowcellData = new FlowcellData(1, 1, 1, data.Length, data[0].Length, new[] { lane });
            for (var n = 0; n < data.Length; ++n)
            {
                // Each cell is added at row n and column m under the given tile, so a 2 by 3 grid
                // adds six values.
                for (var m = 0; m < data[n].Length; ++m)
                    flowcellData.AddData(1, 1, n, m, displayTile, data[n][m]);
            }
            flowcellData.Title = displayTitle;
            flowcellData.Subtitle = string.Format("Lane {0} Tile {1}", lane, displayTile);
            SubtileZoomControl.FlowCellChart.AddData(flowcellData);
            // The colour scale comes from the caller's range and not from this grid's own values.
            SubtileZoomControl.FlowCellChart.SetScale(lowVal, highVal);
            SubtileZoomControl.FlowCellChart.Colors = new []{Colors.Blue,Colors.Cyan, Colors.Yellow,Colors.Orange};
            // Redraws the zoom control so the new data appears.
            SubtileZoomControl.InvalidateVisual();
        }

        /// <summary>
        /// PF metrics offered by Refresh only when the run has PF grid data.
        /// </summary>
        readonly object[] SubtilePfValueOptions =
        { 
             MetricType.PercentPfByTile,  MetricType.PercentPfByLane,
             MetricType.PercentPfByLaneByTile, MetricType.PercentPfBySurface,
             MetricType.PercentPfBySurfaceByTile
        };
        /// <summary>
        /// FWHM metric offered by Refresh only when the run has FWHM grid data.
        /// </summary>
        readonly object[] SubtileFwhmValueOptions = { MetricType.FWHMByTile };
        /// <summary>
        /// Not readonly because Refresh replaces it. Until then it lists all six metrics, so the
        /// value boxes have choices before a run is loaded. A value box's SelectedIndex is used
        /// directly as an index into this array.
        /// </summary>
        object[] FlowcellValueOptions =
        {
            MetricType.PercentPfByTile, MetricType.PercentPfByLane, 
            MetricType.PercentPfByLaneByTile, MetricType.PercentPfBySurface, 
            MetricType.PercentPfBySurfaceByTile, MetricType.FWHMByTile
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="SubtilePanel"/> class.
        /// </summary>
        public SubtilePanel()
        {
            InitializeComponent();
            
            // Removes any items present before the boxes are filled below.
            ChartSurfaceComboBox.Items.Clear();
            ChartCycleComboBox.Items.Clear();
            ChartChannelComboBox.Items.Clear();
            // The value boxes are filled with false and are read from index 0. The filter boxes
            // are filled with true, and the code treats their index 0 as "no filter".
            ComboBoxLogic.AddOptionsToComboBox(ChartValueComboBox, FlowcellValueOptions, false);
            ComboBoxLogic.AddOptionsToComboBox(ChartSurfaceComboBox, Enum.GetNames(typeof(Surface)), true);
            // A placeholder single cycle until Refresh supplies the run's real cycles.
            ComboBoxLogic.AddOptionsToComboBox(ChartCycleComboBox, new object[]{"1"}, true);
            ComboBoxLogic.AddOptionsToComboBox(ChartChannelComboBox, Enum.GetNames(typeof(Base)), true);

            ComboBoxLogic.AddOptionsToComboBox(ValueComboBox, FlowcellValueOptions, false);
            ComboBoxLogic.AddOptionsToComboBox(SurfaceComboBox, Enum.GetNames(typeof(Surface)), true);
            ComboBoxLogic.AddOptionsToComboBox(CycleComboBox, new object[] { "1" }, true);
            // The subtile chart calls ZoomToTile to show one tile enlarged.
            SubtileControl.ZoomHandler = ZoomToTile;
        }

        /// <summary>
        /// Event handler for changes in the plot panel input combo boxes
        /// </summary>
        /// <param name="sender">Sender of the event</param>
        /// <param name="e">Event arguments</param>
        private void PlotInputs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Visibility is updated before plotting so that the cycle and channel boxes match the
            // chosen metric.
            EnableDisableAggregateControl();
            // While the panel is hidden a selection only changes visibility; the plot is not
            // rebuilt until a later selection or a call to Refresh.
            if (this.IsVisible)
                PopulateAggregateControl();
        }

        /// <summary>
        /// Populate aggregate plot control
        /// </summary>
        private void PopulateAggregateControl()
        {
            // Rejects -1 (nothing selected) and any index left over after Refresh has shortened
            // FlowcellValueOptions.
            if (ValueComboBox.SelectedIndex >= FlowcellValueOptions.Length || ValueComboBox.SelectedIndex < 0)
                return;
            // Index 0 means all lanes, so the index itself is the lane number: index 2 filters to
            // lane 2.
            if (LaneComboBox.SelectedIndex > 0)
                AggregatePlotControlX.FilterOptions.Lane = LaneComboBox.SelectedIndex;
            else
                AggregatePlotControlX.FilterOptions.Lane = null;

            // Maps the chosen item back to its metric through the same array that filled the box.
            AggregatePlotControlX.MetricsType = (MetricType)FlowcellValueOptions[ValueComboBox.SelectedIndex];

            // Unlike the other filters, the surface index is cast straight to Surface. Any index
            // that is not a defined Surface value, such as -1, clears the filter.
            if (Enum.IsDefined(typeof(Surface), SurfaceComboBox.SelectedIndex))
                AggregatePlotControlX.FilterOptions.Surface = (Surface)SurfaceComboBox.SelectedIndex;
            else
                AggregatePlotControlX.FilterOptions.Surface = null;
            
            // Swath, section and tile follow the lane scheme: index 0 means no filter, and any
            // other index is the number used.
            if (SwathComboBox.SelectedIndex > 0)
                AggregatePlotControlX.FilterOptions.Swath = SwathComboBox.SelectedIndex;
            else
                AggregatePlotControlX.FilterOptions.Swath = null;

            if (SectionComboBox.SelectedIndex > 0)
                AggregatePlotControlX.FilterOptions.Section = SectionComboBox.SelectedIndex;
            else
                AggregatePlotControlX.FilterOptions.Section = null;

            if (TileComboBox.SelectedIndex > 0)
                AggregatePlotControlX.FilterOptions.TileNumber = TileComboBox.SelectedIndex;
            else
                AggregatePlotControlX.FilterOptions.TileNumber = null;

            // Channel and cycle filters apply only to FWHM metrics; for every other metric they
            // are cleared so older values do not carry over.
            if (AggregatePlotControlX.MetricsType.IsFwhmGridMetric())
            {
                // Index 0 is "all", so index 1 selects the first image channel of the run.
                if (ChannelComboBox.SelectedIndex > 0)
                    AggregatePlotControlX.FilterOptions.Channel = Globals.Flowcell.RunData.Run.Flowcell.ImageChannels[ChannelComboBox.SelectedIndex - 1];
                else
                    AggregatePlotControlX.FilterOptions.Channel = null;
                // The cycle number is parsed from the item text and not taken from the index,
                // because the list holds the run's actual cycles.
                if (CycleComboBox.SelectedIndex > 0)
                    AggregatePlotControlX.FilterOptions.Cycle = int.Parse(CycleComboBox.SelectedItem.ToString());
                else
                    AggregatePlotControlX.FilterOptions.Cycle = null;
            }
            else
            {
                AggregatePlotControlX.FilterOptions.Channel = null;
                AggregatePlotControlX.FilterOptions.Cycle = null;
            }
            // If the metric is neither PF nor FWHM, null is passed to both plots.
            PlotData plotData = null;
            if (AggregatePlotControlX.MetricsType.IsPfGridMetric())
                plotData = PlotDataPf.GetPlotData(Globals.Flowcell.RunData, AggregatePlotControlX.MetricsType.ToString(),
                                                  AggregatePlotControlX.FilterOptions);
            if (AggregatePlotControlX.MetricsType.IsFwhmGridMetric())
                plotData = PlotDataFwhm.GetPlotData(Globals.Flowcell.RunData, AggregatePlotControlX.MetricsType.ToString(),
                                                    AggregatePlotControlX.FilterOptions);
            // The same data goes to both plots, with 0 for the X control and 1 for the Y control.
            AggregatePlotControlX.RefreshPf(plotData, 0);
            AggregatePlotControlY.RefreshPf(plotData, 1);

        }

        /// <summary>
        /// Populate chart control
        /// </summary>
        private void PopulateChartControl()
        {
            // Returns before a run is loaded or when the chart value index is out of range.
            if (Globals.Flowcell.RunData == null || ChartValueComboBox.SelectedIndex >= FlowcellValueOptions.Length || ChartValueComboBox.SelectedIndex < 0)
                return;
            // Evaluated before MetricsType is overwritten, so it compares against the previous
            // metric. A fixed scale is kept only when the box is ticked and the metric is
            // unchanged; switching metric always frees the scale.
            SubtileControl.FixScale = ChartFixScale.IsChecked.Value && ((MetricType)FlowcellValueOptions[ChartValueComboBox.SelectedIndex] == SubtileControl.MetricsType);
            SubtileControl.MetricsType = (MetricType)FlowcellValueOptions[ChartValueComboBox.SelectedIndex];

            // Stops when the run lacks the grid data that the chosen metric needs.
            if (SubtileControl.MetricsType.IsPfGridMetric() && !Globals.Flowcell.RunData.PfGridData.HasData)
                return;
            if (SubtileControl.MetricsType.IsFwhmGridMetric() && !Globals.Flowcell.RunData.FwhmGridData.HasData)
                return;

            // The zoom view takes its grid size from the PF bins or the FWHM grids, to match the
            // metric that ZoomToTile will receive.
            if(SubtileControl.MetricsType.IsPfGridMetric())
                SubtileZoomControl.FlowCellChart.SetLayout(1, 1, (int)Globals.Flowcell.RunData.PfGridData.NumBinsX, (int)Globals.Flowcell.RunData.PfGridData.NumBinsY);
            if(SubtileControl.MetricsType.IsFwhmGridMetric())
                SubtileZoomControl.FlowCellChart.SetLayout(1, 1, (int)Globals.Flowcell.RunData.FwhmGridData.NumberOfGridsX, (int)Globals.Flowcell.RunData.FwhmGridData.NumberOfGridsY);
            SubtileZoomControl.FlowCellChart.NumLanes = 1;

            // A new FilterOptions each time, so filters from an earlier metric never remain.
            SubtileControl.FilterOptions = new FilterOptions();
            // This overrides the surface visibility set by EnableDisableChartControls: the box is
            // shown only for runs with more than one surface.
            if (Globals.Flowcell.RunData.SupportsMultiSurface)
                ChartSurfaceComboBox.Visibility = Visibility.Visible;
            else
                ChartSurfaceComboBox.Visibility = Visibility.Collapsed;
            // Surface filtering applies only when the box is shown and its index is a defined
            // Surface value.
            if (ChartSurfaceComboBox.IsVisible && Enum.IsDefined(typeof (Surface), ChartSurfaceComboBox.SelectedIndex))
                SubtileControl.FilterOptions.Surface = (Surface)ChartSurfaceComboBox.SelectedIndex;

            if (SubtileControl.MetricsType.IsFwhmGridMetric())
            {
                // Same channel and cycle rules as in PopulateAggregateControl, but read from the
                // chart's own boxes.
                if (ChartChannelComboBox.SelectedIndex > 0)
                    SubtileControl.FilterOptions.Channel = Globals.Flowcell.RunData.Run.Flowcell.ImageChannels[ChartChannelComboBox.SelectedIndex - 1];
                else
                    SubtileControl.FilterOptions.Channel = null;
                if (ChartCycleComboBox.SelectedIndex > 0)
                    SubtileControl.FilterOptions.Cycle = int.Parse(ChartCycleComboBox.SelectedValue.ToString());
                else
                    SubtileControl.FilterOptions.Cycle = null;
            }
            else
            {
                SubtileControl.FilterOptions.Channel = null;
                SubtileControl.FilterOptions.Cycle = null;
            }

            SubtileControl.Refresh(Globals.Flowcell.RunData);
        }


        /// <summary>
        /// Repopulate all the subtile graphs
        /// </summary>
        public void Refresh()
        {
            // PF data adds five choices and FWHM data adds one. Without either, or with no run
            // loaded, the list is empty and both populate methods return early.
            var valueOptions = new List<object>();
            if (Globals.Flowcell.RunData != null && Globals.Flowcell.RunData.PfGridData.HasData)
                valueOptions.AddRange(SubtilePfValueOptions);
            if (Globals.Flowcell.RunData != null && Globals.Flowcell.RunData.FwhmGridData.HasData)
                valueOptions.AddRange(SubtileFwhmValueOptions);
            // Both value boxes are refilled from this new array, which keeps their indexes aligned
            // with it.
            FlowcellValueOptions = valueOptions.ToArray();
            ComboBoxLogic.AddOptionsToComboBox(ValueComboBox, FlowcellValueOptions, false);
            ComboBoxLogic.AddOptionsToComboBox(ChartValueComboBox, FlowcellValueOptions, false);
            // Cycle choices come only from the FWHM grid data; with no run the list is empty.
            var allcycles = Globals.Flowcell.RunData == null ? new string[0] :
                Globals.Flowcell.RunData.FwhmGridData.GetAllCycles().Select(n => n.ToString()).ToArray();
            ComboBoxLogic.AddOptionsToComboBox(ChartCycleComboBox, allcycles, true);
            // Without a run the base names fill the channel box; otherwise the run's image
            // channels do, in the order used by the index minus 1 lookup.
            ComboBoxLogic.AddOptionsToComboBox(ChartChannelComboBox, Globals.Flowcell.RunData == null ? Enum.GetNames(typeof(Base)) :
                Globals.Flowcell.RunData.Run.Flowcell.ImageChannels.ToArray(), true);
            
            // The chart is redrawn before the lane, swath, section and tile boxes are refilled; it
            // reads none of them.
            PopulateChartControl();

            var lanes = Globals.Flowcell.RunData == null ? 0 : Globals.Flowcell.RunData.Run.Flowcell.LaneCount;
            ComboBoxLogic.AddOptionsToComboBox(LaneComboBox, lanes, true);
            SurfaceComboBox.Visibility = Globals.Flowcell.RunData != null && Globals.Flowcell.RunData.SupportsMultiSurface ? Visibility.Visible : Visibility.Collapsed;
            if (Globals.Flowcell.RunData != null && Globals.Flowcell.RunData.Run.Flowcell.TileNamingMethod == TileNamingMethod.FourDigit)
            {
                var sectionPerLane = Globals.Flowcell.RunData.Run.Flowcell.SectionPerLane;
                var lanePerSection = Globals.Flowcell.RunData.Run.Flowcell.LanePerSection;
                // Integer arithmetic: 8 lanes with 2 lanes per section and 3 sections per lane
                // gives (8/2)*3 = 12 sections. With 3 lanes and 2 per section, the division
                // truncates to 1.
                var sections = (lanes/lanePerSection)*sectionPerLane;
                ComboBoxLogic.AddOptionsToComboBox(SectionComboBox, sections, true);
            }
            else
                SectionComboBox.Visibility = Visibility.Collapsed;
            // A swath box is shown only when a run has more than one swath.
            var swathCount = Globals.Flowcell.RunData != null ? Globals.Flowcell.RunData.Run.Flowcell.SwathCount : 1;
            if (Globals.Flowcell.RunData != null && Globals.Flowcell.RunData.Run.Flowcell.SwathCount > 1)
            {
                SwathComboBox.Visibility = Visibility.Visible;
                string[] swathNames = new string[swathCount];
                // Two swaths are named Left and Right, and three are named Left, Middle and Right.
                // Any other count is numbered, so 4 gives "1" to "4".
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
                        swathNames = Enumerable.Range(1, swathCount).Select(n => n.ToString(CultureInfo.InvariantCulture)).ToArray();
                    break;
                }

                ComboBoxLogic.AddOptionsToComboBox(SwathComboBox, swathNames, true);
            }
            else
                SwathComboBox.Visibility = Visibility.Collapsed;
            // The tile box is filled from the tile count, or with 0 when no run is loaded.
            ComboBoxLogic.AddOptionsToComboBox(TileComboBox, Globals.Flowcell.RunData == null ? 0 : Globals.Flowcell.RunData.Run.Flowcell.TileCount, true);

            // The aggregate cycle and channel boxes get the same lists as the chart boxes.
            ComboBoxLogic.AddOptionsToComboBox(CycleComboBox, allcycles.ToArray(), true);
            ComboBoxLogic.AddOptionsToComboBox(ChannelComboBox, Globals.Flowcell.RunData == null ? Enum.GetNames(typeof(Base)) :
                Globals.Flowcell.RunData.Run.Flowcell.ImageChannels.ToArray(), true);

            // The aggregate plots are built last, after all their filter boxes have been refilled.
            PopulateAggregateControl();
        }

        private void ChartType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Filter visibility is set before the chart is rebuilt, and the rebuild runs only
            // while the panel is visible.
            EnableDisableChartControls();
            if(this.IsVisible)
                PopulateChartControl();
        }

        private void Panel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

#region helper methods
        /// <summary>
        /// Show or hide the chart filter controls for the selected metric
        /// </summary>
        private void EnableDisableChartControls()
        {
            // All three boxes start hidden; the chosen metric then reveals the ones it uses.
            ChartSurfaceComboBox.Visibility = Visibility.Collapsed;
            ChartCycleComboBox.Visibility = Visibility.Collapsed;
            ChartChannelComboBox.Visibility = Visibility.Collapsed;
            if (ChartValueComboBox.SelectedIndex < 0)
                return;
            var selectedType = (MetricType)FlowcellValueOptions[ChartValueComboBox.SelectedIndex];
            // PF metrics filter only by surface; FWHM metrics also use cycle and channel.
            if (selectedType.IsPfGridMetric())
                ChartSurfaceComboBox.Visibility = Visibility.Visible;
            if (selectedType.IsFwhmGridMetric())
            {
                ChartSurfaceComboBox.Visibility = Visibility.Visible;
                ChartCycleComboBox.Visibility = Visibility.Visible;
                ChartChannelComboBox.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Show or hide the cycle and channel controls for the selected metric
        /// </summary>
        private void EnableDisableAggregateControl()
        {
            // Both boxes stay hidden when nothing valid is selected, because they only matter for
            // FWHM metrics.
            CycleComboBox.Visibility = Visibility.Collapsed;
            ChannelComboBox.Visibility = Visibility.Collapsed;
            if (ValueComboBox.SelectedIndex >= FlowcellValueOptions.Length || ValueComboBox.SelectedIndex < 0)
                return;
            var selectedType = (MetricType)FlowcellValueOptions[ValueComboBox.SelectedIndex];
            if (selectedType.IsFwhmGridMetric())
            {
                CycleComboBox.Visibility = Visibility.Visible;
                ChannelComboBox.Visibility = Visibility.Visible;
            }
        }
#endregion
    }
}

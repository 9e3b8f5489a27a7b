using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Ralnedex.InterOp.UI.WPF;
using InterOp.Logic.Utils;
using InterOp.Model;
using InterOp.Model.Enums;
using InterOp.Plot.Logic;

namespace Ralnedex.InterOp
{
    /// <summary>
    /// Interaction logic for InterOpFlowCellControl.xaml
    /// </summary>
    public partial class InterOpFlowCellControl : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Dependency Property for ViewRunData
        /// </summary>
        public static readonly DependencyProperty RunDataProperty =
            DependencyProperty.Register("ViewRunData", typeof(RunMetrics), typeof(InterOpFlowCellControl), new PropertyMetadata(null, new PropertyChangedCallback(SetRunData)));

        /// <summary>
        /// Dependency Property for NumLanes
        /// </summary>
        public static readonly DependencyProperty NumLanesProperty =
            DependencyProperty.Register("NumLanes", typeof(int), typeof(InterOpFlowCellControl), new PropertyMetadata(new PropertyChangedCallback(SetNumLanes)));

        /// <summary>
        /// Dependency Property for NumSwaths
        /// </summary>
        public static readonly DependencyProperty NumSwathsProperty =
            DependencyProperty.Register("NumSwaths", typeof(int), typeof(InterOpFlowCellControl), new PropertyMetadata(new PropertyChangedCallback(SetNumSwaths)));

        /// <summary>
        /// Dependency Property for NumTiles (i.e. tiles per swath)
        /// </summary>
        public static readonly DependencyProperty NumTilesProperty =
            DependencyProperty.Register("NumTiles", typeof(int), typeof(InterOpFlowCellControl), new PropertyMetadata(new PropertyChangedCallback(SetNumTiles)));

        #region Accessors
        /// <summary>
        /// ViewRunData property accessor
        /// </summary>
        public RunMetrics ViewRunData
        {
            get { return (RunMetrics)GetValue(RunDataProperty); }
            set { SetValue(RunDataProperty, value); }
        }

        /// <summary>
        /// NumLanes property accessor
        /// </summary>
        public int NumLanes
        {
            get { return (int)GetValue(NumLanesProperty); }
            set { SetValue(NumLanesProperty, value); }
        }

        /// <summary>
        /// NumSwaths property accessor
        /// </summary>
        public int NumSwaths
        {
            get { return (int)GetValue(NumSwathsProperty); }
            set { SetValue(NumSwathsProperty, value); }
        }

        /// <summary>
        /// NumTiles property accessor
        /// </summary>
        public int NumTiles
        {
            get { return (int)GetValue(NumTilesProperty); }
            set { SetValue(NumTilesProperty, value); }


        }
        /// <summary>
        /// Data type
        /// </summary>
        public MetricType MetricsType { get; set; }
        /// <summary>
        /// Whether to fix the scale
        /// </summary>
        public bool FixScale { get; set; }
        /// <summary>
        /// Control the color score between QScore > scale and the min score in Q20
        /// </summary>
        public bool CumQScore { get; set; }
        #endregion Accessors




        /// <summary>
        /// Sets the Run data property
        /// </summary>
        /// <param name="d">Run data</param>
        /// <param name="e">Event args</param>
        private static void SetRunData(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a non-null run moves the cycle filter to the last extracted cycle; a null run
            // still reaches Refresh, which returns at once and leaves the chart as it was.
            if (e.NewValue != null)
                ((InterOpFlowCellControl) d).FilterOptions.Cycle = ((RunMetrics) e.NewValue).ExtractionData.MaxCycle;
            ((InterOpFlowCellControl) d).Refresh((RunMetrics) e.NewValue);
        }

        /// <summary>
        /// Set the number of lanes for the dependency property
        /// </summary>
        /// <param name="d">Dependency Property container</param>
        /// <param name="e">Event args</param>
        private static void SetNumLanes(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((InterOpFlowCellControl) d).FlowcellControl.FlowCellChart.NumLanes = (int) e.NewValue;
        }

        /// <summary>
        /// Set the number of swaths for the dependency property
        /// </summary>
        /// <param name="d">Dependency Property container</param>
        /// <param name="e">Event args</param>
        private static void SetNumSwaths(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((InterOpFlowCellControl) d).FlowcellControl.FlowCellChart.ColsPerLane = (int) e.NewValue;
        }

        /// <summary>
        /// Set the number of tiles for the dependency property
        /// </summary>
        /// <param name="d">Dependency Property container</param>
        /// <param name="e">Event args</param>
        private static void SetNumTiles(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((InterOpFlowCellControl) d).FlowcellControl.FlowCellChart.RowsPerCol = (int) e.NewValue;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public InterOpFlowCellControl()
        {
            InitializeComponent();
            // Gradient stops run from low to high values, so index 0 (blue) marks the scale
            // minimum and index 3 (orange) the maximum.
            FlowcellControl.FlowCellChart.Colors = new[] {Colors.Blue, Colors.Cyan, Colors.Yellow, Colors.Orange};
        }

        #endregion

        /// <summary>
        /// Filter options for choosing specific read/lane/surface/cycle
        /// </summary>
        public FilterOptions FilterOptions { get; set; }
        
        /// <summary>
        /// Zoom tile out when selected
        /// </summary>
        public FlowCellControl.ZoomTileSelectionHandler ZoomHandler{set{FlowcellControl.ZoomHandler = value;}}
        /// <summary>
        /// Handle tile selection
        /// </summary>
        public FlowCellControl.LaneTileSelectionHandler TileSelectionHandler{set{FlowcellControl.TileSelectionHandler = value;}}

        /// <summary>
        /// Set number of lanes, tiles, and swaths for flow cell
        /// </summary>
        /// <param name="numLanes">Number of lanes</param>
        /// <param name="numTiles">Total number of tiles (i.e. tiles per lane)</param>
        /// <param name="numSwaths">Total number of swaths (i.e. columns per lane)</param>
        public void SetFlowCellProperties(int numLanes, int numTiles, int numSwaths)
        {
            FlowcellControl.FlowCellChart.NumLanes = numLanes;
            FlowcellControl.FlowCellChart.SetLayout(numTiles, numSwaths);
        }

        /// <summary>
        /// Resets number of lanes based on lane settings in run metrics file; calls other methods to recalculate lane information
        /// </summary>
        /// <param name="numLane">Number of lanes per flowcell</param>
        public void SetNumLanes(int numLane)
        {
            // Only the lane count changes here; the tile and swath layout stay as last set by
            // SetLayout.
            FlowcellControl.FlowCellChart.NumLanes = numLane;
            // frame work is sometimes ignorning the size set in the chart
            FlowcellControl.Width = ActualWidth;
            // Copying the host's actual size onto the inner control makes its size match the host,
            // and UpdateLayout applies it at once rather than on the next layout pass.
            FlowcellControl.Height = ActualHeight;
            FlowcellControl.UpdateLayout();
        }

        /// <summary>
        /// Adjust left padding on Color Legends
        /// </summary>
        /// <param name="padding"></param>
        public void SetLegendLeftPadding(int padding)
        {
            FlowcellControl.FlowCellChart.LegendLeftPadding = padding;
        }

        /// <summary>
        /// Refreshes UI.
        /// </summary>
        /// <param name="runData">InterOp Run</param>
        public void Refresh(RunMetrics runData)
        {
            // With no run loaded there is nothing to lay out, so the chart keeps its previous data
            // and scale.
            if (runData == null) return;
            var chart = FlowcellControl.FlowCellChart;
          
            chart.NumLanes = runData.Run.Flowcell.LaneCount;
            int numSwaths;
            // With more than one surface and no surface filter, both surfaces are drawn side by
            // side, so the swath columns multiply: 2 swaths x 2 surfaces gives 4 columns per lane.
            // With a surface chosen, only one surface's swaths are shown.
            if(runData.Run.Flowcell.SurfaceCount > 1)
                numSwaths = FilterOptions.Surface != null ? runData.Run.Flowcell.SwathCount : runData.Run.Flowcell.SwathCount*runData.Run.Flowcell.SurfaceCount;
            else
                numSwaths = runData.Run.Flowcell.SwathCount*runData.Run.Flowcell.SurfaceCount;
            // Rows per column are tiles per swath times sections per lane, so 14 tiles in 2
            // sections gives 28 rows.
            chart.SetLayout(runData.Run.Flowcell.TileCount * runData.Run.Flowcell.SectionPerLane, numSwaths,
                            runData.Run.Flowcell.TileCount, runData.Run.Flowcell.SectionPerLane, runData.Run.Flowcell.LanePerSection);
            // Old tile values are dropped before new ones are added, so tiles missing from this
            // run or filter show no stale colour.
            chart.ClearData();
            var flowcellData =
                PlotDataFlowcell.GetPlotData(
                    runData,
                    MetricsType,
                    FilterOptions,                   
                    CumQScore
                    );
            // The zoom view is seeded with the first tile that has a name, scanning lane by lane;
            // unnamed slots are empty layout positions and are skipped.
            if (FlowcellControl.ZoomHandler != null)
            {
                bool zoomed = false;
                // The zoomed flag ends both loops after one call, so the handler runs at most once
                // per refresh.
                for (int l = 0; !zoomed && l < flowcellData.TileValuesByLane.Length; l++)
                    for (int t = 0; !zoomed && t < flowcellData.TileValuesByLane[l].Length; t++)
                    {
                        if (flowcellData.TileNamesByLane[l][t] == null) continue;
                        FlowcellControl.ZoomHandler(flowcellData.TileValuesByLane[l][t], flowcellData.Axis.Min, flowcellData.Axis.Max,
                                       flowcellData.Title,
                                       flowcellData.LaneValues[l],
                                       flowcellData.TileNamesByLane[l][t]);
                        zoomed = true;
                    }
            }
            // With a fixed scale, the previous minimum and maximum stay in place so colours can be
            // compared across metrics or cycles; otherwise the scale fits this data.
            if (!FixScale)
                chart.SetScale(flowcellData.Axis.Min, flowcellData.Axis.Max);
            chart.AddData(flowcellData);
            // Forces a redraw, since new chart data alone does not schedule one.
            FlowcellControl.InvalidateVisual();
        }

        /// <summary>
        /// Refreshes UI with the number of issues per tile.
        /// </summary>
        /// <param name="runData">InterOp Run</param>
        /// <param name="issues">Issues of the run</param>
        /// <param name="indexToPlot">0 for all issues, otherwise 1 above an IssueColumnOrder position</param>
        public void RefreshIssuePlot(RunMetrics runData, System.Collections.Generic.List<RunIssues> issues, int indexToPlot)
        {
            if (runData == null) return;
            var chart = FlowcellControl.FlowCellChart;

            chart.NumLanes = runData.Run.Flowcell.LaneCount;
            // Same layout as Refresh: both surfaces side by side unless a surface is chosen.
            int numSwaths = runData.Run.Flowcell.SurfaceCount > 1 && FilterOptions.Surface != null
                ? runData.Run.Flowcell.SwathCount
                : runData.Run.Flowcell.SwathCount * runData.Run.Flowcell.SurfaceCount;
            chart.SetLayout(runData.Run.Flowcell.TileCount * runData.Run.Flowcell.SectionPerLane, numSwaths,
                            runData.Run.Flowcell.TileCount, runData.Run.Flowcell.SectionPerLane, runData.Run.Flowcell.LanePerSection);
            chart.ClearData();
            var flowcellData = PlotDataFlowcellIssues.GetPlotData(runData, issues, FilterOptions, indexToPlot);
            if (!FixScale)
                chart.SetScale(flowcellData.Axis.Min, flowcellData.Axis.Max);
            chart.AddData(flowcellData);
            FlowcellControl.InvalidateVisual();
        }
    }
}

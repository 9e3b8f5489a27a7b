/*
 * A WPF user control that draws sequencing-run metrics onto the embedded SimplePlot. Setting
 * ViewRunData calls Refresh, which uses MetricsType to choose a lane box plot, a Q-score histogram
 * or a cycle plot, then invalidates the visual. Each populate step clears the plot's graph
 * objects, sets axis limits, creates plot objects that are handed the plot and not kept,
 * recalculates the axes and objects, and sets the labels. MetricsType, FilterOptions, FixScale and
 * CumQScore are read only during a redraw, so set them before the data. The histogram adds a
 * draggable threshold line whose label line_XChanged rewrites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// Interaction logic for InterOpPlotControl.xaml
    /// </summary>
    public partial class InterOpPlotControl : UserControl
    {
        /// <summary>
        /// Registered under the name ViewRunData with a null default; changes to the value are
        /// routed to SetRunData.
        /// </summary>
        public static readonly DependencyProperty RunDataProperty =
            DependencyProperty.Register("ViewRunData", typeof (RunMetrics), typeof (InterOpPlotControl),
                new PropertyMetadata(null, SetRunData));

        /// <summary>
        /// Redraws the control with the new value; a null value is passed through to Refresh
        /// unchanged.
        /// </summary>
        private static void SetRunData(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var plot = (InterOpPlotControl) d;
            plot.Refresh((RunMetrics) e.NewValue);
        }

        public RunMetrics ViewRunData
        {
            get
            {
                return (RunMetrics) GetValue(RunDataProperty);
            }
            set
            {
                SetValue(RunDataProperty, value);

                Refresh(value);
            }
        }

        /// <summary>
        /// Chooses the branch in Refresh; the constructor sets it to Cycle.
        /// </summary>
        public MetricType MetricsType { get; set; }
        public FilterOptions FilterOptions { get; set; }
        public bool FixScale { get; set; }
        public bool CumQScore { get; set; }
        public string YLabel { get; set; }

        /// <summary>
        /// Starts with a transparent background, 0–100 limits on both axes and default filter
        /// options, so an empty plot still has a usable frame.
        /// </summary>
        public InterOpPlotControl()
        {
            InitializeComponent();
            PlotControl.SimplePlot.BackColor = Colors.Transparent;
            MetricsType = MetricType.Cycle;
            PlotControl.SimplePlot.SetUpAxes(0, 100, 0, 100);
            FilterOptions = new FilterOptions();
            LaneCount = 8;
        }

        /// <summary>
        /// Number of lanes for plot.
        /// </summary>
        public float LaneCount { get; set; }

        public void SetupXAxis(float x, float y)
        {
            PlotControl.SimplePlot.SetUpXAxis(x, y);
        }

        public void SetupYAxis(float x, float y)
        {
            PlotControl.SimplePlot.SetUpYAxis(x, y);
        }

        #region Populate PF Plot

        /// <summary>
        /// Draws a single series as box plots. If seriesNumber is out of range it returns before
        /// clearing, so the previous drawing stays. Axis limits are always reset here, whatever
        /// FixScale is.
        /// </summary>
        private void PopulatePfPlot(PlotData pfPlotData, int seriesNumber)
        {
            if (pfPlotData.Series.Count <= seriesNumber) return;

            var series = pfPlotData.Series[seriesNumber];

            PlotControl.SimplePlot.GraphObjects.Clear();

            // Leaves room beyond the last box: for example, 20 points give MaxX = 22.
            PlotControl.SimplePlot.MaxX = 1.1f*series.DataPoints.Count;
            // The 0.0001 keeps the Y range above zero when every value is zero; for example, a Y
            // max of 0 gives 0.0001, and a Y max of 50 gives 60.0001.
            PlotControl.SimplePlot.MaxY = 1.2f * pfPlotData.Axes.Y.Max + 0.0001;
            PlotControl.SimplePlot.MinX = 0;
            PlotControl.SimplePlot.MinY = 0;
            var pointSets = new List<GraphPointSet>
            {
                new GraphPointSet(PlotControl.SimplePlot)
            };

            // System.Drawing resolves known colour names; an unknown name yields a colour with
            // every ARGB component zero, which is fully transparent. The components are then
            // copied channel by channel into a WPF colour.
            var seriesColor = System.Drawing.Color.FromName(series.Color);
            var strokeColor = System.Windows.Media.Color.FromArgb(seriesColor.A, seriesColor.R, seriesColor.G, seriesColor.B);

            //Populate Main Plot
            foreach (var pData in series.DataPoints)
            {
                // When the count for this series is zero, no boxes are drawn at all.
                if (pfPlotData.NumberOfPoints[seriesNumber] != 0)
                {
                    // ReSharper disable once ObjectCreationAsStatement
                    new SimpleBoxPlotObject(PlotControl.SimplePlot, pData.Data.Cast<float>().ToList(), "",
                        pfPlotData.NumberOfPoints[seriesNumber], ((Candlestick) pData).Outliers, strokeColor);
                    pointSets[pointSets.Count - 1].Color = strokeColor;
                    pointSets[pointSets.Count - 1].LinkDots = true;
                    pointSets[pointSets.Count - 1].DotWidth = 0;
                }
            }

            // Runs after all objects have been added, so that their layout matches the limits set
            // above.
            PlotControl.SimplePlot.RecalculateAxes();
            PlotControl.SimplePlot.RecalculateObjects();
            PlotControl.SimplePlot.XLabel = pfPlotData.Axes.X.Title;
            PlotControl.SimplePlot.YLabel = pfPlotData.Axes.Y.Title;
            PlotControl.SimplePlot.Title = pfPlotData.Title + " " + series.Title;
        }

        #endregion

        #region Populate Cycle Level Stuff
        
        private void PopulateCyclePlot(RunMetrics runData)
        {
            // CumQScore and the metric name are passed through to build the data. A null result
            // empties the plot rather than leaving stale content.
            var pfPlotData = PlotDataCycle.GetPlotData(runData, MetricsType.ToString(), FilterOptions, CumQScore);
            if (pfPlotData == null)
            {
                ClearPlot();
                return;
            }

            PlotControl.SimplePlot.GraphObjects.Clear();
            // With FixScale set, the current limits are kept so that successive plots stay
            // comparable. Otherwise Y gets 10% headroom; for example, a Y max of 50 gives 55.0001.
            if (!FixScale)
            {
                PlotControl.SimplePlot.MaxX = pfPlotData.Axes.X.Max;
                PlotControl.SimplePlot.MaxY = 1.1f * pfPlotData.Axes.Y.Max + 0.0001;
                PlotControl.SimplePlot.MinX = 0;
                PlotControl.SimplePlot.MinY = 0;
            }

            var pointSets = new List<GraphPointSet>();
            var legend   = new Dictionary<string, System.Windows.Media.Color>();

            // A point set is added for every series, including skipped ones, so pointSets[Count -
            // 1] is always the current series' set, and i also indexes NumberOfPoints.
            for (var i = 0; i < pfPlotData.Series.Count; i++)
            {
                var series = pfPlotData.Series[i];
                pointSets.Add(new GraphPointSet(PlotControl.SimplePlot));

                // An untitled trendline is neither drawn nor added to the legend; legend.Add would
                // throw on a null key.
                if (series.TypeEnum == SeriesType.Trendline && series.Title == null)
                    continue;

                var seriesColor = System.Drawing.Color.FromName(series.Color);
                var strokeColor = System.Windows.Media.Color.FromArgb(seriesColor.A, seriesColor.R, seriesColor.G, seriesColor.B);

                // Two trendlines with the same title make Dictionary.Add throw.
                if(series.TypeEnum == SeriesType.Trendline)
                    legend.Add(series.Title, strokeColor);

                //Populate Main Plot
                foreach (var pData in series.DataPoints)
                {
                    // Candlesticks are drawn in blue, whatever the series colour is.
                    if (series.TypeEnum == SeriesType.Candlestick)
                    {
                        var data = pData.Data.Cast<float>().ToList();
                        var candlestick = (Candlestick)pData;
                        // ReSharper disable once ObjectCreationAsStatement
                        new SimpleBoxPlotObject(PlotControl.SimplePlot, data, "",
                            pfPlotData.NumberOfPoints[i], candlestick.Outliers, System.Windows.Media.Colors.Blue);
                    }
                    if (series.TypeEnum == SeriesType.Trendline)
                    {
                        // A trendline plots each point's MinValue at its XValue; the XValue is
                        // truncated to an int for the second argument.
                        pointSets[pointSets.Count - 1].AddPoint(new System.Windows.Point(pData.XValue, pData.MinValue),(int)pData.XValue);
                        pointSets[pointSets.Count - 1].Color = strokeColor;
                        pointSets[pointSets.Count - 1].LinkDots = true;
                        pointSets[pointSets.Count - 1].DotWidth = 0;
                    }
                }

            }
            // ReSharper disable once ObjectCreationAsStatement
            new PlotLegend(PlotControl.SimplePlot, legend);

            PlotControl.SimplePlot.RecalculateAxes();
            PlotControl.SimplePlot.RecalculateObjects();
            // The X label is always "Cycle". YLabel ends up as the Y-axis title, because that is
            // the later of the two assignments.
            PlotControl.SimplePlot.XLabel = "Cycle";
            PlotControl.SimplePlot.Title = pfPlotData.Title;
            PlotControl.SimplePlot.YLabel = pfPlotData.Axes.X.Title;
            PlotControl.SimplePlot.YLabel = pfPlotData.Axes.Y.Title;
            // Adds a dashed purple marker at each read's first cycle, labelled "R" plus the read
            // number, so that read boundaries show on the cycle axis.
            foreach (var read in runData.Run.Reads)
            {
                // ReSharper disable once ObjectCreationAsStatement
                new GraphDragLine(PlotControl.SimplePlot, Colors.Purple, DashStyles.Dash, read.FirstCycle, "R" + read.Number, 0, 0, 12, false);
            }
        }

        #endregion

        #region Populate Lane Level Plot

        /// <summary>
        /// Draws every series as box plots in its own colour, with a legend entry per series. The
        /// axis limits are always reset here, so FixScale has no effect on lane plots.
        /// </summary>
        private void PopulateLanePlot(RunMetrics runData)
        {
            var pfPlotData = PlotDataLane.GetPlotData(runData, MetricsType.ToString(), FilterOptions);
            if (pfPlotData == null)
            {
                ClearPlot();
                return;
            }

            PlotControl.SimplePlot.GraphObjects.Clear();
            PlotControl.SimplePlot.MaxX = pfPlotData.Axes.X.Max;
            PlotControl.SimplePlot.MaxY = 1.2f * pfPlotData.Axes.Y.Max + 0.0001;
            PlotControl.SimplePlot.MinX = 0;
            PlotControl.SimplePlot.MinY = 0;

            var legend = new Dictionary<string, System.Windows.Media.Color>();
            foreach (var series in pfPlotData.Series)
            {
                var seriesColor = System.Drawing.Color.FromName(series.Color);
                var strokeColor = System.Windows.Media.Color.FromArgb(seriesColor.A, seriesColor.R, seriesColor.G, seriesColor.B);
                // A null or repeated series title throws here.
                legend.Add(series.Title, strokeColor);

                for (int i = 0; i < series.DataPoints.Count; i++)
                {
                    var pData = series.DataPoints[i];     
                    // A second value equal to float.MinValue marks a point with no data; it is
                    // skipped, which leaves a gap. The cast needs Data[1] to be a boxed float.
                    if ((float) pData.Data[1] != float.MinValue)
                    {
                       var data = pData.Data.Cast<float>().ToList();
                       // ReSharper disable once ObjectCreationAsStatement
                       new SimpleBoxPlotObject(PlotControl.SimplePlot, data, "",
                         pfPlotData.NumberOfPoints[i], ((Candlestick) pData).Outliers, strokeColor);
                    }
                }
            }
            // ReSharper disable once ObjectCreationAsStatement
            new PlotLegend(PlotControl.SimplePlot, legend);

            PlotControl.SimplePlot.RecalculateAxes();
            PlotControl.SimplePlot.RecalculateObjects();
            PlotControl.SimplePlot.XLabel = pfPlotData.Axes.X.Title;
            PlotControl.SimplePlot.YLabel = pfPlotData.Axes.Y.Title;
            PlotControl.SimplePlot.Title = pfPlotData.Title;
        }

        #endregion

        #region Refresh Plot Methods

        /// <summary>
        /// Always draws the lane plot, whatever MetricsType is.
        /// </summary>
        public void RefreshLane(RunMetrics runData)
        {  
            PopulateLanePlot(runData);

            PlotControl.InvalidateVisual();
        }

        /// <summary>
        /// Always draws the cycle plot, whatever MetricsType is.
        /// </summary>
        public void RefreshCycle(RunMetrics runData)
        {    
            PopulateCyclePlot(runData);

            PlotControl.InvalidateVisual();
        }

        /// <summary>
        /// Null data is ignored and the current drawing is left in place.
        /// </summary>
        public void RefreshPf(PlotData data, int seriesNumber)
        {
            if (data == null) return;

            PopulatePfPlot(data, seriesNumber);
            PlotControl.InvalidateVisual();
        }

        /// <summary>
        /// Plots each series of the data as a line over the cycles, with a legend of the series
        /// titles. Null data leaves the plot as it is.
        /// </summary>
        public void RefreshCyclePlot(PlotData data)
        {
            if (data == null) return;

            PlotControl.SimplePlot.GraphObjects.Clear();
            if (!FixScale)
            {
                // Unlike the other paths, this one uses the data's own minimums and adds no
                // headroom.
                PlotControl.SimplePlot.MaxX = data.Axes.X.Max;
                PlotControl.SimplePlot.MaxY = data.Axes.Y.Max;
                PlotControl.SimplePlot.MinX = data.Axes.X.Min;
                PlotControl.SimplePlot.MinY = data.Axes.Y.Min;
            }

            var legend = new Dictionary<string, System.Windows.Media.Color>();
            foreach (var series in data.Series)
            {
                // Series colours may be names ("Blue") or hex strings ("#9BC4E5").
                var strokeColor = (System.Windows.Media.Color) ColorConverter.ConvertFromString(series.Color);
                legend.Add(series.Title, strokeColor);
                var pointSet = new GraphPointSet(PlotControl.SimplePlot, strokeColor) {LinkDots = true};
                foreach (var pData in series.DataPoints)
                    pointSet.AddPoint(new System.Windows.Point(pData.XValue, pData.MaxValue), (int) pData.XValue);
            }
            // ReSharper disable once ObjectCreationAsStatement
            new PlotLegend(PlotControl.SimplePlot, legend);

            PlotControl.SimplePlot.RecalculateAxes();
            PlotControl.SimplePlot.RecalculateObjects();
            PlotControl.SimplePlot.XLabel = data.Axes.X.Title;
            PlotControl.SimplePlot.YLabel = data.Axes.Y.Title;
            PlotControl.SimplePlot.Title = data.Title;
            PlotControl.InvalidateVisual();
        }

        /// <summary>
        /// Removes every object from the plot.
        /// </summary>
        public void ClearPlot()
        {
            PlotControl.SimplePlot.GraphObjects.Clear();
            PlotControl.InvalidateVisual();
        }

        /// <summary>
        /// The five lane-level metric types go to the box plot, QScoreHistogram goes to the
        /// histogram, and every other type, including the default Cycle, goes to the cycle plot.
        /// </summary>
        public void Refresh(RunMetrics runData)
        {

            if (MetricsType == MetricType.PercentAligned ||
                MetricsType == MetricType.Occupied ||
                MetricsType == MetricType.Error ||
                MetricsType == MetricType.PercentBasesAboveQ30 ||
                MetricsType == MetricType.IndexMetrics
                )
            {
                PopulateLanePlot(runData);
            }
            else if (MetricsType == MetricType.QScoreHistogram)
            {
                PopulateQScoreHistogram(runData);
            }
            else
            {
                PopulateCyclePlot(runData);
            }

            PlotControl.InvalidateVisual();
        }

        #endregion

        #region Qscore Histogram

        private void PopulateQScoreHistogram(RunMetrics runData)
        {
            // Only the filter options shape this data; MetricsType and CumQScore are not passed.
            var pfPlotData = PlotDataQscoreHistogram.GetPlotData(runData, FilterOptions);
            if (pfPlotData == null)
            {
                ClearPlot();
                return;
            }

            PlotControl.SimplePlot.GraphObjects.Clear();
            if (!FixScale)
            {
                // For example, an X max of 40 and a Y max of 1000 give limits of 44 and 1100.0001.
                PlotControl.SimplePlot.MaxX = pfPlotData.Axes.X.Max * 1.1f;
                PlotControl.SimplePlot.MaxY = pfPlotData.Axes.Y.Max * 1.1f + 0.0001;
                PlotControl.SimplePlot.MinX = pfPlotData.Axes.X.Min;
                PlotControl.SimplePlot.MinY = pfPlotData.Axes.Y.Min;
            }
            foreach (var series in pfPlotData.Series)
            {
                var qScores = new List<float>();
                var lowerBound = new List<Byte>();
                var upperBound = new List<Byte>();
                for (var i = 0; i < series.DataPoints.Count; i++)
                {
                    var data = series.DataPoints[i];
                    // Data[0] and Data[2] become each bar's byte bounds, and Data[1] becomes its
                    // value. Convert.ChangeType throws if a bound is outside 0–255.
                    lowerBound.Add((Byte)Convert.ChangeType(data.Data[0], typeof(Byte)));
                    upperBound.Add((Byte)Convert.ChangeType(data.Data[2], typeof(Byte)));
                    qScores.Add((float)Convert.ChangeType(data.Data[1], typeof(float)));
                }
                // ReSharper disable once ObjectCreationAsStatement
                new SimpleBinnedBarPlotObject(qScores, PlotControl.SimplePlot, lowerBound, upperBound);
            }

            PlotControl.SimplePlot.RecalculateAxes();
            PlotControl.SimplePlot.RecalculateObjects();
            PlotControl.SimplePlot.XLabel = pfPlotData.Axes.X.Title;
            PlotControl.SimplePlot.YLabel = pfPlotData.Axes.Y.Title;
            PlotControl.SimplePlot.Title = pfPlotData.Title;
            // The drag line is created after the bar objects, so with a single series it lands at
            // GraphObjects[1], which is where line_XChanged looks for it.
            var line = new GraphDragLine(PlotControl.SimplePlot, null, null, double.NaN, "", 3, 10, 14, true);
            line.XChanged += line_XChanged;
            line.X = 30;
            // The handler is called directly so that the label is filled in for the starting
            // threshold of 30, without relying on the X setter raising XChanged.
            line_XChanged(this, new GraphDragLine.XChangedEventArgs(line.X));
        }

        /// <summary>
        /// Takes the first graph object as either a binned histogram or a plain bar plot, and the
        /// second as the drag line. If neither of the first two matches, top and bottom stay 0.
        /// </summary>
        void line_XChanged(object sender, GraphDragLine.XChangedEventArgs x)
        {
            var histogramSbplot = PlotControl.SimplePlot.GraphObjects[0] as SimpleBinnedBarPlotObject;
            var barSbPlot= PlotControl.SimplePlot.GraphObjects[0] as SimpleBarPlotObject;
            var dragLine = PlotControl.SimplePlot.GraphObjects[1] as GraphDragLine;

            float top = 0;
            float bottom = 0;

            var threshold = (float)x.X;

            if (barSbPlot != null)
            {
                barSbPlot.SetThresh((float)(x.X), out top, out bottom);
            }
            else if (histogramSbplot != null)
            {
                // The histogram's SetThresh returns the threshold it actually applied, and the
                // label shows that value instead of the raw drag position.
                threshold = histogramSbplot.SetThresh((float) x.X, out top, out bottom);
            }

            string topString;
            // Values below 10 are shown as "MB" and larger ones are divided by 1000 and shown as
            // "G"; for example, 5 gives "5.0MB" and 2500 gives "2.5G".
            if (top / 1000.0f < 0.01f)
                topString = (top).ToString("F1") + "MB";
            else
                topString = (top / 1000.0f).ToString("F1") + "G";
            // For example, with top 2500, bottom 3000 and a threshold of 30, the label reads
            // ">=Q30", "2.5G" and "83.3%" on three lines. A bottom of 0 produces NaN or Infinity
            // through float division rather than throwing.
            if (dragLine != null)
                dragLine.Label = ">=Q" + Math.Round(threshold) + "\r\n" + topString + "\r\n" +
                                          (100 * top / bottom).ToString("F1") + "%";
        }

        #endregion
  }
}

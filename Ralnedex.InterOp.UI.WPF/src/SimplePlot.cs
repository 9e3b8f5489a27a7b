using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;
using System.Xml;
using System.Xml.Linq;

namespace Ralnedex.InterOp.UI.WPF
{
    /// <summary>
    /// This class allows to factor out some axes and chart draw code.
    /// </summary>
    public class SimplePlot
    {
        /// <summary>
        /// Set to true to use relaxed limits when estimating grid tick spacing.
        /// </summary>
        public static bool UseRelaxedGridLimits { get; set; }
        #region ObjectTracking

        public int LeftPadding
        {
            get { return _leftPadding; }
            set
            {
                _leftPadding = value;
            }
        }

        public int TopPadding
        {
            get { return _topPadding; }
            set
            {
                _topPadding = value;
            }
        }

        public int BottomPadding
        {
            get { return _bottomPadding; }
            set
            {
                _bottomPadding = value;
            }
        }

        public int RightPadding
        {
            get { return _rightPadding; }
            set
            {
                _rightPadding = value;
            }
        }

        #endregion

        #region Axes Members

        protected int Height = 100;
        protected int Width = 100;
        protected int _bottomPadding = 35;
        protected int _leftPadding = 55;
        public double PxlPerX = 1;
        public double PxlPerY = 1;
        protected int _rightPadding = 10;
        protected int _topPadding = 25;
        public List<GraphObject> GraphObjects = new List<GraphObject>();
        #endregion

        #region Misc

        private Typeface _axesTypeface = new Typeface("Microsoft Sans Serif");
        private int _axesTypefaceSize = 9;
        private Typeface _captionTypeface = new Typeface("Microsoft Sans Serif");
        private int _captionTypefaceSize = 14;
        private Color _foreColor = Colors.Black;
        private Typeface _labelTypeface = new Typeface("Microsoft Sans Serif");
        private int _labelTypefaceSize = 11;
        private Typeface _titleTypeface = new Typeface("Microsoft Sans Serif");
        private int _titleTypefaceSize = 9;
        private string _yUnits = string.Empty;
        private bool _showGridLines = true;

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="width">Width of the plot</param>
        /// <param name="height">Height of the plot</param>
        public SimplePlot(int width, int height)
        {
            CaptionLabelColor = Colors.Red;
            AxesLabelColor = Colors.Black;
            TitleColor = Colors.Black;
            LabelColor = Colors.Black;
            BackColor = Colors.White;
            GridColor = Colors.LightGray;
            ShowXTickLabels = true;
            MaxX = 100;
            MaxY = 100;
            MinY = 0;
            MinX = 0;
            XLabel = string.Empty;
            YLabel = string.Empty;
            Title = string.Empty;
            SetSize(width, height);
            UseRelaxedGridLimits = false;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="plot">The SimplePlot to copy.</param>
        public SimplePlot(SimplePlot plot)
        {
            CaptionLabelColor = Colors.Red;
            AxesLabelColor = Colors.Black;
            TitleColor = Colors.Black;
            LabelColor = Colors.Black;
            BackColor = Colors.White;
            GridColor = Colors.LightGray;
            MaxX = 100;
            MaxY = 100;
            MinY = 0;
            MinX = 0;
            SetSize(plot.Width, plot.Height);
            ShowXTickLabels = plot.ShowXTickLabels;
            XLabel = plot.XLabel;
            YLabel = plot.YLabel;
            Title = plot.Title;
            YUnits = plot.YUnits;
        }

        /// <summary>
        /// Main Title
        /// </summary>
        public String Title { get; set; }

        /// <summary>
        /// Y-axis label
        /// </summary>
        public String YLabel { get; set; }

        /// <summary>
        /// X-axis label
        /// </summary>
        public String XLabel { get; set; }

        /// <summary>
        /// Y-axis units
        /// </summary>
        public String YUnits
        {
            get
            {
                return _yUnits;
            }
            set
            {
                _yUnits = value;
            }
        }

        public bool ShowGridLines
        {
            get
            {
                return _showGridLines;
            }
            set
            {
                _showGridLines = value;
            }
        }

        /// <summary>
        /// Minimum X-value to plot on the chart.
        /// </summary>
        public double MinX { get; set; }

        /// <summary>
        /// Minimum Y-value to plot on the chart.
        /// </summary>
        public double MinY { get; set; }

        /// <summary>
        /// Maximum X-value to plot on the chart.
        /// </summary>
        public double MaxX { get; set; }

        /// <summary>
        /// Maximum Y-value to plot on the chart.
        /// </summary>
        public double MaxY { get; set; }

        /// <summary>
        /// Include Tick labels on the X-axis
        /// </summary>
        public bool ShowXTickLabels { get; set; }

        /// <summary>
        /// Show y-axis labels on the right side of the plot.
        /// </summary>
        public bool ShowRightYScale { get; set; }

        /// <summary>
        /// Color of the plot grid lines.
        /// </summary>
        public Color GridColor { get; set; }

        /// <summary>
        /// Background color of the plot.
        /// </summary>
        public Color BackColor { get; set; }

        /// <summary>
        /// ForeColor Color of the plot, used if text color not set.
        /// </summary>
        public Color ForeColor
        {
            get
            {
                return _foreColor;
            }
            set
            {
                _foreColor = value;
                LabelColor = TitleColor = AxesLabelColor = value;
            }
        }

        /// <summary>
        /// Color used by tick-mark axes labels.
        /// </summary>
        public Color LabelColor { get; set; }

        /// <summary>
        /// Plot title color.
        /// </summary>
        public Color TitleColor { get; set; }

        /// <summary>
        /// Axes label color.
        /// </summary>
        public Color AxesLabelColor { get; set; }

        /// <summary>
        /// Caption label color.
        /// </summary>
        public Color CaptionLabelColor { get; set; }

        /// <summary>
        /// Typeface used by tick-mark axes labels.
        /// </summary>
        public Typeface LabelTypeface
        {
            get
            {
                return _labelTypeface;
            }
            set
            {
                _labelTypeface = value;
            }
        }

        /// <summary>
        /// Size used by tick-mark axes labels.
        /// </summary>
        public int LabelTypefaceSize
        {
            get
            {
                return _labelTypefaceSize;
            }
            set
            {
                _labelTypefaceSize = value;
            }
        }

        /// <summary>
        /// Typeface used by main title label.
        /// </summary>
        public Typeface TitleTypeface
        {
            get
            {
                return _titleTypeface;
            }
            set
            {
                _titleTypeface = value;
            }
        }

        /// <summary>
        /// Size used by main title label.
        /// </summary>
        public int TitleTypefaceSize
        {
            get
            {
                return _titleTypefaceSize;
            }
            set
            {
                _titleTypefaceSize = value;
            }
        }

        /// <summary>
        /// Typeface used by Axes labels.
        /// </summary>
        public Typeface AxesTypeface
        {
            get
            {
                return _axesTypeface;
            }
            set
            {
                _axesTypeface = value;
            }
        }

        /// <summary>
        /// Size used by Axes labels.
        /// </summary>
        public int AxesTypefaceSize
        {
            get
            {
                return _axesTypefaceSize;
            }
            set
            {
                _axesTypefaceSize = value;
            }
        }

        /// <summary>
        /// Typeface used by caption labels.
        /// </summary>
        public Typeface CaptionTypeface
        {
            get
            {
                return _captionTypeface;
            }
            set
            {
                _captionTypeface = value;
            }
        }

        /// <summary>
        /// Size used by caption labels.
        /// </summary>
        public int CaptionTypefaceSize
        {
            get
            {
                return _captionTypefaceSize;
            }
            set
            {
                _captionTypefaceSize = value;
            }
        }

        #endregion

        #region Axis and Graph Functions
        /// <summary>
        /// Sets the size for the plot
        /// </summary>
        /// <param name="width">Width of the plot</param>
        /// <param name="height">Height of the plot</param>
        public void SetSize(int width, int height)
        {
            Width = width;
            Height = height;
            RecalculateAxes();
            RecalculateObjects();
        }

        /// <summary>
        /// Finds the min using a brute force algorithm.
        /// </summary>
        /// <param name="absmin">The minumum absolute value.</param>
        /// <param name="tickspacing">The spacing between ticks.</param>
        /// <returns>The minimum value of the tick.</returns>
        protected double FindMin(double absmin, double tickspacing)
        {
            // Ticks are anchored at zero, so the result is always a whole multiple of tickspacing.
            // For example, absmin 7 with spacing 5 gives 10, and absmin -7 gives -5.
            // A zero or negative step has no multiples to step through.
            if (tickspacing <= 0)
            {
                return 0;
            }

            // The first multiple that is at or above absmin.
            return Math.Ceiling(absmin / tickspacing) * tickspacing;
        }

        /// <summary>
        /// Gets the tick spacing estimate for log plots.
        /// </summary>
        /// <param name="minv">The minimum log value.</param>
        /// <param name="maxv">The maximum log value.</param>
        /// <returns>The LOG tick spacing.</returns>
        protected static double GetLogTickSpacingEstimate(double minv, double maxv)
        {
            // Order is the number of decades spanned. Both arguments must be positive, otherwise
            // Log10 returns NaN or -Infinity.
            var order = Math.Log10(maxv) - Math.Log10(minv);
            var tickspacing = (int)Math.Floor(Math.Log10(order / 10.0));
            var res = Math.Pow(10, tickspacing + 1);
            // The result is clamped to at least one decade per tick. For example, 1 to 1e30 gives
            // order 30, floor(log10 3) = 0, so the result is 10.
            return res >= 1 ? res : 1;
        }

        /// <summary>
        /// Estimates the tickspacing given a range of values.
        /// </summary>
        /// <param name="minv">The minimim value.</param>
        /// <param name="maxv">The maximum value.</param>
        /// <returns>The tickspacing estimate.</returns>
        protected static double GetTickSpacingEstimate(double minv, double maxv)
        {
            // The grid divisor sets when the range is too small for steps of a whole power of ten.
            // The relaxed value 1.99 allows power-of-ten steps over narrower ranges.
            var grid = 3.0;
            if (UseRelaxedGridLimits)
            {
                grid = 1.99;
            }

            var range = maxv - minv;
            // For range 50: order1 = floor(log10 5) = 0 and order2 = floor(log10 16.7) = 1. These
            // differ, so the step is 10. For range 25: both are 0, so the step is 2.
            var order1 = (int)Math.Floor(Math.Log10(range / 10.0));
            var order2 = (int)Math.Floor(Math.Log10(range / grid));

            // A zero range makes Log10 return -Infinity, and the int cast then gives an undefined
            // order. Callers guard only against a zero result.
            if (order1 != order2)
            {
                return (float)Math.Pow(10, order1 + 1);
            }

            return (float)(2 * Math.Pow(10, order1));
        }

        /// <summary>
        /// Draws the grid lines
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        protected virtual void DrawGridLines(DrawingContext drawingContext)
        {
            if (Width < 10 || Height < 10)
            {
                return;
            }

            var bottomPos = Height - _bottomPadding;

            double x;

            // X ticks are never finer than 1 unit, while Y ticks may be fractional.
            var xTickSpacing = Math.Max(1, GetTickSpacingEstimate(MinX, MaxX));
            var yTickSpacing = GetTickSpacingEstimate(MinY, MaxY);
            if (xTickSpacing == 0 || yTickSpacing == 0)
            {
                return;
            }

            // The first tick is the first multiple of the spacing at or just inside the minimum,
            // so grid lines line up on round values.
            var minTickMaxX = FindMin(MinX, xTickSpacing);
            var minTickMaxY = FindMin(MinY, yTickSpacing);

            // The start values are saved because the grid-line loops advance the same variables
            // that the tick-mark loops must restart from.
            var origMinX = minTickMaxX;
            var origMinY = minTickMaxY;

            var gridPen = new Pen(new SolidColorBrush(GridColor), 1.0);
            var tickAndBoldGridPen = new Pen(new SolidColorBrush(ForeColor), 1.0);

            var x2 = MaxX;

            if (ShowGridLines)
            {
                for (; minTickMaxX < x2; minTickMaxX += xTickSpacing)
                {
                    x = ConvertXToPixel(minTickMaxX);
                    // The line nearest zero is drawn with the foreground pen, so the zero axis
                    // stands out from the ordinary grid lines.
                    drawingContext.DrawLine(Math.Abs(minTickMaxX) < xTickSpacing / 2 ? tickAndBoldGridPen : gridPen,
                        new Point(x, _topPadding), new Point(x, bottomPos));
                }
            }

            minTickMaxX = origMinX;
            while (minTickMaxX < x2)
            {
                x = ConvertXToPixel(minTickMaxX);
                drawingContext.DrawLine(tickAndBoldGridPen, new Point(x, bottomPos - 4), new Point(x, bottomPos));
                minTickMaxX += xTickSpacing;
            }

            if (ShowGridLines)
            {
                for (; minTickMaxY < MaxY; minTickMaxY += yTickSpacing)
                {
                    // bottomPos is reused here as the y pixel of each horizontal line. It no
                    // longer holds the bottom of the plot area.
                    bottomPos = (int)(ConvertYToPixel(minTickMaxY));
                    drawingContext.DrawLine(Math.Abs(minTickMaxY) < (yTickSpacing / 2) ? tickAndBoldGridPen : gridPen,
                        new Point(_leftPadding, bottomPos), new Point(Width - _rightPadding, bottomPos));
                }
            }

            minTickMaxY = origMinY;
            while (minTickMaxY < MaxY)
            {
                bottomPos = (int)(ConvertYToPixel(minTickMaxY));
                drawingContext.DrawLine(tickAndBoldGridPen, new Point(_leftPadding, bottomPos),
                    new Point(_leftPadding + 4, bottomPos));

                // Right-side ticks mirror the left ones only when the right scale is shown.
                if (ShowRightYScale)
                {
                    drawingContext.DrawLine(tickAndBoldGridPen, new Point(Width - _rightPadding - 4, bottomPos),
                        new Point(Width - _rightPadding, bottomPos));
                }

                minTickMaxY += yTickSpacing;
            }
        }

        /// <summary>
        /// Plots the Caption, Title, and Axes labels.
        /// </summary>
        /// <param name="drawingContext"></param>
        protected virtual void PlotLabels(DrawingContext drawingContext)
        {
            // The tick spacing and first tick here must be computed exactly as in DrawGridLines,
            // or the labels will not sit on the ticks.
            if (Width < 10 || Height < 10)
            {
                return;
            }

            var tickspacingx = Math.Max(1, GetTickSpacingEstimate(MinX, MaxX));
            var tickspacingy = GetTickSpacingEstimate(MinY, MaxY);
            if (tickspacingx == 0 || tickspacingy == 0)
            {
                return;
            }
            var mintickmaxx = FindMin(MinX, tickspacingx);
            var mintickmaxy = FindMin(MinY, tickspacingy);
            var origminx = mintickmaxx;
            var origminy = mintickmaxy;
            mintickmaxx = origminx;

            var labelslbrush = new SolidColorBrush(LabelColor);
            var titlebrush = new SolidColorBrush(TitleColor);
            var axeslbrush = new SolidColorBrush(AxesLabelColor);

            if (ShowXTickLabels)
            {
                var x2 = MaxX;
                // Uses <= so that a tick falling exactly on MaxX also gets a label, whereas the
                // grid lines stop before MaxX.
                while (mintickmaxx <= x2)
                {
                    var curx = mintickmaxx;
                    var screenx = ConvertXToPixel(curx);
                    string s;
                    // Whole values are printed without decimals. Otherwise the number of decimals
                    // grows as the spacing or the value gets smaller, such as 0.05 giving 3
                    // places.
                    if ((int)curx == curx)
                    {
                        s = string.Format("{0}", (int)curx);
                    }
                    else if (tickspacingx < 0.06 || curx < 0.01)
                    {
                        s = string.Format("{0:F3}", curx);
                    }
                    else if (tickspacingx < 0.6 || curx < 0.1)
                    {
                        s = string.Format("{0:F2}", curx);
                    }
                    else
                    {
                        s = string.Format("{0:F1}", curx);
                    }
                    // The en-US culture is fixed so that decimal points do not change with the
                    // user's locale.
                    var textWidth = new FormattedText(s, CultureInfo.GetCultureInfo("en-US"), FlowDirection.LeftToRight,
                        AxesTypeface, AxesTypefaceSize, labelslbrush);
                    // The label is centred under its tick and placed just below the plot area,
                    // inside the bottom padding.
                    drawingContext.DrawText(textWidth, new Point(screenx - (int)textWidth.Width / 2 - 2, Height - _bottomPadding + 1));
                    mintickmaxx += tickspacingx;
                }
            }

            if (!string.IsNullOrEmpty(XLabel))
            {
                var axisLabelExtents = new Rect(_leftPadding, Height - _bottomPadding, Width - _leftPadding - _rightPadding,
                    _bottomPadding);
                var labelFont = new FontRendering(LabelTypefaceSize, TextAlignment.Center, new TextDecorationCollection(), axeslbrush, AxesTypeface);
                using (var line = TextFormatter.Create().FormatLine(new CustomTextSource { Text = XLabel, FontRendering = labelFont },
                            0, axisLabelExtents.Width, new GenericTextParagraphProperties(FlowDirection.LeftToRight,
                                TextAlignment.Center, true, false, new GenericTextRunProperties(labelFont), TextWrapping.NoWrap, axisLabelExtents.Height, 0.0),
                            null))
                {
                    line.Draw(drawingContext, new Point(_leftPadding, Height - _bottomPadding), InvertAxes.None);
                }
            }

            if (!string.IsNullOrEmpty(Title))
            {
                var titleExtents = new Rect(_leftPadding, 0, Width - _leftPadding - _rightPadding, _topPadding);
                var titleFont = new FontRendering(TitleTypefaceSize, TextAlignment.Center, new TextDecorationCollection(), titlebrush, TitleTypeface);
                using (var line = TextFormatter.Create().FormatLine(new CustomTextSource { Text = Title, FontRendering = titleFont },
                            0, titleExtents.Width, new GenericTextParagraphProperties(FlowDirection.LeftToRight,
                                TextAlignment.Center, true, false, new GenericTextRunProperties(titleFont), TextWrapping.NoWrap, titleExtents.Height, 0.0),
                            null))
                {
                    line.Draw(drawingContext, new Point(_leftPadding, 0), InvertAxes.None);
                }
            }

            {
                var maxyLabelWidth = 0.0;
                // The units text sits about 10 pixels above the pixel row of MaxY and is drawn on
                // both sides, whether or not ShowRightYScale is set.
                var topYPos = (int)ConvertYToPixel(MaxY) - 10;
                var textWidth = new FormattedText(_yUnits,
                       CultureInfo.GetCultureInfo("en-US"), FlowDirection.LeftToRight,
                       LabelTypeface, LabelTypefaceSize, labelslbrush);

                drawingContext.DrawText(textWidth, new Point(_leftPadding - 2, topYPos - (int)textWidth.Height / 2 - 1));
                drawingContext.DrawText(textWidth,
                    new Point(Width - _rightPadding + 2, topYPos - (int)textWidth.Height / 2 - 1));

                mintickmaxy = origminy;
                while (mintickmaxy < MaxY)
                {
                    var cury = mintickmaxy;
                    var screeny = (int)ConvertYToPixel(cury);
                    topYPos = screeny;
                    string s;
                    if ((int)cury == cury)
                    {
                        s = string.Format("{0}", (int)cury);
                    }
                    else if (tickspacingy < .06)
                    {
                        s = string.Format("{0:F3}", cury);
                    }
                    else if (tickspacingy < .6)
                    {
                        s = string.Format("{0:F2}", cury);
                    }
                    else
                    {
                        s = string.Format("{0:F1}", cury);
                    }

                    textWidth = new FormattedText(s,
                        CultureInfo.GetCultureInfo("en-US"), FlowDirection.LeftToRight,
                        AxesTypeface, AxesTypefaceSize, labelslbrush);

                    // The widest Y tick label is tracked so the rotated Y label can be placed
                    // clear of the tick labels.
                    if (textWidth.Width > maxyLabelWidth)
                    {
                        maxyLabelWidth = textWidth.Width;
                    }

                    drawingContext.DrawText(textWidth,
                        new Point(_leftPadding - 2 - textWidth.Width, topYPos - (int)textWidth.Height / 2 - 1));

                    if (ShowRightYScale)
                    {
                        drawingContext.DrawText(textWidth,
                            new Point(Width - _rightPadding + 2, topYPos - (int)textWidth.Height / 2 - 1));
                    }

                    mintickmaxy += tickspacingy;
                }

                // Translating to the bottom-left and then rotating by -90 makes the text run
                // upward along the left side. The 20 matches the label box height.
                drawingContext.PushTransform(new TranslateTransform(_leftPadding - 20 - maxyLabelWidth - 5,
                    Height - _bottomPadding));
                drawingContext.PushTransform(new RotateTransform(-90));
                var axisLabelExtents = new Rect(0, 0, 20, Height - _bottomPadding - _topPadding);
                var labelFont = new FontRendering(LabelTypefaceSize, TextAlignment.Center, new TextDecorationCollection(), titlebrush, AxesTypeface);
                using (var line = TextFormatter.Create().FormatLine(new CustomTextSource { Text = YLabel, FontRendering = labelFont }, 0, axisLabelExtents.Height,
                            new GenericTextParagraphProperties(FlowDirection.LeftToRight, TextAlignment.Center, true, false,
                                new GenericTextRunProperties(labelFont),
                                TextWrapping.NoWrap, axisLabelExtents.Width, 0.0), null))
                {
                    line.Draw(drawingContext, new Point(0, 0), InvertAxes.None);
                }
                // Both transforms must be popped, or every later drawing call would be rotated and
                // shifted.
                drawingContext.Pop();
                drawingContext.Pop();
            }
        }

        /// <summary>
        /// Draws the background and calls other draw functions
        /// </summary>
        /// <param name="drawingContext">Context for plot drawing</param>
        protected virtual void DrawBackground(DrawingContext drawingContext)
        {
            // Drawing is skipped when the inner plot area would be under 10 pixels in either
            // direction.
            if (Width - _rightPadding - _leftPadding + 1 < 10 || Height - _bottomPadding - _topPadding + 1 < 10)
            {
                return;
            }

            var backgroundBrush = new SolidColorBrush(BackColor);
            var axisPen = new Pen(new SolidColorBrush(ForeColor), 1.0);

            // Background rectanlge
            drawingContext.DrawRectangle(backgroundBrush, null, new Rect(0, 0, Width, Height));

            // Region for graph
            var graphRegion = new Rect(_leftPadding, _topPadding, Width - _rightPadding - _leftPadding + 1,
                Height - _bottomPadding - _topPadding + 1);
            drawingContext.DrawRectangle(backgroundBrush, null, graphRegion);

            // Call sub-functions
            PlotLabels(drawingContext);
            DrawGridLines(drawingContext);

            // Draw border for the plot
            drawingContext.DrawRectangle(null, axisPen, graphRegion);
            // Two clips are pushed and never popped, so anything drawn later on this context stays
            // clipped to the graph region.
            drawingContext.PushClip(new RectangleGeometry(graphRegion));

            // Clipping Region
            var gRegionClip = new RectangleGeometry(new Rect(_leftPadding, _topPadding, Width - _rightPadding - _leftPadding + 1,
                Height - _bottomPadding - _topPadding + 1));
            drawingContext.PushClip(gRegionClip);
            foreach (var graphObject in GraphObjects)
            {
                
                // Each object gets the clip geometry so that it can also restrict its own output.
                graphObject.Draw(drawingContext, gRegionClip);
            }
        }

        /// <summary>
        /// Sets Scales to min and max specified without scaling
        /// </summary>
        /// <param name="minx">Min Val for X Axis</param>
        /// <param name="maxx">Max Val for X Axis</param>
        public virtual void SetUpXAxis(float minx, float maxx)
        {
            MinX = minx;
            MaxX = maxx;
            RecalculateAxes();
            RecalculateObjects();
        }

        /// <summary>
        /// Sets Scales to min and max specified without scaling
        /// </summary>
        /// <param name="miny">Min Val for Y Axis</param>
        /// <param name="maxy">Max Val for Y Axis</param>
        public virtual void SetUpYAxis(float miny, float maxy)
        {
            MinY = miny;
            MaxY = maxy;
            RecalculateAxes();
            RecalculateObjects();
        }

        /// <summary>
        /// Recalculates Scales X and Y
        /// </summary>
        public virtual void RecalculateAxes()
        {
            // Below 10 pixels the scales keep their previous values rather than being recomputed.
            if (Width < 10 || Height < 10)
                return;

            // Pixels per unit across the inner area. For example, width 300 with paddings 55 and
            // 10 over the range 0 to 100 gives 2.35. If the min equals the max, this becomes
            // Infinity.
            PxlPerX = (Width - _leftPadding - _rightPadding) / (MaxX - MinX);
            PxlPerY = (Height - _bottomPadding - _topPadding) / (MaxY - MinY);
        }

        /// <summary>
        /// Loops through and recalculates the data points on all objects
        /// </summary>
        public virtual void RecalculateObjects()
        {
            foreach (var graphObject in GraphObjects)
            {
                graphObject.Calculate();
            }
        }

        /// <summary>
        /// Converts double value to pixel value for drawing on the X-axis
        /// </summary>
        /// <param name="xval">Value to convert</param>
        /// <returns>Pixel value representation on the X-axis</returns>
        public double X2Pxl(double xval)
        {
            if (double.IsNaN(xval))
            {
                return 0;
            }

            // The offset is truncated to whole pixels so that the grid and objects land on pixel
            // boundaries.
            return _leftPadding + (int)((xval - MinX) * PxlPerX);
        }

        /// <summary>
        /// Converts pixel value to double value
        /// </summary>
        /// <param name="val">Pixel value to convert</param>
        /// <returns>The double value represented by the pixel</returns>
        public double Pxl2X(double val)
        {
            return ((val - _leftPadding) / PxlPerX) + MinX;
        }

        /// <summary>
        /// Converts double value to pixel value for drawing on the Y-axis
        /// </summary>
        /// <param name="yval">Value to convert</param>
        /// <returns>Pixel value representation on the Y-axis</returns>
        public double Y2Pxl(double yval)
        {
            if (double.IsNaN(yval))
            {
                return 0;
            }

            // The Y axis is flipped: larger values go toward the top of the area, up from the
            // bottom padding.
            return Height - _bottomPadding - (int)((yval - MinY) * PxlPerY);
        }

        /// <summary>
        /// Converts pixel value to double value
        /// </summary>
        /// <param name="val">Pixel value to convert</param>
        /// <returns>The double value represented by the pixel</returns>
        public double Pxl2Y(double val)
        {
            // This is the inverse of Y2Pxl, without the truncation to whole pixels.
            return MinY - ((val - (Height - _bottomPadding)) / PxlPerY);
        }

        /// <summary>
        /// Auto scales axes to reasonable values for all data plotted
        /// </summary>
        public virtual void AutoScaleAxes()
        {
            var minx = Double.MaxValue;
            var maxx = Double.MinValue;
            var miny = Double.MaxValue;
            var maxy = Double.MinValue;

            foreach (var o in GraphObjects)
            {
                double newval = o.GetMinXVal();
                // Objects whose minimum X is Single.MaxValue are skipped entirely. This is taken
                // to mean the object has no data.
                if (newval != Single.MaxValue)
                {
                    if (newval < minx)
                    {
                        minx = newval;
                    }
                    newval = o.GetMaxXVal();
                    if (newval > maxx)
                    {
                        maxx = newval;
                    }
                    newval = o.GetMinYVal();
                    if (newval < miny)
                    {
                        miny = newval;
                    }
                    newval = o.GetMaxYVal();
                    if (newval > maxy)
                    {
                        maxy = newval;
                    }
                }
            }

            // X is changed only for a non-empty, non-degenerate range. With no objects, the
            // previous limits stay.
            if (minx < maxx)
            {
                MinX = minx;
                MaxX = maxx;
            }

            // A flat Y series is widened by 1 so that the range below is not zero.
            if (miny == maxy)
            {
                ++maxy;
            }

            if (miny < maxy)
            {
                var yRange = maxy - miny;
                // A 10% margin on each side. For example, 0 to 50 becomes -5 to 55.
                MinY = miny - 0.10f * yRange;
                MaxY = maxy + 0.10f * yRange;
            }
            RecalculateAxes();
            RecalculateObjects();
        }

        /// <summary>
        /// Generates a bitmap of the plot at its current width and height.
        /// </summary>
        /// <returns>Returns a bitmap.</returns>
        public BitmapSource DrawToBitmapSource()
        {
            return CreateBitmap(Width, Height, 96, DrawBackground);
        }

        /// <summary>
        /// Draws the current plot to the specified device context.
        /// </summary>
        /// <param name="g">Output drawing context (device context).</param>
        public void DrawToDrawingContext(DrawingContext g)
        {
            DrawBackground(g);
        }
        #endregion

        /// <summary>
        /// The image is filled with white before rendering, so areas the plot does not paint come
        /// out white rather than transparent.
        /// </summary>
        public static BitmapSource CreateBitmap(int width, int height, double dpi, Action<DrawingContext> render)
        {
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                context.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, height));
                render(context);
            }
            // RenderTargetBitmap needs a width and height of at least 1, so a zero-sized plot will
            // throw here.
            var bmp = new RenderTargetBitmap(width, height, dpi, dpi, PixelFormats.Default);
            bmp.Render(visual);
            return bmp;
        }
        /// <summary>
        /// Sets up axes by specifying the range.
        /// </summary>
        /// <param name="minx">Minimum x value</param>
        /// <param name="maxx">Maximum x value</param>
        /// <param name="miny">Minimum y value</param>
        /// <param name="maxy">Maximum y value</param>
        public void SetUpAxes(float minx, float maxx, float miny, float maxy)
        {
            MinX = minx;
            MaxX = maxx;
            MinY = miny;
            MaxY = maxy;
            SetUpAxes();
        }

        /// <summary>
        /// Sets up axes without scaling.
        /// </summary>
        public void SetUpAxes()
        {
            RecalculateAxes();
            RecalculateObjects();
        }

        /// <summary>
        /// Convert x value to pixel position.
        /// </summary>
        /// <param name="xval">x value.</param>
        /// <returns>Pixel position.</returns>
        public double ConvertXToPixel(double xval)
        {
            if (xval != xval)
            {
                return 0;
            }
            return _leftPadding + (int)((xval - MinX) * PxlPerX);
        }

        /// <summary>
        /// Convert y value to pixel position.
        /// </summary>
        /// <param name="yval">y value.</param>
        /// <returns>Pixel position.</returns>
        public double ConvertYToPixel(double yval)
        {
            if (yval != yval)
            {
                return 0;
            }
            return Height - _bottomPadding - (int)((yval - MinY) * PxlPerY);
        }

        /// <summary>
        /// Convert pixel position to x value.
        /// </summary>
        /// <param name="val">Pixel position.</param>
        /// <returns>The x value at the pixel position.</returns>
        public double ConvertPixelToX(int val)
        {
            return ((val - _leftPadding) / PxlPerX) + MinX;
        }

        /// <summary>
        /// Convet pixel position to y value.
        /// </summary>
        /// <param name="val">Pixel position.</param>
        /// <returns>The y value at the pixel position.</returns>
        public double ConvertPixelToY(int val)
        {
            // This measures from MaxY using the bottom padding, so it does not mirror
            // ConvertYToPixel.
            return MaxY - ((val - _bottomPadding) / PxlPerY);
        }

        /// <summary>
        /// Convert a graph position to a screen position.
        /// </summary>
        /// <param name="fpoint">Graph position.</param>
        /// <returns>Screen position.</returns>
        public Point GraphToScreen(Point fpoint)
        {
            return new Point(ConvertXToPixel(fpoint.X), ConvertYToPixel(fpoint.Y));
        }

        internal void RemoveObject(GraphObject graphObject)
        {
            GraphObjects.Remove(graphObject);
        }

        internal void AddObject(GraphObject graphObject)
        {
            GraphObjects.Add(graphObject);
        }

        /// <summary>
        /// Missing parent directories are created. An existing file is overwritten, and other
        /// access is blocked while it is being written.
        /// </summary>
        public void SaveToXml(string fileName, string colName, bool reversed)
        {
            var dirName = Path.GetDirectoryName(fileName);
            if(!string.IsNullOrEmpty(dirName) && !Directory.Exists(dirName))
                Directory.CreateDirectory(dirName);
            using (var stream = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                SaveToXmlStream(stream, colName, reversed);
                stream.Flush();
                stream.Close();
            }
        }

        public void SaveToXmlStream(Stream stream, string colName, bool reversed)
        {
            var doc = new XDocument(
                new XComment("Ralnedex RTA Data"));

            var data = new XElement("Data",
                    new XAttribute("XLabel", XLabel),
                    new XAttribute("YLabel", YLabel),
                    new XAttribute("Title", Title)
                    );

            var cnt = 0;
            foreach (var graphObject in GraphObjects)
            {
                // Only box-plot objects that opt in are written. Row keys count only the objects
                // actually serialized, starting at 1.
                if (!(graphObject is SimpleBoxPlotObject) || !((SimpleBoxPlotObject)graphObject).SerializeToXml)
                    continue;
                var dataPoint = graphObject.SaveToXElement(colName, (++cnt).ToString());

                if (dataPoint != null)
                {
                    // When reversed, each element is put first, so the file lists the objects in
                    // the opposite order from GraphObjects.
                    if (reversed)
                    {
                        data.AddFirst(dataPoint);
                    }
                    else
                    {
                        data.Add(dataPoint);
                    }
                }
            }

            doc.Add(data);
            doc.Declaration = new XDeclaration("1.0", "utf-8", "true");

            using (var writer = XmlWriter.Create(stream))
            {
                doc.Save(writer);
                writer.Flush();
                writer.Close();
            }
        }
    }

    /// <summary>
    /// Base class for anything drawn inside a SimplePlot. Calculate is called again after every
    /// axis or size change.
    /// </summary>
    public abstract class GraphObject
    {
        protected SimplePlot SimplePlot;

        /// <summary>
        /// Calculates the positions of the object.
        /// </summary>
        public abstract void Calculate();

        /// <summary>
        /// Draws the object.
        /// </summary>
        /// <param name="g">Device context.</param>
        /// <param name="clippingRegion">Region in which to clip the object to.</param>
        public abstract void Draw(DrawingContext g, RectangleGeometry clippingRegion);

        /// <summary>
        /// Constructor.
        /// </summary>
        protected GraphObject()
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="simplePlot">Plot to draw to.</param>
        protected GraphObject(SimplePlot simplePlot)
        {
            SimplePlot = simplePlot;
        }

        public SimplePlot PlotObject
        {
            get
            {
                return SimplePlot;
            }
            set
            {
                if (SimplePlot != null)
                {
                    SimplePlot.RemoveObject(this);
                }
                SimplePlot = value;
                // Assigning null throws here after the object has already been removed from its
                // old plot.
                SimplePlot.AddObject(this);
            }
        }

        /// <summary>
        /// The default 0 bounds still count in AutoScaleAxes, so they pull the auto-scaled range
        /// toward 0.
        /// </summary>
        public virtual double GetMinXVal()
        {
            return 0;
        }

        public virtual double GetMaxXVal()
        {
            return 0;
        }

        public virtual double GetMinYVal()
        {
            return 0;
        }

        public virtual double GetMaxYVal()
        {
            return 0;
        }

        public virtual XElement SaveToXElement(string colName, string rowKey)
        {
            return null;
        }
 
        public virtual bool OnMouseUp(int x, int y)
        {
            return false;
        }

        public virtual bool OnMouseDown(int x, int y)
        {
            return false;
        }

        public virtual string OnMouseMove(int x, int y)
        {
            return null;
        }
    }
}

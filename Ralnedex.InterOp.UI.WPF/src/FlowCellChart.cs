using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using InterOp.Plot.Logic;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;

namespace Ralnedex.InterOp.UI.WPF
{
    /// <summary>
    /// Draws a flow cell view.
    /// NumLanes is a public property of this class, numRows and numCols are passed into the constructor.
    /// Then set up at least one call to AddData() before calling Draw().
    /// </summary>
    public class FlowCellChart
    {
        #region Members
        /// <summary> The gap between lanes, expressed as a percentage of the lane width </summary>
        private const float GapPercentage = 0.2f;

        /// <summary> The lane width to height aspect ratio </summary>
        private const float AspectRatio = 3.1249998f;

        /// <summary> The font size for the numbering on the legend axis </summary>
        private const double FontSize = 11;

        /// <summary> The font size for the title above the chart </summary>
        private const double TitleSize = 12;

        /// <summary> top padding on the legend </summary>
        private int _legendTopPadding = 26;

        /// <summary> left padding on the legend </summary>
        private int _legendLeftPadding = 30;

        /// <summary> vertical padding of the chart </summary>
        private int _verticalBorder = 26;

        /// <summary> horizontal padding of the chart </summary>
        private int _horizontalBorder = 20;

        /// <summary> Bad tiles that do not have any valid data values </summary>
        protected Dictionary<string, DataTileObject> BadTiles = new Dictionary<string, DataTileObject>();

        /// <summary> The range of values to be represented </summary>
        protected ColorGradientWpf ColorGradient = new ColorGradientWpf();

        /// <summary> The calculated and total height of the chart </summary>
        protected int CalcHeight, Height;

        /// <summary> Spacing between lanes </summary>
        protected int LaneSpacing;

        /// <summary> the width of each flowcell lane in the chart </summary>
        protected int LaneW;

        /// <summary> the data to be rendered </summary>
        protected FlowcellData Data;

        /// <summary> sections per lane, lanes per section and the tile count </summary>
        protected int SectionsPerLane, LanePerSection, TileCount;

        /// <summary> the width of the chart </summary>
        protected int CalcWidth, Width;

        /// <summary> the width of each flowcell column in the chart </summary>
        protected float ColWidth;

        /// <summary> the height of each flowcell row in the chart </summary>
        protected float RowHeight;

        /// <summary> The number of lanes in a flowcell </summary>
        protected int _NumLanes = 8;

        /// <summary> Number of columns per lane </summary>
        protected int _colsPerLane = 2;

        /// <summary> Number of rows per column </summary>
        protected int _rowsPerCol = 60;

        /// <summary> Number of subtile bins in x </summary>
        protected int NumXBins = 1;

        /// <summary> Number of subtile bins in y </summary>
        protected int NumYBins = 1;

        /// <summary> location, numbering, identifier for each tile.  </summary>
        protected List<TileObjectWpf> Tiles = new List<TileObjectWpf>();

        /// <summary> The foreground color </summary>
        Color _foreColor = Color.FromRgb(0x44, 0x44, 0x44);

        /// <summary> The units </summary>
        string _strUnits = "";

        /// <summary> The first title </summary>
        string _title1 = "";

        /// <summary> The second title </summary>
        string _title2 = "";

        #endregion

        #region Constructors
        /// <summary>
        /// A simple class to control the display of a flow cell chart
        /// </summary>
        /// <param name="width">The width of the view in pixels</param>
        /// <param name="height">The height of the view in pixels</param>
        /// <param name="rowsPerCol">The number of rows per tile</param>
        /// <param name="colsPerLane">The number of columns per lane</param>
        public FlowCellChart(int width, int height, int rowsPerCol, int colsPerLane)
        {
            ColOffset = 0;
            Height = height;
            Width = width;
            _rowsPerCol = rowsPerCol;
            _colsPerLane = colsPerLane;
            // The chart starts with one x bin and one y bin, so every tile is drawn as a single
            // block until a layout with subtiles is set.
            Data = new FlowcellData(_NumLanes, _colsPerLane, _rowsPerCol, 1, 1);
        }

        /// <summary>
        /// Sets the layout of the flowcell
        /// </summary>
        /// <param name="rowsPerCol">The number of rows per tile</param>
        /// <param name="colsPerLane">The number of tile</param>
        public void SetLayout(int rowsPerCol, int colsPerLane)
        {

            _rowsPerCol = rowsPerCol;
            _colsPerLane = colsPerLane;
            SectionsPerLane = 0;
            LanePerSection = 0;
            TileCount = 0;
            // This resets the bin counts in the new data to 1 but leaves NumXBins and NumYBins as
            // they were, so a later subtile layout must set them again.
            Data = new FlowcellData(_NumLanes, _colsPerLane, _rowsPerCol, 1, 1);
        }

        /// <summary>
        /// Sets the layout of the flowcell
        /// </summary>
        /// <param name="rowsPerCol">The number of rows per tile</param>
        /// <param name="colsPerLane">The number of columns per tile</param>
        /// <param name="tileCount">The number of tiles</param>
        /// <param name="sectionsPerLane">The number of sections per lane</param>
        /// <param name="lanePerSection">The number of lanes per section</param>
        public void SetLayout(int rowsPerCol, int colsPerLane, int tileCount, int sectionsPerLane, int lanePerSection)
        {
            SectionsPerLane = sectionsPerLane;
            LanePerSection = lanePerSection;
            TileCount = tileCount;
            _rowsPerCol = rowsPerCol;
            _colsPerLane = colsPerLane;
            Data = new FlowcellData(_NumLanes, _colsPerLane, _rowsPerCol, 1, 1);
            // A sectioned layout is kept only when the tiles per section times the section count
            // equals the rows per column; otherwise the simple overload runs again and clears the
            // section settings. For example, 3 tiles per section and 2 sections fit 6 rows, while
            // 3 and 2 against 8 rows do not.
            if (TileCount * SectionsPerLane != _rowsPerCol)
                SetLayout(rowsPerCol, colsPerLane);
        }

        /// <summary>
        /// Sets the layout of the flowcell including subtiles
        /// </summary>
        /// <param name="rowsPerCol">The number of rows per tile</param>
        /// <param name="colsPerLane">The number of columns per tile</param>
        /// <param name="numXBins">The number of x subtiles</param>
        /// <param name="numYBins">The number of y subtiles</param>
        public void SetLayout(int rowsPerCol, int colsPerLane, int numXBins, int numYBins)
        {
            _rowsPerCol = rowsPerCol;
            _colsPerLane = colsPerLane;
            SectionsPerLane = 0;
            LanePerSection = 0;
            TileCount = 0;
            NumXBins = numXBins;
            NumYBins = numYBins;
            Data = new FlowcellData(_NumLanes, _colsPerLane, _rowsPerCol, numXBins, numYBins);
        }

        /// <summary>
        /// Sets the layout of the flowcell including subtiles
        /// </summary>
        /// <param name="rowsPerCol">The number of rows per tile</param>
        /// <param name="colsPerLane">The number of columns per tile</param>
        /// <param name="tileCount">The number of tiles</param>
        /// <param name="sectionsPerLane">The number of sections per lane</param>
        /// <param name="lanePerSection">The number of lanes per section</param>
        /// <param name="numXBins">The number of x subtiles</param>
        /// <param name="numYBins">The number of y subtiles</param>
        public void SetLayout(int rowsPerCol, int colsPerLane, int tileCount, int sectionsPerLane, int lanePerSection, int numXBins, int numYBins)
        {
            SectionsPerLane = sectionsPerLane;
            LanePerSection = lanePerSection;
            TileCount = tileCount;
            _rowsPerCol = rowsPerCol;
            _colsPerLane = colsPerLane;
            NumXBins = numXBins;
            NumYBins = numYBins;
            Data = new FlowcellData(_NumLanes, _colsPerLane, _rowsPerCol, numXBins, numYBins);
            // The fallback calls the two-argument overload, so a mismatch also drops the subtile
            // counts from the new data. NumXBins and NumYBins keep the values set just above.
            if (TileCount * SectionsPerLane != _rowsPerCol)
                SetLayout(rowsPerCol, colsPerLane);
        }
        #endregion
        #region Properties
        /// <summary>
        /// The number of rows per tile
        /// </summary>
        public int RowsPerCol
        {
            get { return _rowsPerCol; }
            // Every change to the shape replaces Data with an empty one at one bin per tile, so
            // any data added earlier is lost and AddData must run again.
            set { _rowsPerCol = value; Data = new FlowcellData(_NumLanes, _colsPerLane, _rowsPerCol, 1, 1); }
        }
        /// <summary>
        /// The number of columns per lane
        /// </summary>
        public int ColsPerLane
        {
            get { return _colsPerLane; }
            set { _colsPerLane = value; Data = new FlowcellData(_NumLanes, _colsPerLane, _rowsPerCol, 1, 1); }
        }
        /// <summary>
        /// The column offset
        /// </summary>
        public int ColOffset { get; set; }

        /// <summary>
        /// The number of lanes in a flowcell
        /// </summary>
        public int NumLanes
        {
            get { return _NumLanes; }
            set { _NumLanes = value; Data = new FlowcellData(_NumLanes, _colsPerLane, _rowsPerCol, 1, 1); }
        }

        /// <summary>
        /// The color of the axes and lines
        /// </summary>
        public Color ForeColor
        {
            get { return _foreColor; }
            set { _foreColor = value; }
        }

        /// <summary>
        /// An array of ordered colors that represent the values
        /// </summary>
        public Color[] Colors
        {
            get { return ColorGradient.Colors; }
            set { ColorGradient.Colors = value; }
        }

        /// <summary>
        /// The mimimum y value
        /// </summary>
        public float Min
        {
            get { return (float)ColorGradient.MinValue; }
        }
        /// <summary>
        /// The maximum y value
        /// </summary>
        public float Max
        {
            get { return (float)ColorGradient.MaxValue; }
        }
        /// <summary>
        /// The left edge in pixels of the legend
        /// </summary>
        public float LegendLeft
        {
            get { return CalcWidth + _legendLeftPadding; }
        }
        /// <summary>
        /// The number of pixels per y tick
        /// </summary>
        public float PxlPerY
        {
            get
            {
                float min = _legendTopPadding;
                float max = CalcHeight - _legendTopPadding;
                // If Max equals Min this divides by zero. SetScale prevents that by widening an
                // equal pair to min-1 and max+1.
                return (max - min) / (Max - Min);
            }
        }
        /// <summary>
        /// The first title
        /// </summary>
        public string Title1
        {
            get { return _title1; }
            set { _title1 = value; }
        }
        /// <summary>
        /// The second title
        /// </summary>
        public string Title2
        {
            get { return _title2; }
            set { _title2 = value; }
        }
        /// <summary>
        /// The units
        /// </summary>
        public string StrUnits
        {
            get { return _strUnits; }
            set { _strUnits = value; }
        }

        /// <summary>
        /// Vertical spacing between the top and bottom edge of the flow cell and its bounding rectangle.
        /// </summary>
        public int VerticalBorder
        {
            get
            {
                return _verticalBorder;
            }

            set
            {
                _verticalBorder = value;
            }
        }
        /// <summary>
        /// Horizontal spacing between the left and right edges of the flow cell and its bounding rectangle.
        /// </summary>
        public int HorizontalBorder
        {
            get
            {
                return _horizontalBorder;
            }

            set
            {
                _horizontalBorder = value;
            }
        }
        /// <summary>
        /// Vertical spacing between the top and bottom edge of the legend and its bounding rectangle. 
        /// </summary>
        public int LegendTopPadding
        {
            get { return _legendTopPadding;}
            set { _legendTopPadding = value; }
        }
        /// <summary>
        /// Horizontal spacing between the side of the flow cell and the legend.
        /// </summary>
        public int LegendLeftPadding
        {
            get{ return _legendLeftPadding; }
            set{ _legendLeftPadding = value;}
        }
        #endregion

        #region Public member functions
        /// <summary>
        /// Manually sets the bounding rectangle containing the FlowCellChart.
        /// </summary>
        /// <param name="width">The width in pixels</param>
        /// <param name="height">The height in pixels</param>
        public void SetSize(int width, int height)
        {
            Height = height;
            Width = width;
        }

        /// <summary>
        /// Remove all pending data
        /// </summary>
        public void ClearData()
        {
            // After this, Draw, PtInWhichTile and the tile lookups all read Data, so AddData or a
            // layout call has to run before the next draw.
            Data = null;
            BadTiles.Clear();
        }

        /// <summary>
        /// Sets, appends, or updates the underlying data
        /// </summary>
        /// <param name="data">the current data</param>
        public void AddData(FlowcellData data)
        {
            // The given object replaces the current data instead of being merged into it. A null
            // title or subtitle keeps the title already shown.
            Data = data;
            if (data.Title != null)
                Title1 = data.Title;
            if (data.Subtitle != null)
                Title2 = data.Subtitle;
        }

        /// <summary>
        /// Adds a bad tile with value to the outlier group.
        /// </summary>
        /// <param name="lane">lane</param>
        /// <param name="tile">tile</param>
        /// <param name="displayTile">display tile number</param>
        /// <param name="value">value</param>
        public void AddBadTile(int lane, int tile, int displayTile, float value)
        {
            // The key has the same "lane_tile" form that ConstructKey builds, so lookups at draw
            // time find these entries. Adding the same lane and tile again replaces the earlier
            // value.
            var key = lane + "_" + tile;
            var dtObj = new DataTileObject(displayTile, value);
            if (BadTiles.ContainsKey(key))
                BadTiles[key] = dtObj;
            else
                BadTiles.Add(key, dtObj);
        }

        /// <summary>
        /// Set the range of values
        /// </summary>
        /// <param name="min">The minimum value allowed</param>
        /// <param name="max">The maximum value allowed</param>
        public void SetScale(float min, float max)
        {
            // An equal pair would leave the scale with zero height. For example, 5 and 5 become 4
            // and 6.
            if (min == max)
            {
                max = min + 1;
                min = min - 1;
            }

            ColorGradient.MinValue = min;
            ColorGradient.MaxValue = max;
        }

        /// <summary>
        /// Gets the y value for the pixel position.  If the position is off the axis, returns either
        /// the min or max value.
        /// </summary>
        /// <param name="pxly">The pixel position</param>
        /// <returns>The y value corresponding to the given pixel position.</returns>
        public float Pxl2Y(float pxly)
        {
            float minv = (float)ColorGradient.MinValue, maxv = (float)ColorGradient.MaxValue;
            float min = _legendTopPadding;
            float max = CalcHeight - _legendTopPadding;
            // Pixel rows grow downward while values grow upward, so a point above the legend gives
            // the maximum and a point below it gives the minimum.
            if (pxly < min)
                return maxv;
            if (pxly > max)
                return minv;
            // Example: with a top padding of 26 and CalcHeight 426 the axis spans pixels 26 to
            // 400. Pixel 213 is halfway, so on a 0 to 10 scale it maps to 5.
            return maxv - ((pxly - min) / (max - min)) * (maxv - minv);
        }
        /// <summary>
        /// Gets the pixel position corresponding to a y value.
        /// If the value is out of range, the min or max pixel position will be returned.
        /// </summary>
        /// <param name="y">The y value.</param>
        /// <returns>The pixel position corresponding to a y value.</returns>
        public float Y2Pxl(float y)
        {
            float minv = (float)ColorGradient.MinValue, maxv = (float)ColorGradient.MaxValue;
            float min = _legendTopPadding;
            float max = CalcHeight - _legendTopPadding;
            // Out-of-range values are clamped to the ends of the axis, the same way Pxl2Y clamps
            // pixels.
            if (y < minv)
                return max;
            if (y > maxv)
                return min;
            return max - ((y - minv) / (maxv - minv)) * (max - min);
        }

        /// <summary>
        /// Draw to the given graphics surface.
        /// </summary>
        /// <param name="drawingContext">The object to draw to</param>
        public void Draw(DrawingContext drawingContext)
        {
            // A height of zero or less would give a negative tile area, so nothing is drawn.
            if (Height <= 0)
                return;
            // Calculate rebuilds Tiles from the current size and layout, which clears any Selected
            // flags set on the earlier tile objects.
            Calculate();
            // The clip is one pixel taller than the grid so the bottom edge of the last row of
            // tile outlines still shows.
            drawingContext.PushClip(new RectangleGeometry(new Rect(_horizontalBorder, _verticalBorder, CalcWidth, CalcHeight + 1)));
            foreach (var I in Tiles)
            {
                // Each tile is split into NumXBins by NumYBins cells, using the counts stored in
                // Data rather than in this class, and each cell is coloured from its own value.
                for (int i = 0; i < Data.NumXBins; ++i)
                {
                    for (int j = 0; j < Data.NumYBins; ++j)
                    {
                        var rect = new Rect(I.Bounds.Left + (i * I.Bounds.Width / Data.NumXBins),
                                            I.Bounds.Top + (j * I.Bounds.Height / Data.NumYBins),
                                            I.Bounds.Width / Data.NumXBins,
                                            I.Bounds.Height / Data.NumYBins);
                        var brd = GetBrushForTileIndex(I.Lane, I.Tile, i, j);
                        drawingContext.DrawRectangle(brd, null, rect);
                    }
                }
                // The outline is drawn after the cells so the fills do not cover it.
                drawingContext.DrawRectangle(null, new Pen(new SolidColorBrush(_foreColor), 1), I.Bounds);
            }

            // Selected tiles get a second pass so their yellow borders sit on top of every
            // neighbour's plain outline.
            foreach (var I in Tiles)
            {
                if (!I.Selected)
                    continue;
                Pen p = new Pen(Brushes.Yellow, 2);
                drawingContext.DrawRectangle(null, p, I.Bounds);
            }
            // The clip must be removed before the legend and titles are drawn, because they lie
            // outside the grid rectangle.
            drawingContext.Pop();
            DrawLegend(drawingContext, CalcWidth + _legendLeftPadding, _legendTopPadding, CalcHeight);


            // draws the titles above the chart
            var bounds = new Rect(0,0,CalcWidth + _horizontalBorder,_verticalBorder/2);
            var render = new FontRendering(TitleSize, TextAlignment.Center, new TextDecorationCollection(),
                new SolidColorBrush(_foreColor), new Typeface("Arial"));
            using (var textLine = System.Windows.Media.TextFormatting.TextFormatter.Create().FormatLine(
                new CustomTextSource
                    {
                        Text = _title1,
                        FontRendering = render
                    }, 0, bounds.Width, new GenericTextParagraphProperties(
                                            FlowDirection.LeftToRight, TextAlignment.Center, true,
                                                     false,
                                                     new GenericTextRunProperties(render),
                                                     TextWrapping.NoWrap, bounds.Height, 0), null))
            {
                textLine.Draw(drawingContext, new Point(0, 0), System.Windows.Media.TextFormatting.InvertAxes.None);
            }
            bounds = new Rect(0,0,CalcWidth + _horizontalBorder,_verticalBorder/2);
            render = new FontRendering(FontSize, TextAlignment.Center, new TextDecorationCollection(),
                new SolidColorBrush(_foreColor), new Typeface("Arial"));
            using (var textLine = System.Windows.Media.TextFormatting.TextFormatter.Create().FormatLine(
                new CustomTextSource
                {
                    Text = _title2,
                    FontRendering = render
                }, 0, bounds.Width, new GenericTextParagraphProperties(
                                        FlowDirection.LeftToRight, TextAlignment.Center, true,
                                                 false,
                                                 new GenericTextRunProperties(render),
                                                 TextWrapping.NoWrap, bounds.Height, 0),
                    null))
            {
                // The second title starts halfway down the top border, directly under the first.
                textLine.Draw(drawingContext, new Point(0, _verticalBorder/2), System.Windows.Media.TextFormatting.InvertAxes.None);
            }
        }

        /// <summary>
        /// Finds the tile corresponding to a given cursor position.
        /// </summary>
        /// <param name="x">The x position of the cursor</param>
        /// <param name="y">The y position of the cursor</param>
        /// <param name="outputValue">Whether the value of the tile should be shown</param>
        /// <returns>the tile corresponding to cursor position.</returns>
        public TileObjectWpf PtInWhichTile(float x, float y, out bool outputValue)
        {
            outputValue = true;
            foreach (TileObjectWpf I in Tiles)
            {
                if (!I.Bounds.Contains(x, y))
                    continue;

                // if whole lane selected, don't need to output points.
                if(Data.NumXBins > 1 || Data.NumYBins > 1)
                {
                    outputValue = false;
                    if (Data.LaneCount == 1 && Data.RowCount == 1)
                    {
                        outputValue = true;
                        // A point on the right or bottom edge would compute an index equal to the
                        // bin count, so the index is clamped to the last bin. For example, with 4
                        // bins, x at the right edge gives 4, which becomes 3.
                        int subTileX = (int)((x - I.Bounds.Left) * Data.NumXBins / I.Bounds.Width);
                        if (subTileX >= Data.NumXBins)
                            subTileX = Data.NumXBins - 1;
                        int subTileY = (int)((y - I.Bounds.Top) * Data.NumYBins / I.Bounds.Height);
                        if (subTileY >= Data.NumYBins)
                            subTileY = Data.NumYBins - 1;
                        return new SubtileObjectWpf(I.Lane, I.Tile, I.Bounds, subTileX, subTileY);
                    }
                }
                return I;
            }
            // Null means the point is outside every tile, including the gaps between lanes.
            return null;
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        protected class ColorGradientWpf
        {
            protected Color[] GradientColors;
            protected Color[] BoundingColorWorker = new Color[2];
            protected double[] BoundingValsWorker = new double[2];
            protected double _MinValue;
            protected Color[] OutlierTileColor = new Color[2];
            protected double _MaxValue = 1.0;
            protected bool BAutoScale = true;

            /// <summary>
            /// Sets object color and value arrays.
            /// </summary>
            public ColorGradientWpf()
            {
                // The default scale runs through eight colours from violet to orange, low values
                // to high.
                GradientColors = new[] { System.Windows.Media.Colors.BlueViolet, System.Windows.Media.Colors.Blue, System.Windows.Media.Colors.Aqua, System.Windows.Media.Colors.LightGreen, System.Windows.Media.Colors.LimeGreen, System.Windows.Media.Colors.Lime, System.Windows.Media.Colors.Yellow, System.Windows.Media.Colors.Orange };
                // Black is returned for values below the range and red for values above it;
                // GetBoundingColors keeps values near the ends inside the range.
                OutlierTileColor[0] = System.Windows.Media.Colors.Black;
                OutlierTileColor[1] = System.Windows.Media.Colors.Red;
            }

            /// <summary>
            /// Used if want to explicitly pass in number of colors
            /// </summary>
            /// <param name="numColors">array size</param>
            public ColorGradientWpf(int numColors)
            {
                GradientColors = new Color[numColors];
            }

            /// <summary>
            /// Gets or sets the specified color in array
            /// </summary>
            /// <param name="i">The index.</param>
            /// <returns>Specified Color.</returns>
            public Color this[int i]
            {
                get
                {
                    if (GradientColors == null)
                        throw new Exception("Color contour array is null.");

                    // Only the upper bound is checked here. A negative index goes straight to the
                    // array access.
                    if (i >= GradientColors.Length)
                        throw new Exception("Exceeded bounds of color contour array.");

                    return GradientColors[i];
                }
                set
                {
                    if (GradientColors == null)
                        throw new Exception("Color contour array is null.");

                    if (i >= GradientColors.Length)
                        throw new Exception("Exceeded bounds of color contour array.");

                    GradientColors[i] = value;
                }
            }
            /// <summary>
            /// The minimum value to be represented
            /// </summary>
            public double MinValue
            {
                get { return _MinValue; }
                set
                {
                    if (double.IsNaN(value) || double.IsInfinity(value))
                        throw new Exception("Invalid value for MinValue. Value cannot be a NaN or infinity.");
                    _MinValue = value;
                }
            }

            /// <summary>
            /// The maximum value to be represented
            /// </summary>
            public double MaxValue
            {
                get { return _MaxValue; }
                set
                {
                    if (double.IsNaN(value) || double.IsInfinity(value))
                        throw new Exception("Invalid value for MaxValue. Value cannot be a NaN or infinity.");
                    _MaxValue = value;
                }
            }

            /// <summary>
            /// Gets or sets an array of colors that are used to represemt the values
            /// </summary>
            public Color[] Colors
            {
                get { return GradientColors; }
                // Setting null is ignored, so there is always a colour array once the default
                // constructor has run.
                set { if (value != null) GradientColors = value; }
            }

            /// <summary>
            /// Returns the gradient color corresponding to a particular value.
            /// </summary>
            /// <param name="val">The value.</param>
            /// <returns>The gradient color.</returns>
            public Color GetGradientColor(double val)
            {
                // A reversed range is swapped in place, so MinValue and MaxValue may read
                // differently after the first colour lookup.
                if (_MaxValue < _MinValue)
                {
                    double tmp;
                    tmp = _MaxValue;
                    _MaxValue = _MinValue;
                    _MinValue = tmp;
                }

                // The first lookup rounds the range outward to tidy step multiples, one time only.
                // Later changes to MinValue or MaxValue are used exactly as given.
                if (BAutoScale)
                {
                    double step = CalculateAxisStepSize(_MinValue, _MaxValue, 10);
                    // Example: 0.3 to 9.7 gives a step of 1, so the range becomes 0 to 10.
                    FindMinMax(ref _MinValue, ref _MaxValue, step);
                    BAutoScale = false;
                }

                if (GradientColors == null)
                    throw new Exception("Gradient color array is null (ColorGradientWpf object).");

                // If the color array only has 1 color, just return that color
                if (GradientColors.Length == 1)
                    return GradientColors[0];

                GetBoundingColors(val);
                return (InterpolateLinearColor(val,
                    BoundingColorWorker[0], BoundingValsWorker[0],
                    BoundingColorWorker[1], BoundingValsWorker[1]));
            }


            /// <summary>
            /// Gets the bounding colors for a value.
            /// </summary>
            /// <param name="val">The value.</param>
            protected void GetBoundingColors(double val)
            {
                // With two colours, the whole range blends from the first colour to the second.
                if (GradientColors.Length == 2)
                {
                    BoundingColorWorker[0] = GradientColors[0];
                    BoundingColorWorker[1] = GradientColors[1];
                    BoundingValsWorker[0] = _MinValue;
                    BoundingValsWorker[1] = _MaxValue;
                    return;
                }

                // The colours are spaced evenly over the range. Eight colours on 0 to 7 put one
                // colour at each whole number.
                double step = (_MaxValue - _MinValue) / (GradientColors.Length - 1);
                double stepVal = _MinValue;

                // Values at or beyond the ends use the last or first pair, so interpolation sends
                // anything outside the range to the outlier colours.
                if (val >= _MaxValue)
                {
                    BoundingColorWorker[0] = GradientColors[GradientColors.Length - 2];
                    BoundingColorWorker[1] = GradientColors[GradientColors.Length - 1];
                    BoundingValsWorker[0] = _MaxValue - step;
                    BoundingValsWorker[1] = _MaxValue;
                    return;
                }

                if (val <= _MinValue)
                {
                    BoundingColorWorker[0] = GradientColors[0];
                    BoundingColorWorker[1] = GradientColors[1];
                    BoundingValsWorker[0] = _MinValue;
                    BoundingValsWorker[1] = _MinValue + step;
                    return;
                }

                for (int i = 0; i < GradientColors.Length; i++)
                {
                    if (stepVal <= val &&
                        stepVal + step >= val)
                    {
                        BoundingColorWorker[0] = GradientColors[i];
                        BoundingValsWorker[0] = stepVal;
                        BoundingColorWorker[1] = GradientColors[i + 1];
                        BoundingValsWorker[1] = stepVal + step;
                        return;
                    }

                    stepVal += step;
                }

                // This is reached only if a rounding gap lets a value fall between steps. The
                // bounding values from the previous call are left in place.
                BoundingColorWorker[0] = GradientColors[0];
                BoundingColorWorker[1] = GradientColors[1];
            }

            /// <summary>
            /// Returns the linearly interpolated color for a value.
            /// </summary>
            /// <param name="val">The value to find the color for.</param>
            /// <param name="minColor">The minumum boundary color</param>
            /// <param name="minVal">The minimum boundary value</param>
            /// <param name="maxColor">The maximum boundary color</param>
            /// <param name="maxVal">The maximum boundary value</param>
            /// <returns>The color for a value.</returns>
            protected Color InterpolateLinearColor(double val, Color minColor, double minVal,
                Color maxColor, double maxVal)
            {
                // Degenerate case, only one Color
                if (minVal == maxVal)
                    return minColor;

                // Degenerate case, empty range
                if (maxVal - minVal == 0)
                    return maxColor;

                if (val < minVal)
                    return OutlierTileColor[0];

                if (val > maxVal)
                    return OutlierTileColor[1];

                // A scale of 1 gives minColor and 0 gives maxColor. For example, val 2.5 between 2
                // and 3 mixes the two colours half and half.
                double scale = (maxVal - val) / (maxVal - minVal);
                return Color.FromRgb((byte)(minColor.R * scale + maxColor.R * (1 - scale)),
                    (byte)(minColor.G * scale + maxColor.G * (1 - scale)),
                    (byte)(minColor.B * scale + maxColor.B * (1 - scale)));
            }

            /// <summary>
            ///  Calcluates tick steps.
            /// </summary>
            /// <param name="min">min</param>
            /// <param name="max">max</param>
            /// <param name="targetSteps">targetSteps</param>
            /// <returns>axis step size</returns>
            protected static double CalculateAxisStepSize(double min, double max, double targetSteps)
            {
                // The bounds are swapped here on local copies, so the caller's values stay the
                // same.
                if (min > max)
                {
                    double tmp;
                    tmp = min;
                    min = max;
                    max = tmp;
                }
                double range = Math.Abs(max - min);
                if (range == 0)
                    return 0.5;
                // Example: a range of 37 over 10 steps is 3.7. The power of ten is 1, 3.7 rounds
                // to 4, and that becomes a step of 5.
                double steps = range / targetSteps;
                double logSteps = (Math.Floor(Math.Log10(steps)));
                double magSteps = Math.Pow(10, logSteps);
                // Rounded values of 1 or less stay as they are, so the result is 1, 2, 5 or 10
                // times a power of ten.
                int valSteps = (int)(steps / magSteps + .5);
                if (valSteps > 5)
                    valSteps = 10;
                else if (valSteps > 2)
                    valSteps = 5;
                else if (valSteps > 1)
                    valSteps = 2;
                return valSteps * magSteps;
            }


            /// <summary>
            /// Find nearest multiple of step.
            /// </summary>
            /// <param name="min">min</param>
            /// <param name="max">max</param>
            /// <param name="step">step</param>
            protected static void FindMinMax(ref double min, ref double max, double step)
            {
                double tmp = 0;
                if (min < 0)
                {
                    // A negative min is rounded down to a step multiple at or below it. For
                    // example, -3.2 with step 1 gives -4.
                    while (tmp > min)
                        tmp -= step;
                }
                else if (min > 0)
                {
                    // A positive min is rounded down to the step multiple just below it. For
                    // example, 3.2 with step 1 gives 3.
                    while (tmp < min)
                        tmp += step;
                    if (tmp > min)
                        tmp -= step;
                }
                double tmpmax = 0;
                if (max < 0)
                {
                    // A negative max is rounded up toward zero. For example, -3.2 with step 1
                    // gives -3.
                    while (tmpmax > max)
                        tmpmax -= step;
                    if (tmpmax < max)
                        tmpmax += step;
                }
                else
                {
                    // A max of zero or more is rounded up. For example, 9.7 with step 1 gives 10.
                    while (tmpmax < max)
                        tmpmax += step;
                }
                min = tmp;
                max = tmpmax;
                if (min == max)
                {
                    if (double.IsNaN(min) || double.IsInfinity(min))
                    {
                        min = 0;
                        min = 1.0;
                    }
                    else
                    {
                        // Equal bounds are pulled 0.1 apart so the range never ends up with zero
                        // width.
                        min = min - .1;
                        max = max + .1;
                    }
                    step = (max - min) / 10;
                }
            }
        }
        /// <summary>
        /// Simple object that contains information about a tile's physical location in the window.
        /// </summary>
        public class TileObjectWpf
        {
            #region Members

            /// <summary>
            /// The rectangle occupied in window coordinates by the tile
            /// </summary>
            public Rect Bounds;

            /// <summary>
            /// The lane number
            /// </summary>
            public int Lane;

            /// <summary>
            /// Whether this tile is selected
            /// </summary>
            public bool Selected;

            /// <summary>
            /// The tile number
            /// </summary>
            public int Tile;
            #endregion



            /// <summary>
            /// Creates a new instance of TileObject, used to represent a rectangular subsection of the flowcell chart and a corresponding run/lane/tile tuple.
            /// </summary>
            /// <param name="lane">The lane number of the tile</param>
            /// <param name="tile">The tile number of the tile</param>
            /// <param name="rect">The rectangular subsection of the physical flowcell chart in pixels.</param>
            public TileObjectWpf(int lane, int tile, Rect rect)
            {
                Lane = lane;
                Tile = tile;
                Bounds = rect;
            }

            public override string ToString()
            {
                // The numbers are zero-padded, as in "Lane 01 Tile 005".
                return "Lane " + Lane.ToString("00") + " Tile " + Tile.ToString("000");
            }
        }
        public class SubtileObjectWpf : TileObjectWpf
        {
            public int XBin;
            public int YBin;

            public SubtileObjectWpf(int lane, int tile, Rect rect, int xBin, int yBin) : base(lane, tile, rect)
            {
                XBin = xBin;
                YBin = yBin;
            }
            public override string ToString()
            {
                // The bins are printed as stored, starting at 0.
                return "Lane " + Lane.ToString("00") + " Tile " + Tile.ToString("000") + " Subtile " + XBin + "," + YBin;
            }
        }
        /// <summary>
        /// Simple object that looks up outlier tile values.
        /// </summary>
        public class DataTileObject
        {
            #region Members

            /// <summary>
            /// The display tile number.
            /// </summary>
            public int DisplayTile;
            public float Value;

            #endregion

            public DataTileObject(int displayTile, float value)
            {
                DisplayTile = displayTile;
                Value = value;
            }

        }
        #endregion

        #region Private Functions

        /// <summary>
        /// Calculate correct tile sizes based on window size
        /// </summary>
        protected void Calculate()
        {
            // The grid width follows from the height through the fixed aspect ratio, so the Width
            // passed in only limits the legend.
            CalcHeight = Height - 2 * _verticalBorder;
            CalcWidth = (int)((float)(CalcHeight) / AspectRatio);
            int lanew2 = 0;
            int tileh2 = 0;
            // Gaps between sections are added only when there is more than one section per lane
            // and more than one lane per section.
            if ((SectionsPerLane > 1) && (LanePerSection > 1))
            {
                // Half of a fifth of the width goes to the section gaps, shared among the lanes in
                // a section. A quarter of a fifth of the height goes to the row gaps, shared among
                // the sections.
                lanew2 = (int)(CalcWidth * GapPercentage / 2);
                lanew2 /= LanePerSection;
                tileh2 = (int)(CalcHeight * GapPercentage / 4);
                tileh2 /= SectionsPerLane;
            }
            // N lanes need N widths plus N-1 gaps of 0.2 width each. For example, 8 lanes fit in
            // 9.4 lane widths.
            LaneW = (int)((CalcWidth - LanePerSection * lanew2) / (_NumLanes + ((_NumLanes - 1) * GapPercentage)));
            LaneSpacing = (int)(LaneW + LaneW * GapPercentage);

            RowHeight = (CalcHeight - SectionsPerLane * tileh2) / (float)_rowsPerCol;
            ColWidth = LaneW / (float)_colsPerLane;
            Tiles.Clear();
            for (var laneCnt = 0; laneCnt < _NumLanes; ++laneCnt)
            {
                // Every lane gets at least one break, so even the first section is shifted right.
                // The half-gap taken off centres that shift.
                int lanebreaks = (LanePerSection <= 1) ? 0 : laneCnt / LanePerSection + 1;
                int skipw = lanew2 * lanebreaks - lanew2 / 2;

                for (var colCnt = 0; colCnt < _colsPerLane; ++colCnt)
                {
                    float col = _horizontalBorder + (laneCnt * LaneSpacing) + (colCnt * ColWidth) + skipw;
                    // If SectionsPerLane is more than 1 but more than _rowsPerCol, this is 0 and
                    // the division in the row loop throws.
                    int sectionTiles = (SectionsPerLane <= 1) ? 0 : _rowsPerCol / SectionsPerLane;
                    for (var rowCnt = 0; rowCnt < _rowsPerCol; ++rowCnt)
                    {
                        int tilebreaks = (SectionsPerLane <= 1) ? 0 : rowCnt / sectionTiles + 1;
                        int skiph = tileh2 * tilebreaks - tileh2 / 2;
                        var row = _verticalBorder + (rowCnt * RowHeight) + skiph;
                        var lane = laneCnt + 1;
                        // Tiles are numbered down each column and then on to the next column. For
                        // example, with 60 rows, column 1, row 0 is tile 61.
                        var tile = _rowsPerCol * colCnt + rowCnt + 1;
                        var rectF = new Rect(col, row, ColWidth, RowHeight);
                        var t = new TileObjectWpf(lane, tile, rectF);
                        Tiles.Add(t);
                    }
                }
            }
        }
        private void DrawLegend(DrawingContext drawingContext, int left, int top, int paramHeight)
        {
            var min = (float)ColorGradient.MinValue;
            var max = (float)ColorGradient.MaxValue;

            var wid = Math.Max(Width - left, 2);
            drawingContext.DrawRectangle(new SolidColorBrush(System.Windows.Media.Colors.Transparent), null, new Rect(left, top, wid, paramHeight));

            // The bar is split into 102 bands: a red cap, 100 gradient bands and a black foot,
            // matching the outlier colours.
            float step = paramHeight / 102.0f;
            float x = left;
            drawingContext.PushClip(new RectangleGeometry(new Rect(x, top, TitleSize, paramHeight)));

            drawingContext.DrawRectangle(new SolidColorBrush(System.Windows.Media.Colors.Red), null, new Rect(left, top, TitleSize, (step + 2)));

            for (var i = 1; i < 101; i++)
            {
                var val = (float)(min + ((i / 101.0f) * (max - min)));
                // Adding float.Epsilon guards only against an exact zero range. The value is too
                // small to shift the position otherwise.
                var y = (float)(top + paramHeight * (1 - ((val - min) / (max - min + float.Epsilon))));
                Brush brd = new SolidColorBrush(ColorGradient.GetGradientColor(val));
                // Each band is drawn taller than its step so rounding leaves no gaps between
                // neighbouring bands.
                drawingContext.DrawRectangle(brd, null, new Rect(x, y - 1, TitleSize, step + 2));
            }
            var ypos = (float)(top + paramHeight);
            drawingContext.DrawRectangle(new SolidColorBrush(System.Windows.Media.Colors.Black), null, new Rect(x, ypos - step, TitleSize, step + 2));
            drawingContext.Pop();
            float tickspacing = GetTickSpacingEstimate(min, max);
            float firstVal = FindMin(min, tickspacing);
            float yy = top;
            drawingContext.DrawLine(new Pen(Brushes.Gray, 1), new Point(left + 1, yy), new Point(left + TitleSize - 1, yy));
            // The units label is drawn at the top of the bar, where the first tick line is.
            drawingContext.DrawText(new FormattedText(_strUnits,CultureInfo.GetCultureInfo("en-US"),FlowDirection.LeftToRight, new Typeface("Arial"), FontSize, new SolidColorBrush(_foreColor)),
                new Point(left + 15, yy - 6));
            // Ticks start at the first multiple of the spacing above the minimum and stop before
            // the maximum. The top is already marked by the units line.
            for (float i = firstVal; i < max; i += tickspacing)
            {
                string strval = "";
                // Whole values print with no decimals. Others get more decimals as the spacing
                // gets finer.
                if ((int)i == i)
                    strval = string.Format("{0}", (int)i);
                else if (tickspacing < .06)
                    strval = string.Format("{0:F3}", i);
                else if (tickspacing < .6)
                    strval = string.Format("{0:F2}", i);
                else
                    strval = string.Format("{0:F1}", i);
                yy = (float)(top + paramHeight * (1 - ((i - min) / (max - min + float.Epsilon))));

                // A range of zero or NaN bounds would give an invalid position, so those ticks are
                // skipped.
                if (!(float.IsNaN(yy) || float.IsInfinity(yy)))
                {
                    drawingContext.DrawLine(new Pen(Brushes.Gray, 1), new Point(left + 1, yy),
                        new Point(left + TitleSize - 1, yy));

                    drawingContext.DrawText(new FormattedText(strval, CultureInfo.GetCultureInfo("en-US"), FlowDirection.LeftToRight, new Typeface("Arial"), FontSize, new SolidColorBrush(_foreColor)),
                        new Point(left + 15, yy - 6));
                }
            }
            drawingContext.DrawRectangle(null, new Pen(new SolidColorBrush(_foreColor), 1), new Rect(left, top, TitleSize, paramHeight));
        }

        /// <summary>
        /// Retrieve the key of a lane
        /// </summary>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <returns>Lane specific key</returns>
        private static string ConstructKey(int lane, int tile)
        {
            return string.Format("{0}_{1}", lane, tile);
        }

        /// <summary>
        /// Retrieve colour used for specific Tile
        /// </summary>
        /// <param name="laneIndex">Lane number</param>
        /// <param name="tileIndex">Tile number</param>
        /// <param name="xBin">Subtile bin in x</param>
        /// <param name="yBin">Subtile bin in y</param>
        /// <returns>Color of tile</returns>
        private Brush GetBrushForTileIndex(int laneIndex, int tileIndex, int xBin = 0, int yBin = 0)
        {
            string key = ConstructKey(laneIndex, tileIndex);
            // A tile listed as bad is filled with the foreground colour, whatever its value.
            if (BadTiles.ContainsKey(key))
                return new SolidColorBrush(_foreColor);

            // Lane and tile numbers start at 1, while the arrays start at 0. A tile with no name
            // is treated as having no data.
            if (Data.TileNamesByLane[laneIndex - 1][tileIndex - 1] == null)
                return Brushes.DarkGray;

            return new SolidColorBrush(ColorGradient.GetGradientColor( Data.TileValuesByLane[laneIndex - 1][tileIndex - 1][xBin][yBin]));
        }

        /// <summary>
        /// Finds the minimum value of multiples of 'tickspacing'
        /// </summary>
        /// <param name="absmin">value to search from</param>
        /// <param name="tickspacing">multiplier</param>
        /// <returns>Minimum value of 'tickspacing'-multiple closest to 'absmin'</returns>
        protected static float FindMin(float absmin, float tickspacing)
        {
            var val = 0f;
            // A spacing of zero or less would make the loops below run forever.
            if (tickspacing <= 0)
                return 0;
            if (absmin > 0)
            {
                while (val < absmin)
                    val += tickspacing;
            }
            else
            {
                while (val > absmin)
                    val -= tickspacing;
                // When min is at or below zero, the result is the multiple just above min. For
                // example, -3.5 with spacing 2 gives -2, and 0 gives 2.
                val += tickspacing;
            }
            return val;
        }

        /// <summary>
        /// Find approximation of spacing between ticks
        /// </summary>
        /// <param name="minv">Minimum of range</param>
        /// <param name="maxv">Maximum of range</param>
        /// <returns>Spacing</returns>
        protected static float GetTickSpacingEstimate(float minv, float maxv)
        {
            var range = maxv - minv;
            // The spacing aims for about 3 to 10 ticks. For example, a range of 50 gives exponents
            // 0 and 1, so the spacing is 10.
            var exp1 = (int)(Math.Floor(Math.Log10(range / 10.0)));
            var exp2 = (int)(Math.Floor(Math.Log10(range / 3.0)));
            if (exp1 != exp2)
                return (float)Math.Pow(10, (int)(exp1 + 1)); // if, for example, powers are different, nothing works really.
            // When both exponents match, the spacing is twice that power. For example, a range of
            // 20 gives 2.
            var tickSpacing = (float)(2 * (Math.Pow(10, exp1)));
            // A zero or too-small range makes the logarithm infinite or NaN, and casting it to an
            // int gives an undefined value. This check covers only the case where the product
            // comes out as zero.
            if (tickSpacing == 0)
                return 1;
            return tickSpacing;
        }

        #endregion
        #region Public Functions

        /// <summary>
        /// Get the values of the tiles.
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <param name="tile">The tile in that lane</param>
        /// <returns>The {xbin,ybin} values of that subtile</returns>
        public float[][] GetTileValues( int lane, int tile)
        {
            // The lane and tile numbers start at 1. The array returned is indexed first by x bin
            // and then by y bin.
            return Data.TileValuesByLane[lane - 1][tile - 1];
        }

        /// <summary>
        /// Draws to a BitmapSource
        /// </summary>
        /// <returns>The resulting render</returns>
        public System.Windows.Media.Imaging.BitmapSource DrawToBitmap()
        {
            var drw = new DrawingVisual();
            using (var dc = drw.RenderOpen())
            {
                // render a white background so the BitmapSource won't be transparent
                dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, Width, Height));
                Draw(dc);
            }
            // The image uses the chart's own Width and Height at 96 dpi, so one unit is one pixel.
            var rendT = new System.Windows.Media.Imaging.RenderTargetBitmap(Width, Height, 96, 96, System.Windows.Media.PixelFormats.Default);
            rendT.Render(drw);
            return rendT;
        }

        #endregion
        #region Internal functions for testing
        internal string GetDisplayString(int lane, int tile, int xBin=0, int yBin=0, bool outputValue=true, bool outputSubtiles=false)
        {
            string key = ConstructKey(lane, tile);
            if (BadTiles.ContainsKey(key) || Data.TileNamesByLane[lane - 1][tile - 1] == null)
            {
                // Tiles without data show the lane and the tile number but no value.
                return "Lane " + Data.LaneValues[lane - 1].ToString("00") + " Tile " + tile.ToString("000");
            }

            string strtile = Data.TileNamesByLane[lane - 1][tile - 1];
            float val = Data.TileValuesByLane[lane - 1][tile - 1][xBin][yBin];
            string disp = "Lane " + Data.LaneValues[lane - 1].ToString("00") + " Tile " + strtile;
            if (outputSubtiles)
                disp += " Subtile " + (xBin + 1) + "," + (yBin + 1); // we want the first one to be 1,1 rather than 0,0
            if(outputValue)
                disp += " " + val;
            return disp;
        }
        internal string GetDisplayTile(int lane, int tile)
        {
            string key = ConstructKey(lane, tile);
            // A bad tile reports "-1" instead of its name.
            return (BadTiles.ContainsKey(key)) ? "-1" : Data.TileNamesByLane[lane - 1][tile - 1];
        }
        #endregion
    }
}

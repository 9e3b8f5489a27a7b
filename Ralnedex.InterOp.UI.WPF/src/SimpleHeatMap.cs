/*
 * Draws a 2D float grid as a coloured heat map with grid lines, tick labels, an optional title and
 * axis labels, and a vertical colour legend. SetData stores the grid and resets the gradient to a
 * fixed white-green-yellow-red scale from 0 up to the ceiling of the largest value. SetColors
 * replaces those colours, but a later SetData resets them. DrawToDrawingContext fits the plot into
 * fixed margins and fills it through DrawImage, which writes a WriteableBitmap pixel by pixel. It
 * then draws text, grid and legend over it. DrawToBitmap renders the same output onto a white
 * background.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;

namespace Ralnedex.InterOp.UI.WPF
{
    /// <summary>
    /// Defines an heat map
    /// </summary>
    public class SimpleHeatMap
    {
        // Data
        private float[,] _data;

        // View properties
        private readonly ColorGradient _colorGradient = new ColorGradient();
        /// <summary>
        /// The constructor replaces this initial black with dark gray (68, 68, 68); it colours the
        /// borders and tick labels.
        /// </summary>
        private readonly Color _foreColor = Colors.Black;
        private double _axesFontSize = 11;
        private double _labelFontSize = 12;
        /// <summary>
        /// Defaults are overwritten by the constructor; width and height drive the layout and the
        /// DrawToBitmap size.
        /// </summary>
        private int _width = 100;
        private int _height = 100;

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleHeatMap" /> class.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public SimpleHeatMap(int width, int height)
        {
            _width = width;
            _height = height;
            _foreColor = Color.FromRgb(68, 68, 68);
        }

        /// <summary>
        /// Gets or sets the <see cref="SimpleHeatMap"/> title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the x axis title.
        /// </summary>
        public string XLabel { get; set; }

        /// <summary>
        /// Gets or sets the y axis title.
        /// </summary>
        public string YLabel { get; set; }

        /// <summary>
        /// Gets or sets the size of the axes font.
        /// </summary>
        /// <value>The size of the axes font.</value>
        public double AxesFontSize { get { return _axesFontSize; } set { _axesFontSize = value; } }

        /// <summary>
        /// Gets or sets the size of the label font.
        /// </summary>
        /// <value>The size of the label font.</value>
        public double LabelFontSize { get { return _labelFontSize; } set { _labelFontSize = value; } }

        /// <summary>
        /// Sets the size.
        /// </summary>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public void SetSize(int width, int height)
        {
            _width = width;
            _height = height;
        }

        /// <summary>
        /// Sets the data.
        /// </summary>
        /// <param name="data">The data.</param>
        public void SetData(float[,] data)
        {
            // The array is kept as given, and later drawing reads from it.
            _data = data;
            // Every call resets the gradient colours, replacing any earlier SetColors.
            _colorGradient.Colors = new[] {Colors.White, Colors.Green, Colors.Yellow, Colors.Red};

            // Starting at 0 means all-negative data gives a maximum of 0; NaN fails the comparison
            // and is skipped. The minimum is always fixed at 0.
            var maxVal = 0.0f;
            foreach (var value in data)
            {
                if (value > maxVal) maxVal = value;
            }

            // The maximum is rounded up to a whole number, so 87.6 becomes 88 and the largest values
            // lie at or slightly below MaxValue.
            _colorGradient.MaxValue = (int) Math.Ceiling(maxVal);
            _colorGradient.MinValue = 0;
        }

        /// <summary>
        /// Draws the legend.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        /// <param name="left">The left.</param>
        /// <param name="top">The top.</param>
        /// <param name="paramHeight">Height of the bar.</param>
        private void DrawLegend(DrawingContext drawingContext, int left, int top,  int paramHeight)
        {

            // Draws a 12-pixel-wide gradient bar with ticks every 20 units and a "% of max" label
            // at the top edge.
            var min = (float)_colorGradient.MinValue;
            var max = (float)_colorGradient.MaxValue;

            //Draw Gradient
            drawingContext.PushClip(new RectangleGeometry(new Rect(left, top, 12, paramHeight)));

            // Step 0 maps to min at the bar's bottom and step 99 to max near its top. Each band is
            // paramHeight/100 tall but drawn 1 pixel larger on both sides so neighbouring bands
            // overlap, and the clip keeps the overlap inside the bar. float.Epsilon keeps the
            // divisor nonzero when max equals min.
            for (int step = 0; step < 100; step++) //100 steps in legend
            {
                var normVal = min + ((step/99.0f)*(max - min));
                var xVal = left;
                var yVal = (float) (top + paramHeight*(1 - (normVal - min)/(max - min + float.Epsilon)));
                var clen = paramHeight/100.0f;
                var myBrush = new SolidColorBrush(_colorGradient.GetGradientColor(normVal));

                drawingContext.DrawRectangle(myBrush, null, new Rect(xVal, yVal - 1, 12, clen + 2));
            }

            //RENDER AXES
            drawingContext.Pop();
            var pen = new Pen(new SolidColorBrush(Colors.Gray), 1);
            float yVal1;

            yVal1 = top;
            drawingContext.DrawLine(pen, new Point(left + 1, yVal1), new Point(left + 12 - 1, yVal1));

            drawingContext.DrawText(new FormattedText("% of max", CultureInfo.GetCultureInfo("en-us"),
                FlowDirection.LeftToRight, new Typeface("Arial"),
                        _labelFontSize, Brushes.Black), new Point(left + 15, yVal1 - 6));

            // With max 88, ticks sit at 20, 40, 60 and 80. Value 20 is placed at top + paramHeight
            // * (1 - 20/88), about 77% of the way down.
            for (var normVal = 20.0f; normVal < max; normVal += 20)
            {
                var valStr = normVal == (int)normVal ? string.Format("{0}", (int)normVal) : string.Format("{0:F1}", normVal);
                yVal1 = (float)(top + paramHeight * (1 - (normVal - min) / (max - min + float.Epsilon)));
                if (float.IsNaN(yVal1) ||
                 float.IsInfinity(yVal1)) continue;
                drawingContext.DrawLine(pen, new Point(left + 1, yVal1), new Point(left + 12 - 1, yVal1));
                drawingContext.DrawText(new FormattedText(valStr, CultureInfo.GetCultureInfo("en-us"),
                    FlowDirection.LeftToRight, new Typeface("Arial"),
                            _labelFontSize, Brushes.Black), new Point(left + 15, yVal1- 6));
            }

            //Border.
            drawingContext.DrawRectangle(null,
                    new Pen(new SolidColorBrush(_foreColor), 1),
                    new Rect(left, top, 12, paramHeight));
        }


        /// <summary>
        /// Draws to drawing context.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        public void DrawToDrawingContext(DrawingContext drawingContext)
        {
            // Fixed margins around the plot. With width 400 and height 300, the plot is
            // 400-40-80+1 = 281 by 300-25-35+1 = 241 pixels.
            const float leftOffset = 40;
            const float topOffset = 25;
            const float rightOffset = 80;
            const float bottomOffset = 35; // make space for the x label

            var imageHeight = _height - topOffset - bottomOffset + 1;
            var imageWidth = _width - leftOffset - rightOffset + 1;
            // Nothing at all is drawn when the plot area would be under 10 pixels either way or no
            // data has been set.
            if (imageWidth < 10 || imageHeight < 10) return;
            if (_data == null) return;
            var numXpixel = _data.GetLength(0);
            var numYpixel = _data.GetLength(1);
            // The image is drawn first so the text, grid lines and border go on top of it.
            DrawImage(drawingContext, leftOffset, topOffset,  (int)imageWidth, (int) imageHeight);

            // draw x label
            if (!String.IsNullOrEmpty(XLabel))
            {
                // The X label is centred in the bottom margin strip, spanning the plot's width.
                var layoutRect = new Rect(leftOffset, _height - bottomOffset, _width - leftOffset - rightOffset,
                    bottomOffset);

                var fontRendering = new FontRendering(_labelFontSize, TextAlignment.Center, new TextDecorationCollection(),
                    Brushes.Black, new Typeface("Arial"));
                var line = new CustomTextSource
                {
                    Text = XLabel,
                    FontRendering = fontRendering
                };
                var formatter = TextFormatter.Create();
                using (TextLine textLine = formatter.FormatLine(line, 0, layoutRect.Width,
                    new GenericTextParagraphProperties(FlowDirection.LeftToRight, TextAlignment.Center, true,
                        false, new GenericTextRunProperties(fontRendering), TextWrapping.NoWrap,
                        layoutRect.Height, 0),null))
                {
                    textLine.Draw(drawingContext, new Point(leftOffset, _height - bottomOffset), InvertAxes.None);
                }
            }

            // draw title
            if (!String.IsNullOrEmpty(Title))
            {
                var titleLayoutRect = new Rect(leftOffset, 0, _width - leftOffset - rightOffset, topOffset);

                var fontRendering = new FontRendering(_labelFontSize, TextAlignment.Center, new TextDecorationCollection(),
                    Brushes.Black, new Typeface("Arial"));
                var line = new CustomTextSource
                {
                    Text = Title,
                    FontRendering = fontRendering
                };
                var formatter = TextFormatter.Create();
                using (TextLine textLine = formatter.FormatLine(line, 0, titleLayoutRect.Width,
                    new GenericTextParagraphProperties(FlowDirection.LeftToRight, TextAlignment.Center, true,
                        false, new GenericTextRunProperties(fontRendering), TextWrapping.NoWrap,
                        titleLayoutRect.Height, 0), null))
                {
                    textLine.Draw(drawingContext, new Point(leftOffset, 0), InvertAxes.None);
                }
            }

            var gridPen = new Pen(new SolidColorBrush(Colors.LightGray), 1);
            // Vertical grid lines go every 20 columns, labelled with the column index. With 100
            // columns and a 281-pixel plot, column 20 lands at 40 + 20*281/100 = 96.2.
            for (var x = 20; x < numXpixel; x += 20)
            {
                var xVal = leftOffset + (x) * imageWidth/numXpixel;
                drawingContext.DrawLine(gridPen, new Point(xVal, topOffset),
                    new Point(xVal, topOffset + imageHeight));
                // x axis label
                drawingContext.DrawText(
                    new FormattedText(x.ToString(), CultureInfo.GetCultureInfo("en-US"),
                        FlowDirection.LeftToRight, new Typeface("Arial"), _axesFontSize, new SolidColorBrush(_foreColor))
                    {TextAlignment = TextAlignment.Left}, new Point(xVal - 7, topOffset + imageHeight));
            }

            // Horizontal lines go at rows 9, 19, … counted from the bottom and are labelled 10,
            // 20, …. With 50 rows and a 241-pixel plot, row 9 lands at 25 + 241 - 43.4 = 222.6.
            for (var y = 9; y < numYpixel; y += 10)
            {
                var yVal = topOffset + imageHeight - (y) * imageHeight/numYpixel;
                drawingContext.DrawLine(gridPen, new Point(leftOffset, yVal),
                    new Point(leftOffset + imageWidth, yVal));

                drawingContext.DrawText(
                    new FormattedText((y + 1).ToString(), CultureInfo.GetCultureInfo("en-US"),
                        FlowDirection.LeftToRight, new Typeface("Arial"), _axesFontSize, new SolidColorBrush(_foreColor))
                    {TextAlignment = TextAlignment.Left}, new Point(25, yVal - 6));
            }

            // draw y label
            if (!String.IsNullOrEmpty(YLabel))
            {
                // Moves the origin to the plot's bottom-left edge and rotates -90°, so the label
                // reads upward along the plot's height. The two Pops below must match these two
                // pushes.
                drawingContext.PushTransform(new TranslateTransform(2, _height - bottomOffset));
                drawingContext.PushTransform(new RotateTransform(-90));
                var layoutRect = new Rect(0, 0, 20, _height - bottomOffset - topOffset);

                var fontRendering = new FontRendering(_labelFontSize, TextAlignment.Center, new TextDecorationCollection(),
                    Brushes.Black, new Typeface("Arial"));
                var line = new CustomTextSource
                {
                    Text = YLabel,
                    FontRendering = fontRendering
                };
                var formatter = TextFormatter.Create();
                using (TextLine textLine = formatter.FormatLine(line, 0, layoutRect.Height,
                    new GenericTextParagraphProperties(FlowDirection.LeftToRight, TextAlignment.Center, true,
                        false, new GenericTextRunProperties(fontRendering), TextWrapping.NoWrap,
                        layoutRect.Width, 0),null))
                {
                    textLine.Draw(drawingContext, new Point(0, 0), InvertAxes.None);
                }

                drawingContext.Pop();
                drawingContext.Pop();
            }

            //// draw hairline around drawing area
            drawingContext.DrawRectangle(null, new Pen(new SolidColorBrush(_foreColor), 1),
            new Rect(leftOffset, topOffset, imageWidth, imageHeight));

            // The legend starts 10 pixels into the right margin and shares the plot's top and
            // height.
            DrawLegend(drawingContext, _width - (int)rightOffset + 10, (int)topOffset, (int)imageHeight);
        }

        /// <summary>
        /// Draws the image.
        /// </summary>
        /// <param name="drawingContext">The drawing context.</param>
        /// <param name="left">The left.</param>
        /// <param name="top">The top.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        private void DrawImage(DrawingContext drawingContext, float left, float top, int width, int height)
        {
            // An empty grid draws nothing, which also avoids dividing by a zero row or column
            // count below.
            if (_data.Length == 0) return;
            var numXpixel = _data.GetLength(0);
            var numYpixel = _data.GetLength(1);

            // Screen pixels per data cell: 281 pixels over 100 columns gives 2.81.
            var ppx = (float) width/numXpixel; // pixel size, x
            var ppy = (float) height/numYpixel; // pixel size, y

            // Bgr32 uses 4 bytes per pixel, so each int written is one pixel, and width ints fill
            // one row in turn.
            var writeableBitmap = new WriteableBitmap(width,height, 96, 96, PixelFormats.Bgr32, null);
            try
            {
                writeableBitmap.Lock();
                unsafe // Need /unsafe option on C# compiler
                {
                    var pBufferImage = (int*)writeableBitmap.BackBuffer;
                    
                    for (var yBmp = 0; yBmp < height; yBmp++)
                    {
                        // Bitmap row 0 is the top, while data row 0 is the bottom. With height 241
                        // and 50 rows (ppy 4.82), bitmap row 0 maps to 49.79, so iy is 49 and fy
                        // is 0.79.
                        var hmY = (height - 1 - yBmp) / ppy; // heat map space
                        var iy = (int)hmY;
                        var fy = hmY - iy;

                        for (var xBmp = 0; xBmp < width; xBmp++)
                        {
                            // X takes the column containing the pixel, with no blending between
                            // columns.
                            var hmX = xBmp / ppx; // heat map space
                            var ix = (int)Math.Floor(hmX);

                            var f0 = _data[ix, iy];
                            var f1 = f0;
                            // On the top data row there is no row above, so f1 stays f0 and no
                            // blending happens.
                            if (iy + 1 < numYpixel) f1 = _data[ix, iy + 1];

                            // Blends linearly between adjacent rows: f0 10, f1 30 and fy 0.25 give
                            // 15. NaN is coloured as 0.
                            var y = f0 + fy * (f1 - f0);
                            if (Single.IsNaN(y)) y = 0.0f;
                            // Colour channels are packed into one int per pixel; Bgr32 ignores the
                            // top (alpha) byte.
                            var color = _colorGradient.GetGradientColor(y);
                            *pBufferImage++ = (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;
                        }
                    }
                }
            }
            finally
            {
                // Runs even if filling fails, so the whole bitmap is marked changed and the lock
                // is always released.
                writeableBitmap.AddDirtyRect(new Int32Rect(0, 0, width, height));
                writeableBitmap.Unlock();
            }

            drawingContext.DrawImage(writeableBitmap, new Rect(left, top, width, height));
        }

        /// <summary>
        /// Draws to bitmap.
        /// </summary>
        /// <returns>Bitmap.</returns>
        public BitmapSource DrawToBitmap()
        {
            // Paints a white background first so uncovered areas are not transparent, then draws
            // the full chart.
            var drawingVisual = new DrawingVisual();
            using (var drawingContext = drawingVisual.RenderOpen())
            {
                drawingContext.DrawRectangle(Brushes.White, null,new Rect(0,0,_width,_height));
                DrawToDrawingContext(drawingContext);
            }

            // At 96 DPI, device-independent units equal pixels, so the bitmap is exactly _width by
            // _height.
            var bmp = new RenderTargetBitmap(_width, _height, 96, 96, PixelFormats.Default);
            bmp.Render(drawingVisual);
            return bmp;
        }

        /// <summary>
        /// Sets the colors.
        /// </summary>
        /// <param name="colors">The colors.</param>
        public void SetColors(Color[] colors)
        {
            // These colours last only until the next SetData call, which resets them.
            _colorGradient.Colors = colors;
        }
    }
}

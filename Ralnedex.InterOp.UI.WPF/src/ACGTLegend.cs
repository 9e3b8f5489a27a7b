/*
 * Draws a four-row colour key for the bases A, C, G and T beside the plot's (MaxX, MaxY) corner.
 * Calculate converts that corner to screen coordinates and caches it, and Draw lays out every row
 * from the cached point. Calculate must therefore run after any axis change and before Draw; until
 * it runs, the base point is (0, 0). Each row is a short coloured line with its letter to the
 * left.
 */
using System.Windows;
using System.Windows.Media;

namespace Ralnedex.InterOp.UI.WPF
{
    public class ACGTLegend : GraphObject
    {
        /// <summary>
        /// These Blue defaults only matter after the parameterless constructor; the other
        /// constructor replaces all four.
        /// </summary>
        private readonly Color _colorA = Colors.Blue;
        private readonly Color _colorC = Colors.Blue;
        private readonly Color _colorG = Colors.Blue;
        private readonly Color _colorT = Colors.Blue;

        private Point _basePoint;

        public ACGTLegend()
        {
        }

        public ACGTLegend(SimplePlot simplePlot, Color colorA, Color colorC, Color colorG, Color colorT)
            : base(simplePlot)
        {
            SimplePlot = simplePlot;
            SimplePlot.AddObject(this);

            _colorA = colorA;
            _colorC = colorC;
            _colorG = colorG;
            _colorT = colorT;
        }

        public override void Calculate()
        {
            _basePoint = SimplePlot.GraphToScreen(new Point(SimplePlot.MaxX, SimplePlot.MaxY));
        }

        public override void Draw(DrawingContext drawingContext, RectangleGeometry clippingRegion)
        {
            // Coordinates are truncated to whole pixels. A base point of (400.7, 30.2) gives a
            // line from x 385 to 395, with rows at y 40, 50, 60 and 70.
            var xmax = (int)_basePoint.X - 5;
            var xmin = xmax - 10;
            var y = (int)_basePoint.Y;

            DrawBaseLegend(drawingContext, "A", _colorA, xmin, xmax, y + 10);
            DrawBaseLegend(drawingContext, "C", _colorC, xmin, xmax, y + 20);
            DrawBaseLegend(drawingContext, "G", _colorG, xmin, xmax, y + 30);
            DrawBaseLegend(drawingContext, "T", _colorT, xmin, xmax, y + 40);
        }

        private static void DrawBaseLegend(DrawingContext drawingContext, string name, Color color, int xmin, int xmax, int y)
        {
            var normalTypeface = new Typeface("Microsoft Sans Serif");

            var brush = new SolidColorBrush(color);
            var pen = new Pen(brush, 2);

            var s = new FormattedText(name, System.Globalization.CultureInfo.GetCultureInfo("en-US"),
                                      System.Windows.FlowDirection.LeftToRight, normalTypeface, 9, brush);

            drawingContext.DrawLine(pen, new Point(xmin, y), new Point(xmax, y));
            // Right-aligns the letter 3 pixels before the line and centres it vertically on the
            // line.
            drawingContext.DrawText(s, new Point(xmin - s.Width - 3, y - s.Height / 2));
        }
    }
}

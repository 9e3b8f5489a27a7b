/*
 * Draws a colour key with one row per dictionary entry, to the left of and below the plot's (MaxX,
 * MaxY) point. Calculate converts that point to screen coordinates and caches it. Draw reads only
 * the cache, so Calculate has to run first and again after each axis change.
 */
namespace Ralnedex.InterOp.UI.WPF
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Media;


    public class PlotLegend : GraphObject
    {
        private readonly Dictionary<string,Color> _colorLegends = new Dictionary<string,Color>();

        private Point _basePoint;

        public PlotLegend()
        {
        }

        public PlotLegend(SimplePlot simplePlot, Dictionary<string,Color> colorLegends)
            : base(simplePlot)
        {
            SimplePlot = simplePlot;
            SimplePlot.AddObject(this);

            // Keeps the caller's dictionary itself, so entries added to it later appear at the
            // next Draw. A null dictionary makes Draw throw.
            _colorLegends = colorLegends;
        }

        public override void Calculate()
        {
            _basePoint = SimplePlot.GraphToScreen(new Point(SimplePlot.MaxX, SimplePlot.MaxY));
        }

        public override void Draw(DrawingContext drawingContext, RectangleGeometry clippingRegion)
        {
            var xmax = (int)_basePoint.X - 5;
            var xmin = xmax - 10;
            var y = (int)_basePoint.Y;

            // Rows start 10 pixels below the base point and are 10 pixels apart, in the
            // dictionary's enumeration order. An empty dictionary draws nothing.
            int i = 1;
            foreach (var colorLegend in _colorLegends)
            {
                DrawBaseLegend(drawingContext, colorLegend.Key, colorLegend.Value, xmin, xmax, y + 10 * i);
                i++;
            }
        }

        private static void DrawBaseLegend(DrawingContext drawingContext, string name, Color color, int xmin, int xmax, int y)
        {
            var normalTypeface = new Typeface("Microsoft Sans Serif");

            var brush = new SolidColorBrush(color);
            var pen = new Pen(brush, 2);

            var s = new FormattedText(name, System.Globalization.CultureInfo.GetCultureInfo("en-US"),
                                      System.Windows.FlowDirection.LeftToRight, normalTypeface, 9, brush);

            drawingContext.DrawLine(pen, new Point(xmin, y), new Point(xmax, y));
            drawingContext.DrawText(s, new Point(xmin - s.Width - 3, y - s.Height / 2));
        }
    }
}

using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace Ralnedex.InterOp.UI.WPF
{
    /// <summary>
    /// Box plot (candlestick) for GraphObject
    /// </summary>
    public class SimpleBoxPlotObject : GraphObject
    {
        // Half the box width, in x units, so neighbouring boxes one x apart do not touch.
        private const float HalfWidth = 0.3f;

        private readonly float _x;
        private readonly float _max;
        private readonly float _p75;
        private readonly float _median;
        private readonly float _p25;
        private readonly float _min;
        private readonly string _label;
        private readonly int _numberOfPoints;
        private readonly List<float> _outliers = new List<float>();
        private readonly Color _color = Colors.Blue;

        // Screen rectangle of the box, for the tooltip
        private Rect _screenBox;

        /// <summary>
        /// Whether SimplePlot.SaveToXml writes this box
        /// </summary>
        public bool SerializeToXml { get; set; }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">Parent SimplePlot</param>
        /// <param name="data">x, max, P75, median, P25 and min, in that order</param>
        /// <param name="label">Label shown in the tooltip and written to XML</param>
        /// <param name="numberOfPoints">Number of values behind the box</param>
        /// <param name="outliers">Outlier values, drawn as dots</param>
        /// <param name="color">Box color</param>
        /// <param name="serializeToXml">Whether SimplePlot.SaveToXml writes this box</param>
        public SimpleBoxPlotObject(SimplePlot parent, List<float> data, string label, int numberOfPoints, List<float> outliers, Color color, bool serializeToXml = false)
        {
            SimplePlot = parent;
            parent.AddObject(this);
            _x = data[0];
            _max = data[1];
            _p75 = data[2];
            _median = data[3];
            _p25 = data[4];
            _min = data[5];
            _label = label;
            _numberOfPoints = numberOfPoints;
            if (outliers != null)
            {
                _outliers = outliers;
            }
            _color = color;
            SerializeToXml = serializeToXml;
        }


        #region implemented abstract members of GraphObject

        /// <summary>
        /// See base class
        /// </summary>
        public override void Calculate()
        {
            var left = SimplePlot.X2Pxl(_x - HalfWidth);
            var right = SimplePlot.X2Pxl(_x + HalfWidth);
            var top = SimplePlot.Y2Pxl(_p75);
            var bottom = SimplePlot.Y2Pxl(_p25);
            _screenBox = new Rect(left, top, right - left + 1, bottom - top + 1);
        }


        /// <summary>
        /// See base class
        /// </summary>
        /// <returns>See base class</returns>
        public override double GetMinXVal()
        {
            return _x - 2 * HalfWidth;
        }


        /// <summary>
        /// See base class
        /// </summary>
        /// <returns>See base class</returns>
        public override double GetMaxXVal()
        {
            return _x + 2 * HalfWidth;
        }


        /// <summary>
        /// See base class
        /// </summary>
        /// <returns>See base class</returns>
        public override double GetMinYVal()
        {
            return _outliers.Count > 0 ? System.Math.Min(_min, _outliers.Min()) : _min;
        }


        /// <summary>
        /// See base class
        /// </summary>
        /// <returns>See base class</returns>
        public override double GetMaxYVal()
        {
            return _outliers.Count > 0 ? System.Math.Max(_max, _outliers.Max()) : _max;
        }


        /// <summary>
        /// See base class
        /// </summary>
        /// <param name="colName">Name of the attribute holding the row key</param>
        /// <param name="rowKey">Row key</param>
        /// <returns>See base class</returns>
        public override XElement SaveToXElement(string colName, string rowKey)
        {
            return new XElement("DataPoint",
                new XAttribute(colName, rowKey),
                new XAttribute("Label", _label ?? string.Empty),
                new XAttribute("X", _x.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("Max", _max.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("P75", _p75.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("Median", _median.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("P25", _p25.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("Min", _min.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("Count", _numberOfPoints));
        }


        /// <summary>
        /// Handle when the mouse moves
        /// </summary>
        /// <param name="x">X-coordinate</param>
        /// <param name="y">Y-coordinate</param>
        /// <returns>The box values when the cursor is over the box, else null</returns>
        public override string OnMouseMove(int x, int y)
        {
            if (!_screenBox.Contains(new Point(x, y)))
                return null;
            var text = string.IsNullOrEmpty(_label) ? "" : _label + "\r\n";
            text += "Max: " + string.Format("{0:0.####}", _max) + "\r\nP75: " + string.Format("{0:0.####}", _p75) +
                    "\r\nMedian: " + string.Format("{0:0.####}", _median) + "\r\nP25: " + string.Format("{0:0.####}", _p25) +
                    "\r\nMin: " + string.Format("{0:0.####}", _min);
            if (_numberOfPoints > 0)
                text += "\r\nN: " + _numberOfPoints;
            return text;
        }


        /// <summary>
        /// See base class
        /// </summary>
        /// <param name="drawingContext">See base class</param>
        /// <param name="clippingRegion">See base class</param>
        public override void Draw(DrawingContext drawingContext, RectangleGeometry clippingRegion)
        {
            var theBrush = new SolidColorBrush(_color);
            var thePen = new Pen(theBrush, 1.0);
            var left = SimplePlot.X2Pxl(_x - HalfWidth);
            var right = SimplePlot.X2Pxl(_x + HalfWidth);
            var center = SimplePlot.X2Pxl(_x);
            var maxY = SimplePlot.Y2Pxl(_max);
            var p75Y = SimplePlot.Y2Pxl(_p75);
            var medianY = SimplePlot.Y2Pxl(_median);
            var p25Y = SimplePlot.Y2Pxl(_p25);
            var minY = SimplePlot.Y2Pxl(_min);

            // Whiskers from the box to the limits, each with a short cap.
            drawingContext.DrawLine(thePen, new Point(center, maxY), new Point(center, p75Y));
            drawingContext.DrawLine(thePen, new Point(center, p25Y), new Point(center, minY));
            drawingContext.DrawLine(thePen, new Point((left + center) / 2, maxY), new Point((center + right) / 2, maxY));
            drawingContext.DrawLine(thePen, new Point((left + center) / 2, minY), new Point((center + right) / 2, minY));

            // Box from P25 to P75 with the median across it.
            drawingContext.DrawRectangle(null, thePen, new Rect(left, p75Y, right - left + 1, p25Y - p75Y + 1));
            drawingContext.DrawLine(new Pen(theBrush, 2.0), new Point(left, medianY), new Point(right + 1, medianY));

            foreach (var outlier in _outliers)
            {
                drawingContext.DrawEllipse(null, thePen, new Point(center, SimplePlot.Y2Pxl(outlier)), 2, 2);
            }
        }

        #endregion
    }
}

using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Ralnedex.InterOp.UI.WPF
{
    /// <summary>
    /// Simple bar plot for GraphObject
    /// </summary>
    public class SimpleBarPlotObject : GraphObject
    {
        private readonly List<float> _barCenters = new List<float>();
        private readonly List<float> _barHeights = new List<float>();
        private readonly Color _color = Colors.Blue;
        private readonly List<float> _barWidths = new List<float>();

        // For threshold
        private float _x = 30;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="heights">Bin heights</param>
        /// <param name="centers">Bin centers</param>
        /// <param name="color">Bin color</param>
        /// <param name="parent">Parent SimplePlot</param>
        public SimpleBarPlotObject(List<float> heights, List<float> centers, Color color, SimplePlot parent)
        {
            SimplePlot = parent;
            parent.AddObject(this);
            // Both lists are kept by reference, not copied, so later changes by the caller show up
            // in the plot.
            _barHeights = heights;
            _barCenters = centers;
            _color = color;
            // Bar i's width is the gap to the next centre, and the last bar reuses the previous
            // gap: centres 10, 20, 35 give widths 10, 15, 15. A lone bar is one unit wide, and
            // with no centres the width list stays empty.
            for (int i = 0; i < centers.Count - 1; ++i)
            {
                _barWidths.Add(centers[i + 1] - centers[i]);
            }
            if (centers.Count > 1)
            {
                _barWidths.Add(_barWidths[centers.Count - 2]);
            }
            else if (centers.Count == 1)
            {
                _barWidths.Add(1.0f);
            }
        }


        #region implemented abstract members of GraphObject

        /// <summary>
        /// See base class
        /// </summary>
        public override void Calculate()
        {
        }


        /// <summary>
        /// See base class
        /// </summary>
        /// <returns>See base class</returns>
        public override double GetMaxXVal()
        {
            var x = 1.0f;
            foreach (float center in _barCenters)
            {
                if (center > x)
                    x = center;
            }
            return x;
        }


        /// <summary>
        /// See base class
        /// </summary>
        /// <returns>See base class</returns>
        public override double GetMinXVal()
        {
            if (_barCenters.Count == 0)
            {
                return 0;
            }
            var x = _barCenters[0];
            foreach (float center in _barCenters)
            {
                if (center < x)
                    x = center;
            }
            return x;
        }


        /// <summary>
        /// See base class
        /// </summary>
        /// <returns>See base class</returns>
        public override double GetMinYVal()
        {
            return 0.0f;
        }


        /// <summary>
        /// See base class
        /// </summary>
        /// <returns>See base class</returns>
        public override double GetMaxYVal()
        {
            var y = 1.0f;
            foreach (float height in _barHeights)
            {
                if (height > y)
                    y = height;
            }
            return y;
        }


        /// <summary>
        /// Set threshold
        /// </summary>
        /// <param name="val">Threshold value</param>
        /// <param name="total">Bar height above the slider</param>
        /// <param name="denom">Total of all bars</param>
        public void SetThresh(float val, out float total, out float denom)
        {
            _x = val;
            total = 0.0f;
            denom = 0.0f;
            for (int i = 0; i < _barHeights.Count; ++i)
            {
                denom += _barHeights[i];
                // A bar counts once its right edge, the centre plus half its width, is strictly
                // past the threshold. Centre 30 with width 2 has edge 31, so it counts for val 30.
                if (_barCenters[i] + _barWidths[i] / 2.0f > _x)
                {
                    total += _barHeights[i];
                }
            }
        }


        /// <summary>
        /// See base class
        /// </summary>
        /// <param name="drawingContext">See base class</param>
        /// <param name="clippingRegion">See base class</param>
        public override void Draw(DrawingContext drawingContext, RectangleGeometry clippingRegion)
        {
            var zeroY = SimplePlot.Y2Pxl(0.0);
            var theBrush = new SolidColorBrush(_color);
            
            for (int i =0; i < _barHeights.Count; i++)
            {
                var top = SimplePlot.Y2Pxl(_barHeights[i]);
                var left = SimplePlot.X2Pxl(_barCenters[i] - _barWidths[i]/2.0f);
                var right = SimplePlot.X2Pxl(_barCenters[i] + _barWidths[i] / 2.0f);
                // A bar is green when its centre is at or past the rounded threshold, so 29.6
                // colours the bar at 30. Math.Round sends halves to the even value, so 30.5 also
                // gives 30.
                drawingContext.DrawRectangle(_barCenters[i] >= System.Math.Round(_x)?Brushes.Green:theBrush, null, new Rect(left,top,right-left+1,zeroY-top+1));
                drawingContext.DrawRectangle(null, new Pen(Brushes.Black,1.0), new Rect(left, top, right-left+1, zeroY-top+1));
                
            }
        }

        #endregion
    }
}

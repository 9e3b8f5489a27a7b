using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Ralnedex.Plotting;
using Ralnedex.Table;

namespace Ralnedex.Plotting
{
    /// <summary>
    /// This class provides the functionality to dispay a boxplot of points.
    /// </summary>
    class GraphBoxPlot : GraphObject 
    {
        private float _p25;
        private float _p50;
        private float _p75;
        private float _min;
        private float _max;
        private float _iqr;
        private float _x;
        private TableControl _tableControl;
        private GraphPointSet _gps;
        private TableGraphControl _graph;
        private int _N;

        /// <summary>
        /// Constructor for boxplot.  A boxplot draws the box (inter quartile range 
        /// IQR) for the provided data.  It also identifies outliers.
        /// </summary>
        /// <param name="graph">The graph onto which that this boxplot will be plotted.</param>
        /// <param name="x">The x position of the box.</param>
        /// <param name="vals">The values to compute the box with.</param>
        /// <param name="labels">Associated lables for the data points.</param>
        /// <param name="indices">The indexes into the data table for the data points.</param>
        /// <param name="table">Pointer to the TableControl that the graph will be drawn to.</param>
        public GraphBoxPlot(TableGraphControl graph, int x, List<float> vals, List<string> labels, List<int> indices, TableControl table) : 
            base(graph)
        {
            _graph = graph;
            
            _x = x;
            // The values are sorted into a copy, so the loop below still reads vals, labels and
            // indices in their original order, and the three lists must line up by position.
            float[] sorted = vals.ToArray();
            Array.Sort(sorted);
            int len = sorted.Length;
            _N = len;
            // With no values the quartiles and IQR stay 0, so the bounds below are both 0 and the
            // loop does not run.
            if (len > 0)
            {
                // Quartiles are taken by index with no interpolation. For example, with 10 values
                // they are sorted[2], sorted[5] and sorted[7].
                _p25 = sorted[len / 4];
                _p50 = sorted[len / 2];
                _p75 = sorted[(3 * len) / 4];
                _iqr = _p75 - _p25;
            }
            _tableControl = table;
            
            _gps = new GraphPointSet(_graph);
            
            // Tukey fences: anything more than 1.5 IQR outside the box is drawn as a separate
            // point. For example, with p25=10 and p75=20, the range kept is -5 to 35.
            float min = _p25 - 1.5f * _iqr;
            float max = _p75 + 1.5f * _iqr;
            // The whiskers end at the most extreme values inside the fences, not at the fences
            // themselves. The sentinels stay in place when no value falls inside the fences.
            _min = float.MaxValue;
            _max = float.MinValue;
            for (int i = 0; i < len; i++)
            {
                float val = vals[i];
                if (val < min || val > max)
                {
                    Color markColor = Color.Blue;
                    if (_tableControl.EventDispatcher != null &&
                        _tableControl.EventDispatcher.TheMarkings.GetMarkedRow(indices[i]) != null)
                    {
                        markColor = _tableControl.EventDispatcher.TheMarkings.GetMarkedRow(indices[i]).MarkColor;
                    }
                    // Outliers are added at the raw box x, so they sit on the box's centre line
                    // and can be selected by their table row index.
                    _gps.AddPoint(x, val, labels[i], indices[i], markColor, _tableControl.IsSelected(indices[i]));
                }
                else
                {
                    if (val < _min) _min = val;
                    if (val > _max) _max = val;
                }
            }
            // This reserves room under the plot area for the sample count that Draw writes there.
            baseGraph_.BOTTOMPADDING = 60;
        }

        public override void Calculate()
        {
            
        }
        public override void Draw(Graphics g)
        {
            // This skips drawing when no in-fence value was found, in which case _max still holds
            // its float.MinValue sentinel.
            if (_max == float.MinValue || _min == float.MinValue) return;
            if (float.IsNaN(_max) || float.IsNaN(_min)) return;
           
            // The box spans 0.33 x-units either side of its centre, leaving a gap between
            // neighbouring boxes one unit apart.
            float half_dx = 0.33f; // half of our range of influence
            float x1 = baseGraph_.XToPixel(_x - half_dx);
            float x2 = baseGraph_.XToPixel(_x + half_dx);
            float x = baseGraph_.XToPixel(_x);
            float y25 = baseGraph_.Y2Pixel(_p25);
            float y50 = baseGraph_.Y2Pixel(_p50);
            float y75 = baseGraph_.Y2Pixel(_p75);
            float ymax = baseGraph_.Y2Pixel(_max);
            float ymin = baseGraph_.Y2Pixel(_min);

            try
            {
                // Draw 50th percentile
                g.DrawLine(Pens.Red, x1, y50, x2, y50);

                // Draw whiskers
                g.DrawLine(Pens.Blue, x, y75, x, ymax);
                // The whisker caps span half the box width, centred on x.
                g.DrawLine(Pens.Blue, (x + x1) / 2.0f, ymax, (x + x2) / 2.0f, ymax);

                g.DrawLine(Pens.Blue, x, y25, x, ymin);
                g.DrawLine(Pens.Blue, (x + x1) / 2.0f, ymin, (x + x2) / 2.0f, ymin);

                // Draw box
                g.DrawRectangle(Pens.Blue, x1, y75, x2 - x1 + 1, y25 - y75 + 1);
            }
            catch (OverflowException)
            {
                return;
            }

            float write_x = x1;
            float write_w = x2 - x1 + 1;
            float write_h = 12;
            // The count is written in a band 12 pixels high, just above the pixel row of the
            // graph's minimum y.
            float write_y = baseGraph_.Y2Pixel(baseGraph_.MinY) - write_h;
            float init_fsize = 12;
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            // This shrinks the font in half-point steps until the count fits within the box width.
            // If nothing fits above size 1, no count is drawn.
            do
            {
                using ( Font f = new Font(FontFamily.GenericMonospace, init_fsize) )
                {
                    if (g.MeasureString(_N.ToString(), f).Width <= write_w)
                    {
                        g.DrawString(_N.ToString(), f, Brushes.Blue,
                                new RectangleF(write_x, write_y, write_w, write_h), format);
                        break;
                    }
                    init_fsize -= 0.5f;
                } 
            }
            while (init_fsize > 1);
        }

        /// <summary>
        /// Constant identifying the number of elements drawn and with which to determine alpha.
        /// </summary>
        /// <returns>The number of elements to be drawn.</returns>
        public override int GetNumElements()
        {
            return 1;
        }

		public void Redraw()
		{
			// This rebuilds the point lookup before walking the points, so that GetIndex maps each
			// point to its current table row.
			_gps.createReverseLookup();
			for (int i = 0; i < _gps.points.Count; i++ )
			{
				int row = _gps.GetIndex(i);
				Color markColor = Color.Blue;
				if (_tableControl.EventDispatcher != null &&
					_tableControl.EventDispatcher.TheMarkings.GetMarkedRow(row) != null)
				{
					markColor = _tableControl.EventDispatcher.TheMarkings.GetMarkedRow(row).MarkColor;
				}
				_gps.setColorForIndexWithLookup(row, markColor);
			}
			baseGraph_.Redraw();
		}
    }
}

using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Ralnedex.InterOp.UI.WPF
{
    /// <summary>
    /// Binned bar plot for Q score histogram
    /// </summary>
    public class SimpleBinnedBarPlotObject : GraphObject
    {
        /// <summary>
        /// Bar i uses index i in the centre, height and both half-width lists. Draw and SetThresh
        /// walk the heights and read the other lists at the same i, so those lists need at least as
        /// many entries as there are heights.
        /// </summary>
        private readonly List<float> _barCenters = new List<float>();
        private readonly List<float> _barHeights = new List<float>();
        private readonly Color _color = Colors.Blue;
        private readonly bool _isNova;
        private readonly List<float> _barLeftWidths = new List<float>();
        private readonly List<float> _barRightWidths = new List<float>();

        // For Q threshold
        private float _x = 30;


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="heights">Bar heights</param>
        /// <param name="color">Bar color</param>
        /// <param name="parent">Parent SimplePlot</param>
        /// <param name="bins">Number of bins</param>
        /// <param name="isNova">Is NovaSeq flowcell?</param>
        public SimpleBinnedBarPlotObject(List<float> heights, Color color, SimplePlot parent, int bins, bool isNova)
        {
            SimplePlot = parent;
            _isNova = isNova;
            parent.AddObject(this);
            // Non-positive heights are stored as zero here, and the centres come from the table.
            // Heights therefore pair with centres by position.
            PortOverHeights(heights);

            // bins must be 1 to 7. It selects row bins - 1 of the 7-row tables, so any other value
            // throws IndexOutOfRangeException.
            AddCenters(bins);
            AddWidths(bins);
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="heights">Bins heights</param>
        /// <param name="parent">Parent SimplePlot</param>
        /// <param name="binLowerBound">Lower bound of bins</param>
        /// <param name="binUpperBound">Upper bound of bins</param>
        /// <param name="binValue">Value of the bin</param>
        public SimpleBinnedBarPlotObject(List<float> heights, SimplePlot parent, List<byte> binLowerBound, List<byte> binUpperBound,List<byte> binValue)
        {
            SimplePlot = parent;
            _isNova = false;
            parent.AddObject(this);
            for (int i = 0; i < binValue.Count; ++i)
            {
                // heights is indexed by bin value, with value 1 at index 0, so a bin value of 0
                // gives index -1 and throws. This loop runs before the count check below.
                _barHeights.Add(heights[binValue[i] - 1]);
            }
            if (binLowerBound.Count != binUpperBound.Count || binLowerBound.Count != binValue.Count)
            {
                throw new System.Exception("Binned ranges count mismatch");
            }
            for (int i = 0; i < binLowerBound.Count; ++i)
            {
                byte val = binValue[i];
                _barCenters.Add(val);
                // The byte operands are promoted to int, so a bin value below its lower bound
                // gives a negative width instead of wrapping.
                _barLeftWidths.Add(val - binLowerBound[i]);
                // The +1 extends the bar to the start of the next value. Lower 10, upper 19, value
                // 14 gives left 4 and right 6, so the bar spans 10 to 20.
                _barRightWidths.Add(binUpperBound[i] - val + 1);
            }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="heights">Bins heights</param>
        /// <param name="parent">Parent SimplePlot</param>
        /// <param name="binLowerBound">Lower bound of bins</param>
        /// <param name="binWidths">Bin width</param>
        public SimpleBinnedBarPlotObject(List<float> heights, SimplePlot parent, List<byte> binLowerBound, List<byte> binWidths)
        {
            SimplePlot = parent;
            _isNova = false;
            parent.AddObject(this);
            // The caller's list is kept by reference, not copied, so later changes to it show up
            // in the plot.
            _barHeights = heights;
            if (binLowerBound.Count != binWidths.Count || binLowerBound.Count != heights.Count)
            {
                throw new System.Exception("Binned ranges count mismatch");
            }
            for (int i = 0; i < binLowerBound.Count; ++i)
            {
                byte binWidth = binWidths[i];
                // The 2f forces float division. Lower 10 with width 5 gives centre 12.5 and
                // half-widths of 2.5, so the bar spans 10 to 15.
                _barCenters.Add((binLowerBound[i] + binWidth/2f));
                _barLeftWidths.Add((binWidth) / 2.0f);
                _barRightWidths.Add((binWidth)  /2.0f);
            }
        }

        /// <summary>
        /// Add the heights of the bars. Heights that are not positive are stored as zero
        /// </summary>
        /// <param name="pHeights">Bins heights</param>
        private void PortOverHeights(IEnumerable<float> pHeights)
        {
            foreach (float height in pHeights)
            {
                // Written as !(height > 0) so that NaN is stored as zero along with zero and negative
                // heights.
                if (!(height > 0))
                {
                    _barHeights.Add(0);
                    continue;
                }

                _barHeights.Add(height);
            }
        }


        /// <summary>
        /// Add the centers of the bars.
        /// </summary>
        /// <param name="bins">Number of bins. (The sizes of the bins are hard-coded, based on the number of bins.)</param>
        private void AddCenters(int bins)
        {
            float[,] centerArray =
            {
                {20, 0, 0, 0, 0, 0, 0},
                {13, 35, 0, 0, 0, 0, 0},
                {07, 20, 36, 0, 0, 0, 0},
                {07, 20, 33, 38, 0, 0, 0},
                {07, 16, 25, 33, 38, 0, 0},
                {07, 16, 24, 29, 33, 38, 0},
                {06, 15, 22, 27, 33, 37, 40}
            };
            // Nova sized bins
            float[,] nova_centerArray =
            {
                {20, 0, 0, 0, 0, 0, 0},
                {13, 35, 0, 0, 0, 0, 0},
                {07, 20, 36, 0, 0, 0, 0},
                {07, 20, 33, 38, 0, 0, 0},
                {07, 16, 25, 33, 38, 0, 0},
                {08, 13, 22, 27, 32, 37, 0},
                {06, 15, 22, 27, 33, 37, 40}
            };
            float[,] centersArray = _isNova ? nova_centerArray : centerArray;
            for (int i = 0; i < bins; ++i)
            {
                // In both tables, row bins - 1 has exactly bins non-zero entries. A zero entry
                // there would leave fewer centres than widths.
                if (centersArray[bins - 1, i] > 0)
                {
                    _barCenters.Add(centersArray[bins - 1, i]);
                }
            }
        }


        /// <summary>
        /// Add the half widths of the bars.
        /// </summary>
        /// <param name="bins">Number of bins. (The sizes of the bins are hard-coded, based on the number of bins.)</param>
        private void AddWidths(int bins)
        {
            float[,] widthArray =
            {
                {20, 0, 0, 0, 0, 0, 0},
                {13, 7, 0, 0, 0, 0, 0},
                {07, 9, 7, 0, 0, 0, 0},
                {07, 10, 4, 4, 0, 0, 0},
                {07, 6, 6, 4, 4, 0, 0},
                {07, 6, 4, 2, 3, 3, 0},
                {6, 5, 2, 2, 3, 2, 0},
            };
            float[,] lwidthArray =
            {
                {29, 0, 0, 0, 0, 0, 0},
                {15, 25, 0, 0, 0, 0, 0},
                {3, 10, 23, 0, 0, 0, 0},
                {3, 9, 1, 21, 0, 0, 0},
                {3, 4, 4, 1, 21, 0, 0},
                {3, 4, 3, 1, 2, 22, 0},
                {4, 5, 3, 3, 2, 3, 20},
            };
            // Nova width bins
            float[,] nova_widthArray =
            {
                {20, 0, 0, 0, 0, 0, 0},
                {13, 7, 0, 0, 0, 0, 0},
                {07, 9, 7, 0, 0, 0, 0},
                {07, 10, 4, 4, 0, 0, 0},
                {07, 6, 6, 4, 4, 0, 0},
                {08, 3, 2, 2, 2, 2, 0},
                {6, 5, 2, 2, 3, 2, 0},
            };
            float[,] nova_lwidthArray =
            {
                {29, 0, 0, 0, 0, 0, 0},
                {15, 25, 0, 0, 0, 0, 0},
                {3, 10, 23, 0, 0, 0, 0},
                {3, 9, 1, 21, 0, 0, 0},
                {3, 4, 4, 1, 21, 0, 0},
                {2, 7, 3, 3, 3, 3, 0},
                {4, 5, 3, 3, 2, 3, 20},
            };
            // The widthArray tables supply the left half-widths and the lwidthArray tables the
            // right. Example, 3 bins, not Nova: centres 7, 20, 36, left 7, 9, 7, right 3, 10, 23,
            // so the first bar spans 0 to 10.
            float[,] lwidths = _isNova ? nova_widthArray : widthArray;
            float[,] rwidths = _isNova ? nova_lwidthArray : lwidthArray;
            // Unlike AddCenters, every column up to bins is added, zeros included. With 7 bins the
            // last bar gets a left half-width of 0.
            for (int i = 0; i < bins; ++i)
            {
                _barLeftWidths.Add(lwidths[bins - 1, i]);
                _barRightWidths.Add(rwidths[bins - 1, i]);
            }
        }


        /// <summary>
        /// Find threshold edge of the bin most closely matching a given value.
        /// If the value falls outside of all bins, return the rounded value.
        /// </summary>
        /// <param name="val">Threshold value</param>
        /// <returns>Bin edge</returns>
        float GetEdgeOfBin(float val)
        {
            float result = (float)System.Math.Round(val);
            // The last bar is taken as the rightmost. A value past its right edge, or an empty
            // plot, returns the rounded value.
            if (_barCenters.Count == 0 || val > (_barCenters[_barCenters.Count - 1] + _barRightWidths[_barRightWidths.Count - 1]))
            {
                return result;
            }
            for (int i = 0; i < _barCenters.Count; ++i)
            {
                // Bars are taken as sorted by left edge. The result is the left edge of the last
                // bar starting at or below val; a val left of the first bar keeps the rounded
                // value. In the 3-bin example, val 25 gives 11.
                if (!(val >= (_barCenters[i] - _barLeftWidths[i])))
                {
                    break;
                }
                result = _barCenters[i] - _barLeftWidths[i];
            }
            return result;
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
            // Starting at 1 keeps the result at least 1, including when there are no bars.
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
            // With no bars the minimum is 0.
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
            // Starting at 1 keeps the result at least 1 when the list is empty or all heights are
            // below 1.
            var y = 1.0f;
            foreach (float height in _barHeights)
            {
                if (height > y)
                    y = height;
            }
            return y;
        }


        /// <summary>
        /// Set the threshold value
        /// </summary>
        /// <param name="val">Threshold value</param>
        /// <param name="total">Bars above threshold</param>
        /// <param name="denom">Total of all bins heights</param>
        /// <returns>Bin nearest to threshold value</returns>
        public float SetThresh(float val, out float total, out float denom)
        {
            //setup q threshold
            _x = val;
            total = 0.0f;
            denom = 0.0f;
            for (int i = 0; i < _barHeights.Count; ++i)
            {
                denom += _barHeights[i];
                // A bar counts in full once its right edge is strictly past the threshold. Centre
                // 20 with right half-width 10 counts for val 29.9 but not for 30.
                if (_barCenters[i] + _barRightWidths[i] > _x)
                {
                    total += _barHeights[i];
                }
            }
            return GetEdgeOfBin(val);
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

            for (int i = 0; i < _barHeights.Count; i++)
            {
                var top = SimplePlot.Y2Pxl(_barHeights[i]);
                var left = SimplePlot.X2Pxl(_barCenters[i] - _barLeftWidths[i]);
                var right = SimplePlot.X2Pxl(_barCenters[i] + _barRightWidths[i]);
                // A bar is green when its centre is at or past the left edge of the bin holding
                // the threshold. This compares centres, not the right edges tested in SetThresh.
                drawingContext.DrawRectangle(_barCenters[i] >= System.Math.Round(GetEdgeOfBin(_x)) ? Brushes.Green : theBrush, null, new Rect(left, top, right - left + 1, zeroY - top + 1));
                // The outline is drawn after the fill so it lies on top.
                drawingContext.DrawRectangle(null, new Pen(Brushes.Black, 1.0), new Rect(left, top, right - left + 1, zeroY - top + 1));
            }
        }

        #endregion
    }
}

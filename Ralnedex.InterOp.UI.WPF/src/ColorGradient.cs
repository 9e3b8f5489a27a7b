using System;
using System.Windows.Media;

namespace Ralnedex.InterOp.UI.WPF
{
    /// <summary>
    /// ColorGradient is an object used to map values to colors in a color gradient.  The 
    /// user can specify the number of colors.  Colors between the gradient colors are
    /// linearly interpolated.
    /// </summary>
    public class ColorGradient
    {
        protected double _MinValue = 0;

        protected double _MaxValue = 1;

        protected bool BAutoScale = true;

        protected Color[] GradientColors;

        /// <summary>
        /// GetBoundingColors returns its results through these shared fields, and GetGradientColor
        /// reads them right afterwards.
        /// </summary>
        protected double[] BoundingValsWorker = new double[2];

        protected Color[] BoundingColorWorker = new Color[2];

        /// <summary>
        /// Default constructor.  Creates a ColorGradientObject with a gradient of yellow to green.
        /// </summary>
        public ColorGradient()
        {
            GradientColors = new Color[2];
            GradientColors[0] = System.Windows.Media.Colors.Yellow;
            GradientColors[1] = System.Windows.Media.Colors.Green;
        }

        /// <summary>
        /// Creates a gradient definition with the specified number of colors.
        /// </summary>
        public ColorGradient(int numColors)
        {
            // The entries stay unset until they are assigned through the indexer or Colors.
            GradientColors = new Color[numColors];
        }

        public Color this[int i]
        {
            get
            {
                if (GradientColors == null)
                    throw new Exception("Color contour array is null.");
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
        /// The minimum value of the range spanned by the gradient.  All values less 
        /// than this value will be clamped to the min color.
        /// </summary>
        public double MinValue
        {
            get
            {
                return _MinValue;
            }
            set
            {
                // Rejecting NaN and infinity keeps the autoscale stepping loops finite.
                if (double.IsNaN(value) || double.IsInfinity(value))
                    throw new Exception("Invalid value for MinValue. Value cannot be a NaN or infinity.");
                _MinValue = value;
            }
        }

        /// <summary>
        /// The maximum value of the range spanned by the gradient.  All values greater 
        /// than this value will be clamped to the max color.
        /// </summary>
        public double MaxValue
        {
            get
            {
                return _MaxValue;
            }
            set
            {
                if (double.IsNaN(value) || double.IsInfinity(value))
                    throw new Exception("Invalid value for MaxValue. Value cannot be a NaN or infinity.");
                _MaxValue = value;
            }
        }

        /// <summary>
        /// The color spectrum that defines this gradient object.
        /// </summary>
        public Color[] Colors
        {
            get
            {
                return GradientColors;
            }
            set
            {
                // A null assignment is ignored, and the previous colors stay in place.
                if (value != null)
                    GradientColors = value;
            }
        }

        /// <summary>
        /// Gets the gradient color for the specified value.  Normal mapping uses interpolation to calculate to mapped color.
        /// </summary>
        public Color GetGradientColor(double val)
        {
            // The swap is written back to the fields, so an inverted range stays corrected for all
            // later calls.
            if (_MaxValue < _MinValue)
            {
                double swap = _MaxValue;
                _MaxValue = _MinValue;
                _MinValue = swap;
            }

            // Autoscaling runs only once. It widens the stored range to multiples of a step sized
            // for about 10 steps, then clears the flag so later calls keep that range. For
            // example, 3..97 gives step 10 and a range of 0..100. It is skipped when the range is
            // empty or the maximum is 0.
            if (BAutoScale && _MaxValue != _MinValue && _MaxValue != 0)
            {
                double step = CalculateAxisStepSize(_MinValue, _MaxValue, 10);
                FindMinMax(ref _MinValue, ref _MaxValue, step);
                BAutoScale = false;
            }

            if (GradientColors == null)
                throw new Exception("Gradient color array is null (ColorGradient object).");

            // A single color is returned for every value, so no interpolation is needed.
            if (GradientColors.Length == 1)
                return GradientColors[0];
            GetBoundingColors(val);
            return InterpolateLinearColor(val, BoundingColorWorker[0], BoundingValsWorker[0], BoundingColorWorker[1], BoundingValsWorker[1]);
        }

        /// <summary>
        /// Gets the two colors that bound the specified value on the mapped colors.  If the value lies outside
        /// of the color range, the colors of the first or last segment are used.
        /// </summary>
        protected void GetBoundingColors(double val)
        {
            if (GradientColors.Length == 2)
            {
                BoundingColorWorker[0] = GradientColors[0];
                BoundingColorWorker[1] = GradientColors[1];
                BoundingValsWorker[0] = MinValue;
                BoundingValsWorker[1] = MaxValue;
                return;
            }
            // N colors divide the range into N-1 equal segments. For example, 0..100 with 5 colors
            // gives segments of 25.
            double segmentSize = (_MaxValue - _MinValue) / (GradientColors.Length - 1);
            double segLowVal = _MinValue;

            // Values outside the range get the end segment, and InterpolateLinearColor then clamps
            // them to the end color.
            if (val <= _MinValue)
            {
                BoundingColorWorker[0] = GradientColors[0];
                BoundingColorWorker[1] = GradientColors[1];
                BoundingValsWorker[0] = _MinValue;
                BoundingValsWorker[1] = _MinValue + segmentSize;
                return;
            }
            else if (val >= _MaxValue)
            {
                BoundingColorWorker[0] = GradientColors[GradientColors.Length - 2];
                BoundingColorWorker[1] = GradientColors[GradientColors.Length - 1];
                BoundingValsWorker[0] = _MaxValue - segmentSize;
                BoundingValsWorker[1] = _MaxValue;
                return;
            }
            else
            {
                for (int i = 0; i < GradientColors.Length; i++)
                {
                    // Both ends are inclusive, so a value on a shared boundary takes the lower
                    // segment.
                    if (segLowVal <= val && segLowVal + segmentSize >= val)
                    {
                        BoundingColorWorker[0] = GradientColors[i];
                        BoundingValsWorker[0] = segLowVal;
                        BoundingColorWorker[1] = GradientColors[i + 1];
                        BoundingValsWorker[1] = segLowVal + segmentSize;
                        return;
                    }
                    segLowVal += segmentSize;
                }
            }
            BoundingColorWorker[0] = GradientColors[0];
            BoundingColorWorker[1] = GradientColors[1];
        }

        /// <summary>
        /// Gets the interpolated color for the contour value.
        /// </summary>
        protected Color InterpolateLinearColor(double val, Color minColor, double minVal, Color maxColor, double maxVal)
        {
            if (minVal == maxVal)
                return minColor;
            if (maxVal - minVal == 0)
                return maxColor;
            if (val <= minVal)
                return minColor;
            if (val >= maxVal)
                return maxColor;
            // mapVal is the weight of minColor: 1 at minVal and 0 at maxVal. For example, with
            // 0..10 and val 2.5 it is 0.75, so the result is 75% minColor. FromRgb always returns
            // an opaque color.
            double mapVal = (maxVal - val) / (Math.Abs(maxVal - minVal));

            return Color.FromRgb((byte)(minColor.R * mapVal + maxColor.R * (1.0 - mapVal)),
                (byte)(minColor.G * mapVal + maxColor.G * (1.0 - mapVal)),
                (byte)(minColor.B * mapVal + maxColor.B * (1.0 - mapVal)));
        }

        protected static double CalculateAxisStepSize(double min, double max, double targetSteps)
        {
            double temp;
            if (min > max)
            {
                temp = min;
                min = max;
                max = temp;
            }

            double range = Math.Abs(max - min);

            // A zero range would make Log10 return negative infinity, so a fixed step is returned
            // instead.
            if (range == 0)
            {
                return .5;
            }

            // Calculate an initial guess at step size
            double tempStep = range / targetSteps;

            // Get the magnitude of tempStep
            double mag = Math.Floor(Math.Log10(tempStep));
            double magPow = Math.Pow(10, mag);

            // Calculate most significant digit of tempStep
            double magMsd = (int)(tempStep / magPow + 0.5);

            // promote the MSD to either 1, 2, or 5
            if (magMsd > 5.0)
                magMsd = 10.0;
            else if (magMsd > 2.0)
                magMsd = 5.0;
            else if (magMsd > 1.0)
                magMsd = 2.0;

            return magMsd * magPow;
        }

        /// <summary>
        /// Moves min down and max up to the nearest step multiples. A value of 0 stays 0.
        /// </summary>
        protected static void FindMinMax(ref double min, ref double max, double step)
        {
            double newMin = Math.Round(min / step);
            if (newMin * step > min)
                newMin -= 1;
            newMin *= step;
            double newMax = Math.Round(max / step);

            if (newMax * step < max)
                newMax += 1;
            newMax *= step;

            // Makes sure the widened maximum never falls below the original one.
            if (newMax < max)
                newMax += step;

            min = newMin;
            max = newMax;
            if (min == max)
            {
                if (double.IsNaN(min) || double.IsInfinity(min))
                {
                    min = 0.0;
                    min = 1.0;
                }
                else
                {
                    // Separates equal bounds so the gradient still spans a nonzero range.
                    min = min - .1;
                    max = max + .1;
                }
                step = (max - min) / 10.0;
            }
        }
    }
}

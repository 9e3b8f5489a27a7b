using System;
using System.Linq;

namespace InterOp.Logic.Utils
{
    /// <summary>
    /// Small numeric helpers for summaries, candlesticks and scatter plots.
    /// </summary>
    public static class MathSupportFunctions
    {
        /// <summary>
        /// Mean of the values, NaN values left out (as StatsHelper.GetStats does).
        /// </summary>
        public static float mean(float[] data)
        {
            return data.ToList().GetStats().Mean;
        }

        /// <summary>
        /// Sample standard deviation (divides by count - 1), NaN values left out.
        /// </summary>
        public static float stdev(float[] data)
        {
            return data.ToList().GetStats().Dev;
        }

        /// <summary>
        /// Percentile (0-100) of data sorted ascending, interpolating between the two nearest
        /// values; e.g. {1,2,3,4} at 25 gives 1.75.
        /// </summary>
        public static float percentilePreSorted(float[] sortedData, int percentile)
        {
            double rank = percentile / 100.0 * (sortedData.Length - 1);
            int lower = (int)Math.Floor(rank);
            int upper = (int)Math.Ceiling(rank);
            return (float)(sortedData[lower] + (rank - lower) * (sortedData[upper] - sortedData[lower]));
        }

        /// <summary>
        /// Returns the k-th smallest value (0-based) of values[left..right], partly reordering the
        /// array in place (quickselect).
        /// </summary>
        public static float FastPercentile(float[] values, int left, int right, int k)
        {
            while (left < right)
            {
                float pivot = values[(left + right) / 2];
                int i = left, j = right;
                while (i <= j)
                {
                    while (values[i] < pivot) i++;
                    while (values[j] > pivot) j--;
                    if (i <= j)
                    {
                        float t = values[i]; values[i] = values[j]; values[j] = t;
                        i++; j--;
                    }
                }
                if (k <= j) right = j;
                else if (k >= i) left = i;
                else break;
            }
            return values[k];
        }

        /// <summary>
        /// Least-squares line through the points: returns {intercept, slope}.
        /// </summary>
        public static float[] LinearFit(float[] x, float[] y)
        {
            double n = x.Length, sx = 0, sy = 0, sxx = 0, sxy = 0;
            for (int i = 0; i < x.Length; i++)
            {
                sx += x[i]; sy += y[i]; sxx += x[i] * (double)x[i]; sxy += x[i] * (double)y[i];
            }
            double slope = (n * sxy - sx * sy) / (n * sxx - sx * sx);
            double intercept = (sy - slope * sx) / n;
            return new[] { (float)intercept, (float)slope };
        }

        /// <summary>
        /// Coefficient of determination (square of the correlation coefficient) of x and y.
        /// </summary>
        public static float CalculateR2(float[] x, float[] y)
        {
            double n = x.Length, sx = 0, sy = 0, sxx = 0, syy = 0, sxy = 0;
            for (int i = 0; i < x.Length; i++)
            {
                sx += x[i]; sy += y[i]; sxx += x[i] * (double)x[i]; syy += y[i] * (double)y[i]; sxy += x[i] * (double)y[i];
            }
            double r = (n * sxy - sx * sy) / Math.Sqrt((n * sxx - sx * sx) * (n * syy - sy * sy));
            return (float)(r * r);
        }
    }
}

/*
 * Numeric helpers: summary statistics of a float list, a median of a sorted list, and formatting
 * of values given in G units with an empty, K, M or G suffix chosen by size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InterOp.Model;
using InterOp.Logic.Metrics;
using InterOp.Model.Enums;

namespace InterOp.Logic.Utils
{
    public static class StatsHelper
    {

        /// <summary>
        /// NaN values are excluded from mean, deviation and median; the list is still sorted in
        /// place with them in it.
        /// </summary>
        public static StatsStruct GetStats(this List<float> data)
        {
            // Computes the mean and a sample standard deviation (divided by count minus one) over
            // non-NaN values. With no such values the mean stays 0, and with one value the
            // deviation stays 0. For [1, 3, 2, NaN] the mean is 2, the deviation 1 and the median
            // 2.
            StatsStruct stats = new StatsStruct();
            int count = 0;
            foreach(float val in data.Where(f=>!Single.IsNaN(f)))
            {
                stats.Mean += val;
                count++;
            }
            if(count > 0)
            {
                stats.Mean /= count;
            }
            foreach(float val in data.Where(f=>!Single.IsNaN(f)))
            {
                stats.Dev += (val - stats.Mean) * (val - stats.Mean);
            }
            if(count > 1)
            {
                stats.Dev = (float)Math.Sqrt(stats.Dev / (count - 1));
            }

            // Sorting changes the caller's list; the median needs sorted order, and NaN values are
            // removed only after the sort.
            data.Sort();
            stats.Median = GetMedianForSortedList(data.Where(f=>!Single.IsNaN(f)).ToList());
            return stats;
        }

        public static float GetMedianForSortedList(List<float> list)
        {
            int size = list.Count;
            if (size == 0)
                return 0;

            // Even sizes average the two middle values, so [1,2,3,4] gives 2.5; an empty list
            // gives 0.
            if (size%2 == 0)
            {
                float val1 = list[(size / 2) - 1];
                float val2 = list[size / 2];
                return (val1 + val2) / 2;
            }
            return list[size / 2];
        }

        public static string GetUnits(float valueInG)
        {
            // Thresholds: below 1e-6 G there is no suffix, below 1e-3 the suffix is K, below 1 it
            // is M, and otherwise it is G.
            if (valueInG < 1e-6)
            {
                return string.Empty;
            }
            if (valueInG < 1e-3)
            {
                return "K";
            }
            if (valueInG < 1.0)
            {
                return "M";
            }
            return "G";
        }

        public static string AutoScale(float valueInG, string format)
        {
            // The value is rescaled to the unit of its suffix; 0.0005 G gets K and, with format
            // "0", prints as "500 K".
            string units = GetUnits(valueInG);

            // Bases
            if (String.IsNullOrEmpty(units))
            {
                var rawNumber = valueInG * 1e9f;
                return rawNumber.ToString(format);
            }

            // Kilobases
            if (units.ToUpper() == "K")
            {
                var rawNumber = valueInG * 1e6f;
                return rawNumber.ToString(format) + " " + units;
            }

            // Megabases
            if (units.ToUpper() == "M")
            {
                var rawNumber = valueInG * 1e3f;
                return rawNumber.ToString(format) + " " + units;
            }

            // Gigabases
            return valueInG.ToString(format) + " " + units;
        }

        public static float ConvertToG(float bytes)
        {
            return bytes / 1e9f;
        }

        
    }
}

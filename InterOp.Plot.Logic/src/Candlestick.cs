/*
 * Builds box-plot points. The constructor sorts a sample and takes its quartiles and median. It
 * sets the whiskers to the smallest and largest values within 1.5 interquartile ranges of the
 * quartiles, and can collect the other values as outliers. Values sit in the inherited Data array
 * at the indices CandlestickFields gives, and MinValue and MaxValue return the whiskers for
 * autoscaling.
 */
namespace InterOp.Plot.Logic
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using InterOp.Logic.Utils;

    [DataContract]
    public class Candlestick : SeriesDataPoint
    {
        public override float XValue
        {
            get { return (float) this.Data[0]; }
            set { this.Data[0] = value; }
        }

        public float UpperLimit
        {
            get { return (float) this.Data[1]; }
            set { this.Data[1] = value; }
        }

        public float P75
        {
            get { return (float) this.Data[2]; }
            set { this.Data[2] = value; }
        }

        public float P50
        {
            get { return (float) this.Data[3]; }
            set { this.Data[3] = value; }
        }

        public float P25
        {
            get { return (float) this.Data[4]; }
            set { this.Data[4] = value; }
        }

        public float LowerLimit
        {
            get { return (float) this.Data[5]; }
            set { this.Data[5] = value; }
        }

        public List<float> Outliers { get; set; }

        public override float MaxValue
        {
            get
            {
                return this.UpperLimit;
            }
        }

        public override float MinValue
        {
            get
            {
                return this.LowerLimit;
            }
        }

        public Candlestick(float x, List<float> data, bool includeOutliers)
            : base()
        {
            // Six slots in the order x, upper limit, 75th, 50th and 25th percentile, then lower
            // limit.
            Data = new object[6];
            Outliers = new List<float>();
            // The percentile calls get a sorted copy; the scan below walks the unsorted input,
            // which yields the same limits since only a min and max are kept.
            float[] sortedData = data.ToArray();
            Array.Sort<float>(sortedData);
            int count = sortedData.Length;
            float iqr = 0;
            XValue = x;
            // With an empty sample no percentile is set and iqr stays 0.
            if (count > 0)
            {
                P25 = MathSupportFunctions.percentilePreSorted(sortedData, 25);
                P50 = MathSupportFunctions.percentilePreSorted(sortedData, 50);
                P75 = MathSupportFunctions.percentilePreSorted(sortedData, 75);
                iqr = P75 - P25;
            }

            // Start at the extremes so any kept value replaces them; if the sample is empty or
            // every value is an outlier, the limits stay at float.MaxValue and float.MinValue.
            LowerLimit = float.MaxValue;
            UpperLimit = float.MinValue;
            for (int i = 0; i < count; ++i)
            {
                // Example: P25 = 2 and P75 = 4 give iqr 2, so values below -1 or above 7 are
                // outliers, kept only when includeOutliers is true.
                float lowOutlier = (P25 - 1.5F * iqr);
                float highOutlier = (P75 + 1.5F * iqr);
                float d = data[i];
                if (d < lowOutlier || d > highOutlier)
                {
                    if (includeOutliers)
                    {
                        Outliers.Add(d);
                    }
                }
                else
                {
                    LowerLimit = Math.Min(LowerLimit, data[i]);
                    UpperLimit = Math.Max(UpperLimit, data[i]);
                }
            }
        }
    }

    [DataContract]
    public class CandlestickFields : SeriesDataFields
    {
        [DataMember]
        public int x { get { return 0; } }

        [DataMember]
        public int ul { get { return 1; } }

        [DataMember]
        public int p75 { get { return 2; } }

        [DataMember]
        public int p50 { get { return 3; } }

        [DataMember]
        public int p25 { get { return 4; } }

        [DataMember]
        public int ll { get { return 5; } }

        public CandlestickFields()
            : base()
        {
        }
    }
}

namespace InterOp.Plot.Logic
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class PlotData
    {
        [DataMember]
        public Axes Axes { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public List<PlotSeries> Series { get; set; }

        /// <summary>
        /// Not serialized; holds server-side counts only.
        /// </summary>
        public List<int> NumberOfPoints { get; set; }

        /// <summary>
        /// This is a helper for external users, who are not able to access the x axis min and max.
        /// </summary>
        /// <param name="setMinsToZero"> True if either axis should start at 0 instead of the min value of the data. Max's are never zero unless there is no data or len(data)==1.</param>
        /// <param name="yMaxScalingFactor"></param>
        public void AutoScale(bool setMinsToZero = true, float yMaxScalingFactor = 1.1f)
        {
            /* Temporarily set the x and y values to infinity before scanning the data */
            this.Axes.Y.Min = float.MaxValue;
            this.Axes.Y.Max = float.MinValue;
            this.Axes.X.Min = float.MaxValue;
            this.Axes.X.Max = float.MinValue;
            foreach (PlotSeries series in this.Series)
            {
                foreach (var point in series.DataPoints)
                {
                    // The X minimum is taken only when setMinsToZero is false, so otherwise both
                    // minima reset to 0 below.
                    this.Axes.Y.Max = System.Math.Max(this.Axes.Y.Max, point.MaxValue);
                    this.Axes.X.Max = System.Math.Max(this.Axes.X.Max, point.XValue);
                    if (!setMinsToZero)
                    {
                        this.Axes.X.Min = System.Math.Min(this.Axes.X.Min, point.XValue);
                        this.Axes.Y.Min = System.Math.Min(this.Axes.Y.Min, point.MinValue);
                    }
                }
            }

            // overwrite the infinite values if no data points exist.
            this.Axes.Y.Min = this.Axes.Y.Min == float.MaxValue ? 0 : this.Axes.Y.Min;
            // Pads the maximum; with the default 1.1 a top of 10 becomes 11.0001, and the small
            // offset keeps an all-zero plot from having a zero-height axis.
            this.Axes.Y.Max = this.Axes.Y.Max == float.MinValue ? 0 : yMaxScalingFactor * this.Axes.Y.Max + 0.0001F;

            this.Axes.X.Min = this.Axes.X.Min == float.MaxValue ? 0 : this.Axes.X.Min;
            this.Axes.X.Max = this.Axes.X.Max == float.MinValue ? 0 : this.Axes.X.Max;
        }

        public PlotData()
            : base()
        {
            this.Series = new List<PlotSeries>();
            this.Axes = new Axes();
        }
    }
}

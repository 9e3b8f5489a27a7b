/*
 * Enums that name bar placement options and plot series kinds, marked DataContract for
 * serialization.
 */
using System.Runtime.Serialization;

namespace InterOp.Plot.Logic
{
    [DataContract]
    public enum BarSeriesOptions
    {
        Centered,
        Shifted
    }

    [DataContract]
    public enum SeriesType
    {
        Candlestick,
        Line,
        Bar,
        Trendline
    }

}

/*
 * Checks that PlotData.AutoScale fits both axes around the points of every series, candlestick
 * values included. The first argument pins both minima at zero and the second multiplies the top
 * of the Y range.
 */
using System.Collections.Generic;
using InterOp.Plot.Logic;
using Xunit;

namespace Tests.PlotLogic
{
    public class PlotDataAutoScaleTests
    {
        private static PlotData WithPoints()
        {
            var plot = new PlotData();
            var series = new PlotSeries { TypeEnum = SeriesType.Line };
            series.Add(new Point(1, 2));
            series.Add(new Point(3, -1));
            plot.Series.Add(series);
            var sticks = new PlotSeries { TypeEnum = SeriesType.Candlestick };
            sticks.Add(new Candlestick(2, new List<float> { 4, 5, 6 }, false));
            plot.Series.Add(sticks);
            return plot;
        }

        [Fact]
        public void AutoScale_SpansTheDataWithHeadroomOnTop()
        {
            var plot = WithPoints();
            // Y.Max is the highest value, the candlestick's 6, times 1.1 plus 0.0001; X.Max is the
            // largest X, 3.
            plot.AutoScale(true, 1.1f);
            Assert.Equal(0f, plot.Axes.X.Min);
            Assert.Equal(0f, plot.Axes.Y.Min);
            Assert.Equal(3f, plot.Axes.X.Max);
            Assert.Equal(1.1f * 6 + 0.0001f, plot.Axes.Y.Max, 4);

            // Without zero-pinning the minima follow the data: X from the point at 1 and Y from
            // the point at -1.
            plot.AutoScale(false, 1f);
            Assert.Equal(1f, plot.Axes.X.Min);
            Assert.Equal(-1f, plot.Axes.Y.Min);
            Assert.Equal(6.0001f, plot.Axes.Y.Max, 4);
        }

        [Fact]
        public void AutoScale_WithNoPointsGivesZeroAxes()
        {
            var plot = new PlotData();
            plot.Series.Add(new PlotSeries());
            plot.AutoScale(false, 1.1f);
            Assert.Equal(new float[] { 0, 0, 0, 0 }, new[] { plot.Axes.X.Min, plot.Axes.X.Max, plot.Axes.Y.Min, plot.Axes.Y.Max });
        }
    }
}

/*
 * Checks the subtile views: candlestick series of PF grid and FWHM grid values per X bin and per Y
 * bin across tiles, and the flowcell heat map that holds each tile's bins. Series 0 is by X bin
 * and series 1 by Y bin. Percent PF for a bin comes from the PF and raw counts of that bin.
 */
using System.Linq;
using InterOp.Logic.Utils;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;
using InterOp.Plot.Logic;
using Xunit;

namespace Tests.PlotLogic
{
    public class PlotDataSubtileTests
    {
        /// <summary>
        /// Two tiles each split into two X bins and one Y bin over 0.5 mm2; the count arrays are
        /// indexed [x, y].
        /// </summary>
        private static InterOp.Model.RunMetrics RunWithPfGrid()
        {
            var run = PlotRun.New();
            run.PfGridData.NumBinsX = 2;
            run.PfGridData.NumBinsY = 1;
            run.PfGridData.LocsAreaInMm = 0.5f;
            run.PfGridData.AddMetric(new PfGridMetric(1, 1101)
            {
                ClusterCount = new uint[,] { { 100 }, { 200 } }, PfClusterCount = new uint[,] { { 50 }, { 150 } }
            });
            run.PfGridData.AddMetric(new PfGridMetric(1, 1102)
            {
                ClusterCount = new uint[,] { { 300 }, { 400 } }, PfClusterCount = new uint[,] { { 300 }, { 100 } }
            });
            return run;
        }

        [Fact]
        public void PfGrid_GivesCandlesticksOfPercentPfPerXAndYBin()
        {
            var plot = PlotDataPf.GetPlotData(RunWithPfGrid(), "PercentPf", new FilterOptions());

            var x = plot.Series[0].DataPoints.Cast<Candlestick>().ToList();
            var y = plot.Series[1].DataPoints.Cast<Candlestick>().ToList();
            // Bin x=0: 50% and 100%; bin x=1: 75% and 25%.
            Assert.Equal(new[] { 75f, 50f }, x.Select(c => c.P50));
            // The by-tile name is expected to give the same X-bin medians.
            var byTile = PlotDataPf.GetPlotData(RunWithPfGrid(), "PercentPfByTile", new FilterOptions());
            Assert.Equal(new[] { 75f, 50f }, byTile.Series[0].DataPoints.Cast<Candlestick>().Select(c => c.P50));
            // One Y bin: count-weighted over X, 200/300 and 400/700.
            Assert.Equal((200f / 300 * 100 + 400f / 700 * 100) / 2, y.Single().P50, 3);
            // Each bin gets one value per tile, and there are two tiles here.
            Assert.Equal(new[] { 2, 2 }, plot.NumberOfPoints);
            Assert.Equal("Subtile bin number", plot.Axes.X.Title);
        }

        [Fact]
        public void PfGrid_TileFilterAndDensityPerBin()
        {
            var plot = PlotDataPf.GetPlotData(RunWithPfGrid(), "Density", new FilterOptions { TileNumber = 2 });

            // Only tile 1102 is left: 300 and 400 clusters over 0.5 mm2.
            Assert.Equal(new[] { 600f, 800f }, plot.Series[0].DataPoints.Cast<Candlestick>().Select(c => c.P50));
            // Intensity is not a grid metric here, and GetPlotData is expected to throw a plain
            // Exception for it.
            Assert.Throws<System.Exception>(() => PlotDataPf.GetPlotData(RunWithPfGrid(), "Intensity", new FilterOptions()));
            // A run with no PF grid metrics gives no plot.
            Assert.Null(PlotDataPf.GetPlotData(PlotRun.New(), "PercentPf", new FilterOptions()));
        }

        [Fact]
        public void PfGrid_HeatMapHoldsEachBinOfTheSubtileViewsMetric()
        {
            // Each of the subtile view's PercentPfBy* names is a % PF figure.
            var data = PlotDataFlowcell.GetPlotData(RunWithPfGrid(), MetricType.PercentPfByLane, new FilterOptions(), false);

            // Tile 1101 has 50 of 100 PF in X bin 0 and 150 of 200 in X bin 1, which is 50 and 75
            // percent; X bin 1 of tile 1102 is 100 of 400, 25 percent.
            Assert.Equal(2, data.NumXBins);
            Assert.Equal(new[] { 50f }, data.TileValuesByLane[0][0][0]);
            Assert.Equal(new[] { 75f }, data.TileValuesByLane[0][0][1]);
            Assert.Equal(new[] { 25f }, data.TileValuesByLane[0][1][1]);
        }

        private static InterOp.Model.RunMetrics RunWithFwhmGrid()
        {
            var run = PlotRun.New();
            run.FwhmGridData.NumberOfGridsX = 2;
            run.FwhmGridData.NumberOfGridsY = 2;
            // Each channel's grid is flat with X varying fastest, as the reader fills it:
            // (x0,y0)=1, (x1,y0)=2, (x0,y1)=3, (x1,y1)=4.
            run.FwhmGridData.AddMetric(new FwhmGridMetric(1, 1101, 1)
            {
                Fwhm = new[] { new float[] { 1, 2, 3, 4 }, new float[] { 5, 6, 7, 8 } }
            });
            run.FwhmGridData.MaxCycle = 1;
            return run;
        }

        [Fact]
        public void FwhmGrid_XBinsAverageOverYAndYBinsOverX()
        {
            var plot = PlotDataFwhm.GetPlotData(RunWithFwhmGrid(), "FwhmGrid", new FilterOptions { Channel = "red" });

            // For red, X bin 0 averages (1 + 3) / 2 = 2 and X bin 1 (2 + 4) / 2 = 3; Y bin 0
            // averages (1 + 2) / 2 = 1.5 and Y bin 1 (3 + 4) / 2 = 3.5.
            Assert.Equal(new[] { 2f, 3f }, plot.Series[0].DataPoints.Cast<Candlestick>().Select(c => c.P50));
            Assert.Equal(new[] { 1.5f, 3.5f }, plot.Series[1].DataPoints.Cast<Candlestick>().Select(c => c.P50));

            // Without a channel filter each channel adds its own value per bin.
            var all = PlotDataFwhm.GetPlotData(RunWithFwhmGrid(), "FwhmGrid", new FilterOptions());
            Assert.Equal(new[] { 2, 2 }, all.NumberOfPoints);
            // X bin 0 holds red's 2 and green's (5 + 7) / 2 = 6, whose median is 4.
            Assert.Equal(4f, ((Candlestick)all.Series[0].DataPoints[0]).P50);
        }

        [Fact]
        public void FwhmGrid_HeatMapHoldsTheGridOfTheChosenChannelAndCycle()
        {
            // FWHMByTile is the subtile view's name for the FWHM grid.
            var data = PlotDataFlowcell.GetPlotData(RunWithFwhmGrid(), MetricType.FWHMByTile, new FilterOptions { Channel = "green", Cycle = 1 }, false);

            var tile = data.TileValuesByLane[0][0];
            // Green's grid of 5, 6, 7, 8 is laid out [x][y], so X bin 0 holds 5 and 7 and X bin 1
            // holds 6 and 8.
            Assert.Equal(new[] { 5f, 7f }, tile[0]);
            Assert.Equal(new[] { 6f, 8f }, tile[1]);
            Assert.Equal("1101", data.TileNamesByLane[0][0]);
        }
    }
}

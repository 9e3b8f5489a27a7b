/*
 * Draws distortion curves from the flowcell run data in one tab per distinct distortion name, each
 * tab holding its own plot control. Refresh first builds a list of channel colors. It then
 * detaches the tab control's data context and rebuilds the tab list. Each distortion is plotted as
 * a linked point set in its channel's color, and the list is then reattached. Tabs are found by
 * header text, so distortions that share a name are drawn together on one plot.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using InterOp.Model.Metrics;
using Ralnedex.InterOp.UI.WPF;
using InterOp.Logic.Utils;

namespace VelocityAnalysisPanelWPF
{
    /// <summary>
    /// Distortion of images plot
    /// </summary>
    public partial class DistortionPlot
    {
        /// <summary>
        /// Colors by channel
        /// </summary>
        private readonly List<KeyValuePair<string, Color>> _colorSet = new List<KeyValuePair<string, Color>>();
        /// <summary>
        /// Models the tab items
        /// </summary>
        private List<TabItem> _tabItems = new List<TabItem> { };


        public DistortionPlot()
        {
            InitializeComponent();
            // The tab control is bound to the same list instance that Refresh later clears and
            // refills.
            DistortionTabControl.DataContext = _tabItems;


        }

        public void Refresh()
        {
            // Until run data is loaded nothing changes, and any earlier tabs and colors stay as
            // they were.
            if (Globals.Flowcell.RunData == null)
            {
                return;
            }

            _colorSet.Clear();

            //get color set
            var actual = Globals.Flowcell.RunData.Run.Flowcell.ImageChannels.ToArray();
            // Each actual channel is mapped to an expected channel, and that enum value's name is
            // used as a system color name. The resulting colors keep ImageChannels order, which is
            // the order that distortion.Channel indexes into.
            var dyeChannels = ChannelUtils.GetActual2ExpectedOffsetMapping(actual);
            for (var f = 0; f < Globals.Flowcell.RunData.Run.Flowcell.ImageChannels.Count; f++)
            {
                var drawingColor = System.Drawing.Color.FromName(((InterOp.Model.Enums.Channel)dyeChannels[f]).ToString());
                var mediaColor = Color.FromArgb(drawingColor.A, drawingColor.R, drawingColor.G, drawingColor.B);
                _colorSet.Add(new KeyValuePair<string, Color>(actual[f], mediaColor));
            }



            List<RunDistortion> distortionList = Globals.Flowcell.RunData.DistortionData;
            // When there is no distortion data, the colors have already been rebuilt but the tabs
            // are left untouched.
            if (distortionList == null)
            {
                return;
            }
            // List<T> raises no change notifications, so the context is set to null and then back
            // after rebuilding to make the binding read the new tabs.
            DistortionTabControl.DataContext = null;

            UpdatePlotGroups(distortionList);

            //update plots
            UpdatePlots(distortionList);

            DistortionTabControl.DataContext = _tabItems;
        }

        private void UpdatePlots(List<RunDistortion> distortionList)
        {
            if (distortionList.Count == 0)
            {
                return;
            }
            string name;
            foreach (RunDistortion distortion in distortionList)
            {
                name = distortion.GetInfo().Name;
                var itemTabPlot = GetTab(name);
                var mSimplePlotControl = itemTabPlot.Content as SimplePlotControl;
                mSimplePlotControl.SimplePlot.XLabel = distortion.GetInfo().XLabel;
                mSimplePlotControl.SimplePlot.YLabel = distortion.GetInfo().YLabel;
                // distortion.Channel must be a valid index into the color list, which is limited
                // by the image channel count.
                var graphPointSet = new GraphPointSet(mSimplePlotControl.SimplePlot, _colorSet[distortion.Channel].Value) { LinkDots = true };               
                for (var i = 0; i < distortion.XValues.Length; i++)
                {
                    graphPointSet.AddPoint(new Point(distortion.XValues[i], distortion.YValues[i]), i);
                }
            }

            // The x range comes from the first distortion's point count; with 10 or 11 points,
            // integer division gives -6 to 6.
            var excpectedLength = distortionList[0].XValues.Length;
            //Update All Tab Graphs
            foreach (var tabItem in _tabItems)
            {
                var mSimplePlotControl = tabItem.Content as SimplePlotControl;
                // Every tab gets a legend for all channels; duplicate channel names would make
                // ToDictionary throw.
                new PlotLegend(mSimplePlotControl.SimplePlot, _colorSet.ToDictionary(pair => pair.Key, pair => pair.Value));
                mSimplePlotControl.SimplePlot.RecalculateAxes();
                mSimplePlotControl.SimplePlot.RecalculateObjects();
                mSimplePlotControl.SimplePlot.AutoScaleAxes();
                mSimplePlotControl.SimplePlot.SetUpXAxis(-excpectedLength / 2 - 1, excpectedLength / 2 + 1);
                mSimplePlotControl.InvalidateVisual();
            }
        }

        private void UpdatePlotGroups(List<RunDistortion> distortionList)
        {
            if (distortionList.Count == 0)
            {
                return;
            }
            // An empty distortion list returns before this point, so the previous tabs survive.
            _tabItems.Clear();
            string name;
            foreach (RunDistortion distortion in distortionList)
            {
                name = distortion.GetInfo().Name;
                // A repeated name adds no second tab, so its later curves go onto the existing
                // plot.
                if (GetTab(name) != null)
                    continue;

                var item = new TabItem
                {
                    Header = name,
                    Content = new SimplePlotControl(),
                    Name = string.Format("tab{0}", _tabItems.Count)
                };
                _tabItems.Add(item);
            }
        }

        private TabItem GetTab(string name)
        {
            foreach (var tab in _tabItems)
            {
                var tabItem = tab as TabItem;
                // The header is compared as a string, and it is set from the distortion name when
                // the tab is created.
                if (tabItem != null && name == (string)tabItem.Header)
                {
                    return tabItem;
                }
            }
            return null;
        }
    }
}

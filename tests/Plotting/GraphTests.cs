/*
 * Drives the WinForms graph control through its coordinate transforms, drawing and mouse handling.
 * A graph needs a size and a data range, followed by SetUpAxes, before its transforms mean
 * anything. Point sets and line plots attach to a graph and keep screen points that follow its
 * range. Drawing is checked by reading real screen pixels, and mouse input by invoking the
 * control's protected handlers.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Ralnedex.Plotting;
using Xunit;

namespace Tests.Plotting
{
    /// <summary>
    /// Tests in this collection run one at a time, since they open windows and read pixels off the
    /// shared screen.
    /// </summary>
    [CollectionDefinition("WinForms", DisableParallelization = true)]
    public class WinFormsCollection
    {
    }

    [Collection("WinForms")]
    public class BaseGraphControlTests
    {
        /// <summary>
        /// Sets size and range first, then SetUpAxes, so the pixel transforms use them.
        /// </summary>
        static BaseGraphControl NewGraph(int width, int height, float minx, float maxx, float miny, float maxy)
        {
            var graph = new BaseGraphControl { Size = new Size(width, height) };
            graph.MinX = minx;
            graph.MaxX = maxx;
            graph.MinY = miny;
            graph.MaxY = maxy;
            graph.SetUpAxes();
            return graph;
        }

        /// <summary>
        /// Calls a protected Control handler such as OnMouseDown by reflection, as a single click
        /// with no wheel delta, so no real mouse input is needed.
        /// </summary>
        static void Mouse(Control c, string method, MouseButtons button, int x, int y)
        {
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(c, new object[] { new MouseEventArgs(button, 1, x, y, 0) });
        }

        [Fact]
        public void PixelTransformsRoundTripOnLinearAndLogAxesAndAfterResize()
        {
            var graph = NewGraph(400, 300, 0, 100, -10, 10);
            float left = graph.XToPixel(0), right = graph.XToPixel(100);
            float bottom = graph.Y2Pixel(-10), top = graph.Y2Pixel(10);
            Assert.True(left > 0 && right > left && right < 400);
            Assert.True(top > 0 && bottom > top && bottom < 300);
            // The X transform is linear: 50 maps halfway between the pixels of 0 and 100.
            Assert.Equal((left + right) / 2, graph.XToPixel(50), 3);
            foreach (float v in new[] { 0f, 37.5f, 100f })
                Assert.Equal(v, graph.PixelToX(graph.XToPixel(v)), 3);
            foreach (float v in new[] { -10f, 2.5f, 10f })
                Assert.Equal(v, graph.PixelToY(graph.Y2Pixel(v)), 3);
            Assert.Equal(new PointF(graph.XToPixel(25), graph.Y2Pixel(5)), graph.GraphToScreen(new PointF(25, 5)));

            // Switching to log scale over 1 to 1000 keeps the same pixel ends, and each decade
            // takes the same width.
            graph.XLogScale = true;
            graph.MinX = 1;
            graph.MaxX = 1000;
            graph.SetUpAxes();
            Assert.Equal(left, graph.XToPixel(1), 3);
            Assert.Equal(right, graph.XToPixel(1000), 3);
            Assert.Equal(graph.XToPixel(10) - graph.XToPixel(1), graph.XToPixel(1000) - graph.XToPixel(100), 3);
            foreach (float v in new[] { 1f, 42f, 1000f })
                Assert.Equal(1, graph.PixelToX(graph.XToPixel(v)) / v, 4);

            graph.XLogScale = false;
            graph.MinX = 0;
            graph.MaxX = 100;
            // Growing the graph by 200 pixels each way moves only the right and bottom edges. No
            // SetUpAxes call follows, so the resize itself is expected to rebuild the transforms
            // with the range just reset.
            graph.Size = new Size(600, 500);
            Assert.Equal(left, graph.XToPixel(0), 3);
            Assert.Equal(right + 200, graph.XToPixel(100), 3);
            Assert.Equal(bottom + 200, graph.Y2Pixel(-10), 3);
            Assert.Equal(37.5f, graph.PixelToX(graph.XToPixel(37.5f)), 3);
            Assert.Equal(2.5f, graph.PixelToY(graph.Y2Pixel(2.5f)), 3);
        }

        /// <summary>
        /// Copies one on-screen pixel at a point given in the control's coordinates, truncated to
        /// whole pixels; the control must be shown and uncovered.
        /// </summary>
        static Color ScreenPixel(Control c, PointF pt)
        {
            using (var bmp = new Bitmap(1, 1))
            {
                using (var g = Graphics.FromImage(bmp))
                    g.CopyFromScreen(c.PointToScreen(new Point((int)pt.X, (int)pt.Y)), Point.Empty, new Size(1, 1));
                return bmp.GetPixel(0, 0);
            }
        }

        /// <summary>
        /// Repaints, then pumps the message loop for about 200 ms so painting finishes before any
        /// pixels are read.
        /// </summary>
        static void Settle(Form form)
        {
            form.Refresh();
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        [Fact]
        public void PointSetIsDrawnOnScreenAndOnlySelectedHidesTheRest()
        {
            using (var form = new Form { ClientSize = new Size(400, 300), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) })
            {
                var graph = new BaseGraphControl { Dock = DockStyle.Fill };
                form.Controls.Add(graph);
                form.Show();
                // Grid lines are turned off so they cannot cover the sampled pixels, and an
                // 11-pixel dot keeps each marker's centre inside the marker.
                graph.properties.DrawGridLines = false;
                graph.MinX = graph.MinY = 0;
                graph.MaxX = graph.MaxY = 100;
                var set = new GraphPointSet(graph) { dotWidth = 11 };
                set.AddPoint(23, 27, "red", 1, Color.Red, false);
                set.AddPoint(77, 73, "blue", 2, Color.Blue, false, PointType.SQUARE);
                set.AddPoint(52, 48, "chosen", 3, Color.Blue, true);
                graph.SetUpAxes();
                Settle(form);

                PointF[] screen = set.ScreenPoints;
                Assert.Equal(Color.Red.ToArgb(), ScreenPixel(graph, screen[0]).ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), ScreenPixel(graph, screen[1]).ToArgb());
                // The selected point is expected in yellow, not the blue it was added with.
                Assert.Equal(Color.Yellow.ToArgb(), ScreenPixel(graph, screen[2]).ToArgb());

                graph.ShowOnlySelected = true;
                Settle(form);
                // With only selected points shown, the red point's spot shows the white background
                // while the selected point stays.
                Assert.Equal(Color.White.ToArgb(), ScreenPixel(graph, screen[0]).ToArgb());
                Assert.Equal(Color.Yellow.ToArgb(), ScreenPixel(graph, screen[2]).ToArgb());
                form.Close();
            }
        }

        [Fact]
        public void DraggedRectangleZoomsToItsPointsAndRightClickRescalesToTheObjects()
        {
            var graph = NewGraph(400, 300, 0, 100, 0, 100);
            graph.CurrentMode = BaseGraphControl.MouseMode.DRAGZOOM;
            var set = new GraphPointSet(graph);
            set.AddPoint(10, 10, "a", 1, Color.Red, false);
            set.AddPoint(50, 50, "b", 2, Color.Red, false);
            set.AddPoint(75, 80, "c", 3, Color.Red, false);

            // Dragging from graph point (40, 60) to (60, 40) marks a box whose corners become the
            // new range on both axes; the checks allow 0 decimals because pixel positions are
            // truncated.
            PointF from = graph.GraphToScreen(new PointF(40, 60));
            PointF to = graph.GraphToScreen(new PointF(60, 40));
            Mouse(graph, "OnMouseDown", MouseButtons.Left, (int)from.X, (int)from.Y);
            Mouse(graph, "OnMouseMove", MouseButtons.Left, (int)to.X, (int)to.Y);
            Mouse(graph, "OnMouseUp", MouseButtons.Left, (int)to.X, (int)to.Y);

            Assert.Equal(40, graph.MinX, 0);
            Assert.Equal(60, graph.MaxX, 0);
            Assert.Equal(40, graph.MinY, 0);
            Assert.Equal(60, graph.MaxY, 0);
            // Only the point inside the box is left inside the plot, and the screen points follow the zoom.
            PointF[] screen = set.ScreenPoints;
            Func<PointF, bool> inside = p => p.X >= graph.XToPixel(graph.MinX) && p.X <= graph.XToPixel(graph.MaxX)
                                          && p.Y <= graph.Y2Pixel(graph.MinY) && p.Y >= graph.Y2Pixel(graph.MaxY);
            Assert.Equal(new[] { false, true, false }, Array.ConvertAll(screen, p => inside(p)));
            Assert.Equal(graph.GraphToScreen(new PointF(50, 50)), screen[1]);

            // A point set's extent starts at 0; Y gets a 10% margin.
            Mouse(graph, "OnMouseDown", MouseButtons.Right, (int)to.X, (int)to.Y);
            Assert.Equal(0, graph.MinX);
            Assert.Equal(75, graph.MaxX);
            // The Y data span 0 to 80, so 10 percent of that, 8, is added on each side, giving -8
            // to 88.
            Assert.Equal(-8, graph.MinY, 3);
            Assert.Equal(88, graph.MaxY, 3);
        }

        [Fact]
        public void LinePlotKeepsItsPointsSortedByX()
        {
            var graph = NewGraph(400, 300, 0, 10, 0, 10);
            var line = new GraphLinePlot(graph);
            foreach (float x in new[] { 5f, 1f, 9f, 3f, 7f, 2f })
                line.AddPoint(new PointF(x, x * 2), "p" + x, (int)x, Color.Red, false);
            GraphPoint[] data = line.Data;
            // Points added out of order are stored sorted by X, and each label stays with its
            // point.
            Assert.Equal(new[] { 1f, 2f, 3f, 5f, 7f, 9f }, Array.ConvertAll(data, p => p.X));
            Assert.Equal(new[] { "p1", "p2", "p3", "p5", "p7", "p9" }, Array.ConvertAll(data, p => p.Label));
            Assert.Equal(graph.GraphToScreen(new PointF(1, 2)), line.ScreenPoints[0]);
        }
    }
}

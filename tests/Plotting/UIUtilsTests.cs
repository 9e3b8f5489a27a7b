/*
 * Exercises three UI utility controls the way a user would: tree building, layout and mouse
 * selection; the colour chooser's matching of colours to its palette; and a progress form that
 * runs work on a worker thread. The controls lay out and paint only once shown, so the tree and
 * chooser tests show a form and pump messages. Private members such as the tree's drawing panel
 * and the protected OnMouseDown are reached through reflection. The Collection attribute groups
 * these tests with the other WinForms ones so xUnit does not run them in parallel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Ralnedex.UI.Utils;
using UIUtils;
using Xunit;

namespace Tests.Plotting
{
    [Collection("WinForms")]
    public class UIUtilsTests
    {
        /// <summary>
        /// Refresh forces a paint, and the DoEvents passes let queued layout and paint messages be
        /// handled, so node boxes exist before hit testing.
        /// </summary>
        static void Settle(Form form)
        {
            form.Refresh();
            for (int i = 0; i < 10; i++)
                Application.DoEvents();
        }

        // The first point of the drawing panel that falls inside the node's box.
        static Point HitPoint(Control panel, TreeControl.Node node)
        {
            // The scan goes row by row, so the point found is the top-most, then left-most, inside
            // the box.
            for (int y = 0; y < panel.Height; y++)
                for (int x = 0; x < panel.Width; x++)
                    if (node.Inside(x, y))
                        return new Point(x, y);
            throw new Exception("node " + node.Label + " is not drawn");
        }

        static void Click(Control panel, Point p)
        {
            // OnMouseDown is protected, so it is invoked by reflection. The click lands one pixel
            // right of and below the point HitPoint found.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(panel, new object[] { new MouseEventArgs(MouseButtons.Left, 1, p.X + 1, p.Y + 1, 0) });
        }

        [Fact]
        public void TreeAddsNodesUnderBranchesAndClicksSelectLeavesAndActivateBranches()
        {
            using (var form = new Form { ClientSize = new Size(500, 400) })
            {
                var tree = new TreeControl { Dock = DockStyle.Fill };
                form.Controls.Add(tree);
                form.Show();
                // The last argument makes this node a branch that can take children; the leaves
                // pass false.
                TreeControl.Node or = tree.HeadNode.AddChild("or", null, true);
                TreeControl.Node a = or.AddChild("A > 1", "a", false);
                TreeControl.Node b = or.AddChild("B < 2", "b", false);
                TreeControl.Node c = tree.HeadNode.AddChild("C = 3", "c", false);
                // c was added as a leaf (false), so adding a child under it throws.
                Assert.Throws<Exception>(() => c.AddChild("x", null, false));
                // AllNodes lists the nodes depth-first: the head, then or and its children in
                // insertion order, then c.
                Assert.Equal(new object[] { tree.HeadNode, or, a, b, c }, tree.AllNodes.ToArray());
                Settle(form);

                var panel = (Control)typeof(TreeControl).GetField("_drawingPanel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tree);
                Point pOr = HitPoint(panel, or), pA = HitPoint(panel, a), pB = HitPoint(panel, b);
                // Children are drawn below their parent, and siblings from left to right.
                Assert.True(pA.Y > pOr.Y && pB.Y > pOr.Y && pB.X > pA.X);

                var selected = new List<TreeControl.Node>();
                var branches = new List<TreeControl.Node>();
                tree.NodeSelected += n => selected.Add(n);
                tree.BranchSelected += n => branches.Add(n);
                // Clicking a leaf raises NodeSelected; clicking a branch raises BranchSelected
                // instead.
                Click(panel, pA);
                Click(panel, pB);
                Click(panel, pOr);
                Assert.Equal(new[] { a, b }, selected);
                // Selecting b leaves a unselected, so only one leaf stays selected.
                Assert.False(a.IsSelected);
                Assert.Equal(new[] { or }, branches);
                Assert.Same(or, tree.ActiveBranch);
                // The clicked branch becomes active and the head node stops being active.
                Assert.True(or.IsActive && !tree.HeadNode.IsActive);
                form.Close();
            }
        }

        [Fact]
        public void ColorChooserReturnsTheChosenColorMatchedByRgbOrTheFallback()
        {
            using (var form = new Form())
            {
                var chooser = new SimpleColorChooser();
                form.Controls.Add(chooser);
                form.Show();
                // DimGray is the value before any colour is set.
                Assert.Equal(Color.DimGray, chooser.ChosenColor);
                int changes = 0;
                chooser.ColorSelectedChanged += (s, e) => changes++;
                chooser.ChosenColor = Color.Teal;
                Assert.Equal(Color.Teal, chooser.ChosenColor);
                // A plain RGB value that matches a palette entry comes back as that named colour;
                // 1,2,3 matches none and falls back to Black.
                chooser.ChosenColor = Color.FromArgb(255, 0, 255);
                Assert.Equal(Color.Magenta, chooser.ChosenColor);
                chooser.ChosenColor = Color.FromArgb(1, 2, 3);
                Assert.Equal(Color.Black, chooser.ChosenColor);
                // Each of the three assignments raised the change event once, including the
                // fallback.
                Assert.Equal(3, changes);
                form.Close();
            }
        }

        [Fact]
        public void ProgressFormRunsItsWorkerWithItsArgumentsAndCloses()
        {
            object[] seen = null;
            bool onWorker = false;
            // The worker gets the form and the extra constructor arguments as an object array.
            var fpwt = new FormProgressWithThread((f, args) =>
            {
                seen = args;
                // InvokeRequired is true here, which shows the work ran off the UI thread.
                onWorker = f.InvokeRequired;
                f.PushSubTask(0, 50);
                f.PushSubTask(20, 40);
                f.UpdateProgress(0.5f, "half way");
            }, "run", 7);
            bool completing = false, aborting = false;
            fpwt.OnCompleting += (s, e) => completing = true;
            fpwt.OnAborting += (s, e) => aborting = true;
            // The asserts below read the worker's results directly, so Start returns only after
            // the work has finished.
            fpwt.Start();
            Assert.Equal(new object[] { "run", 7 }, seen);
            Assert.True(onWorker);
            Assert.True(completing);
            Assert.False(aborting);
            Assert.False(fpwt.Abort);
            Assert.False(fpwt.Visible);
            // 50% of the inner (20..40) range is 30, and 30% of the outer (0..50) range is 15.
            Assert.Equal(15, fpwt.CalculateProgress(50));

            // Work that throws closes the dialog and the exception reaches the caller of Start.
            var failing = new FormProgressWithThread((f, args) => { throw new InvalidOperationException("no data"); });
            Assert.Equal("no data", Assert.Throws<InvalidOperationException>(() => failing.Start()).Message);
        }
    }
}

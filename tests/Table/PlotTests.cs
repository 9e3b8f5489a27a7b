/*
 * Drives the scatter-plot, box-plot and bin forms and the event dispatcher through real WinForms
 * controls, each built on a TableControl holding a FourColumnTable. Each form test shows the form,
 * finds its child controls by name with FourColumnTable.Find and picks columns through
 * ColumnPicker. It then hands FourColumnTable.Pump a condition on the drawn graph objects before
 * asserting. Private fields of the box objects are read by reflection, and mouse handlers are
 * invoked the same way.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Ralnedex.Plotting;
using Ralnedex.Table;
using Xunit;

namespace Tests.Table
{
    /// <summary>
    /// xUnit runs test classes that share a collection name one after another, so these three
    /// classes never show their forms at the same time.
    /// </summary>
    [Collection("WinForms")]
    public class ScatterPlotTests
    {
        [Fact]
        public void PlotsOnePointPerRowAndFitsTheLine()
        {
            var d = new DateTime(2024, 1, 1);
            var table = new TableControl();
            // The values follow y = 2x + 1 exactly against the lanes, so the fitted line and R²
            // have exact expected values; row 1 has a null name.
            table.ITable = new FourColumnTable(new[] { 1, 2, 3, 4 }, new[] { 3f, 5f, 7f, 9f },
                new[] { "a", null, "c", "d" }, new[] { d, d, d, d });
            var form = new ScatterPlotForm(table);
            form.Show();
            var graph = FourColumnTable.Find<TableGraphControl>(form, "baseGraph");
            // The best-fit box is ticked before any axis is picked, so the line has to appear when
            // the plot is first drawn.
            FourColumnTable.Find<CheckBox>(form, "cbShowBestFitLine").Checked = true;
            // Points are coloured by the names; the empty name is left out of the colours.
            FourColumnTable.Find<ColumnPicker>(form, "columnPickerLabels").SelectColumn(2, -1);
            // The plot updates once both axes are chosen.
            FourColumnTable.Find<ColumnPicker>(form, "columnPickerYAxis").SelectColumn(1, -1);
            FourColumnTable.Find<ColumnPicker>(form, "columnPickerXAxis").SelectColumn(0, -1);
            // Flattens every point set, so the checks hold whether the points sit in one set or in
            // several.
            Func<GraphPoint[]> points = () => graph.properties.GraphObjects.OfType<GraphPointSet>().SelectMany(s => s.Data).ToArray();
            var equation = FourColumnTable.Find<Label>(form, "labelLineEquation");
            // Pump is given both conditions, four points and a non-empty equation, because the
            // assertions below read both.
            FourColumnTable.Pump(() => points().Length == 4 && equation.Text != "");
            // The X values are compared after sorting, since the test does not fix the order of
            // the points in the sets.
            Assert.Equal(new[] { 1f, 2f, 3f, 4f }, points().Select(p => p.X).OrderBy(x => x));
            // Ordering by X pairs each Y with its own row: 1→3, 2→5, 3→7, 4→9.
            Assert.Equal(new[] { 3f, 5f, 7f, 9f }, points().OrderBy(p => p.X).Select(p => p.Y));
            // Slope (5 − 3) / (2 − 1) = 2 and intercept 3 − 2·1 = 1, printed without decimals
            // because both are whole.
            Assert.Equal("y = 2 x + 1", equation.Text);
            // X = 2 is the row with the null name, which is expected in plain Blue.
            Assert.Equal(System.Drawing.Color.Blue.ToArgb(), points().Single(p => p.X == 2f).Color.ToArgb());
            // Every point lies on the fitted line, so R² comes out as exactly 1.
            Assert.Equal("Rsquared = 1", FourColumnTable.Find<Label>(form, "labelR2").Text);
            form.Close();
        }

        [Fact]
        public void RectangleDragSelectsThePointsInsideItAndTheirRows()
        {
            var d = new DateTime(2024, 1, 1);
            var table = new TableControl();
            table.ITable = new FourColumnTable(new[] { 1, 2, 3, 4 }, new[] { 3f, 5f, 7f, 9f },
                new[] { "a", "b", "c", "d" }, new[] { d, d, d, d });
            var form = new ScatterPlotForm(table);
            form.Show();
            var graph = FourColumnTable.Find<TableGraphControl>(form, "baseGraph");
            FourColumnTable.Find<ColumnPicker>(form, "columnPickerYAxis").SelectColumn(1, -1);
            FourColumnTable.Find<ColumnPicker>(form, "columnPickerXAxis").SelectColumn(0, -1);
            // Only the first point set is used; without a labels column the four points are
            // expected in it.
            Func<GraphPointSet> set = () => graph.properties.GraphObjects.OfType<GraphPointSet>().FirstOrDefault();
            FourColumnTable.Pump(() => set() != null && set().Data.Length == 4);
            // In rectangle mode a drag selects a region instead of doing the control's other mouse
            // actions.
            graph.CurrentMode = BaseGraphControl.MouseMode.RECTANGLE;
            var s = set();
            // GetIndex maps a position in the set to a table row, so the positions holding rows 1
            // and 2 are found rather than assumed.
            var rows = Enumerable.Range(0, 4).Where(j => s.GetIndex(j) == 1 || s.GetIndex(j) == 2).ToArray();
            var sp = s.ScreenPoints;
            // Drag from below-left of row 1 to above-right of row 2 (a box with negative height).
            int x0 = (int)rows.Min(j => sp[j].X) - 3, x1 = (int)rows.Max(j => sp[j].X) + 3;
            // Screen Y grows downward, so the larger Y is the lower edge: starting at max + 3 and
            // ending at min − 3 gives the drag a negative height.
            int y0 = (int)rows.Max(j => sp[j].Y) + 3, y1 = (int)rows.Min(j => sp[j].Y) - 3;
            // The protected handlers are called through reflection on Control; invoking a virtual
            // method this way still runs the graph's override.
            Action<string, int, int> mouse = (name, x, y) => typeof(Control).GetMethod(name,
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(graph, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
            // Down, move and up must come in this order for the drag to start, span the box and
            // finish.
            mouse("OnMouseDown", x0, y0);
            mouse("OnMouseMove", x1, y1);
            mouse("OnMouseUp", x1, y1);
            // Highlighted set positions are mapped back to rows and sorted, so the set's own order
            // does not matter.
            Assert.Equal(new[] { 1, 2 }, Enumerable.Range(0, 4).Where(s.isHighlighted).Select(s.GetIndex).OrderBy(i => i));
            // The selection has to reach the table too, not just the graph.
            Assert.Equal(new[] { 1, 2 }, table.SelectedRowIndices);
            form.Close();
        }
    }

    [Collection("WinForms")]
    public class BoxPlotTests
    {
        [Fact]
        public void OneBoxPerLaneWithIndexQuartiles()
        {
            var d = new DateTime(2024, 1, 1);
            var table = new TableControl();
            // Three lanes of five, four and five rows.
            table.ITable = new FourColumnTable(new[] { 1, 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3, 3 },
                new[] { 4f, 1f, 3f, 2f, 5f, 10f, 40f, 20f, 30f, 1f, 1f, 1f, 1f, 100f },
                new string[14], Enumerable.Repeat(d, 14).ToArray());
            var form = new BoxPlotForm(table);
            form.Show();
            var graph = FourColumnTable.Find<TableGraphControl>(form, "baseGraphControl1");
            FourColumnTable.Find<ColumnPicker>(form, "columnPickerXAxis").SelectColumn(0, -1);
            FourColumnTable.Find<ColumnPicker>(form, "columnPickerYAxis").SelectColumn(1, -1);
            // Box objects are matched by type name and their private fields are read by
            // reflection.
            Func<object[]> boxes = () => graph.properties.GraphObjects.Cast<object>().Where(o => o.GetType().Name == "GraphBoxPlot").ToArray();
            FourColumnTable.Pump(() => boxes().Length == 3);
            Func<object, string, object> get = (o, n) => o.GetType().GetField(n, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
            Func<object, string, float> field = (o, n) => (float)get(o, n);
            var b = boxes();
            Assert.Equal(3, b.Length);
            // Lane 1's values sorted are 1, 2, 3, 4, 5, giving quartiles 2, 3 and 4.
            Assert.Equal(new[] { 2f, 3f, 4f }, new[] { field(b[0], "_p25"), field(b[0], "_p50"), field(b[0], "_p75") });
            // Lane 2 sorted is 10, 20, 30, 40. Its median is 30 rather than 25, so the quartiles
            // are elements of the sorted values and not averages.
            Assert.Equal(new[] { 20f, 30f, 40f }, new[] { field(b[1], "_p25"), field(b[1], "_p50"), field(b[1], "_p75") });
            // Lane 3's 100 is an outlier point; marking its row recolours it.
            var outliers = (GraphPointSet)get(b[2], "_gps");
            // Row 13, the last row, is the one holding 100.
            Assert.Equal(13, outliers.GetIndex(0));
            table.EventDispatcher.TheMarkings.MarkRow(13, System.Drawing.Color.Red);
            // Marking goes through the table's dispatcher, and the box's outlier point must pick
            // up the new colour.
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), outliers.Data[0].Color.ToArgb());
            form.Close();
        }

        [Fact]
        public void AutomaticFloatBinsHoldEveryRowTheMaximumIncluded()
        {
            var form = new BoxPlotForm(FourColumnTable.Control());
            form.Show();
            var graph = FourColumnTable.Find<TableGraphControl>(form, "baseGraphControl1");
            // The same float column serves as both axes, so X is binned automatically.
            FourColumnTable.Find<ColumnPicker>(form, "columnPickerXAxis").SelectColumn(1, -1);
            FourColumnTable.Find<ColumnPicker>(form, "columnPickerYAxis").SelectColumn(1, -1);
            Func<object, string, object> field = (o, n) => o.GetType().GetField(n, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);
            // Empty bins get boxes of no rows; the five rows fill five bins, the highest value's too.
            Func<float[]> medians = () => graph.properties.GraphObjects.Cast<object>().Where(o => o.GetType().Name == "GraphBoxPlot" && (int)field(o, "_N") > 0)
                .Select(o => (float)field(o, "_p50")).ToArray();
            FourColumnTable.Pump(() => medians().Length == 5);
            // One of the five medians must come from the bin holding the highest value, showing
            // that the maximum is not dropped past the last edge.
            Assert.Equal(new[] { 1.5f, 2f, 4f, 5f, 9f }, medians().OrderBy(m => m));
            form.Close();
        }

        [Fact]
        public void TwoGroupByColumnsPairTheirCategories()
        {
            // 120 distinct lanes are grouped into lane ranges, each paired with the name a or b.
            var lanes = Enumerable.Range(0, 120).ToArray();
            var table = new TableControl();
            table.ITable = new FourColumnTable(lanes, lanes.Select(i => (float)i).ToArray(),
                lanes.Select(i => i % 2 == 0 ? "a" : "b").ToArray(), Enumerable.Repeat(new DateTime(2024, 1, 1), 120).ToArray());
            var form = new BoxPlotForm(table);
            form.Show();
            var graph = FourColumnTable.Find<TableGraphControl>(form, "baseGraphControl1");
            FourColumnTable.Find<ColumnPicker>(form, "columnPickerYAxis").SelectColumn(1, -1);
            // Two group-by columns, lane and name, are picked together.
            FourColumnTable.Find<ColumnPicker>(form, "columnPickerXAxis").SelectColumns(new[] { 0, 2 });
            // The box counts must add up to all 120 rows.
            Func<int> rows = () => graph.properties.GraphObjects.Cast<object>().Where(o => o.GetType().Name == "GraphBoxPlot")
                .Sum(o => (int)o.GetType().GetField("_N", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o));
            FourColumnTable.Pump(() => rows() == 120);
            Assert.Equal(120, rows());
            form.Close();
        }

        [Fact]
        public void PicksThatPlotNoRowDrawNothing()
        {
            var d = new DateTime(2024, 1, 1);
            // Every value missing: no row is plotted and the Y axis keeps a finite range.
            var table = new TableControl();
            // Both values are NaN, so no row can be plotted.
            table.ITable = new FourColumnTable(new[] { 1, 2 }, new[] { float.NaN, float.NaN }, new[] { "a", "b" }, new[] { d, d });
            var form = new BoxPlotForm(table);
            form.Show();
            var graph = FourColumnTable.Find<TableGraphControl>(form, "baseGraphControl1");
            FourColumnTable.Find<ColumnPicker>(form, "columnPickerXAxis").SelectColumn(0, -1);
            FourColumnTable.Find<ColumnPicker>(form, "columnPickerYAxis").SelectColumn(1, -1);
            // With no plotted row, MinY and MaxY must not be left infinite.
            Assert.False(float.IsInfinity(graph.MinY) || float.IsInfinity(graph.MaxY));
            form.Close();

            // The second group-by column is a parent with no sub-column picked.
            table = new TableControl();
            table.ITable = new ParentColumnTable(new[] { 1, 2 }, new[] { 1f, 2f }, new[] { "a", "b" }, new[] { d, d });
            form = new BoxPlotForm(table);
            form.Show();
            FourColumnTable.Find<ColumnPicker>(form, "columnPickerYAxis").SelectColumn(1, -1);
            // There is no assertion; the picks must simply not throw when the parent column has no
            // sub-column chosen.
            FourColumnTable.Find<ColumnPicker>(form, "columnPickerXAxis").SelectColumns(new[] { 0, 2 });
            form.Close();
        }

        /// <summary>
        /// The four-column table with its Name column under a parent column.
        /// </summary>
        class ParentColumnTable : FourColumnTable
        {
            public ParentColumnTable(int[] lanes, float[] values, string[] names, DateTime[] dates)
                : base(lanes, values, names, dates)
            {
                var parent = new SimpleTableColumn("Parts", TableColumnType.PARENT, 50, 2);
                // The original Name column is added under the parent before its slot is replaced,
                // so it is not lost.
                parent.AddSubColumns(new[] { _columns[2] });
                _columns[2] = parent;
            }
        }

        [Fact]
        public void ManualBinsAreTheRangesBetweenTheEdges()
        {
            var numeric = new BoxPlotBinForm.NumericBins();
            var dates = new BoxPlotBinForm.DateBins();
            var form = new BoxPlotBinForm(numeric, dates);
            form.Show();
            // The edges are given unsorted; 0, 5 and 10 yield two bins, [0, 5) and [5, 10].
            FourColumnTable.Find<TextBox>(form, "tbNumericEdges").Lines = new[] { "10", "0", "5" };
            FourColumnTable.Find<Button>(form, "buttonOK").PerformClick();
            Assert.Equal(2, numeric.NumericBinArray.Length);
            BoxPlotForm.Category low = numeric.NumericBinArray[0].ToCategory();
            // The lower bin takes 0 but not 5, so its upper edge is exclusive.
            Assert.True(low.Fits(0f, null));
            Assert.False(low.Fits(5f, null));
            Assert.True(numeric.NumericBinArray[1].ToCategory().Fits(5f, null));
            // No date edges were entered, so the date bin array stays empty.
            Assert.Empty(dates.DateBinArray);
        }
    }

    [Collection("WinForms")]
    public class EventDispatcherTests
    {
        [Fact]
        public void TwoTablesOnOneDispatcherFollowEachOthersOrderSelectionAndMarks()
        {
            var first = FourColumnTable.Control();
            var second = new TableControl();
            second.ITable = first.ITable;
            // The second table shares the first's ITable and is added to the first's dispatcher.
            first.EventDispatcher.Add(second, true);

            // Sorting the first table must reorder the second the same way.
            first.SortByColumn(first.ITable.GetColumn(1), false, false);
            Assert.Equal(first.DisplayRowOrder, second.DisplayRowOrder);

            first.SelectRow(2, true);
            Assert.Equal(first.SelectedRows, second.SelectedRows);

            // The mark is set by name on the first table and read back through the second table's
            // dispatcher.
            first.EventDispatcher.TheMarkings.MarkRow(4, "Flag");
            Assert.Equal("Flag", second.EventDispatcher.TheMarkings.GetMarkedRow(4).Name);
        }
    }
}

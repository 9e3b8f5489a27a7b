/*
 * Exercises a table control's sorting, filtering, find, row marks, statistics and column chooser
 * against one fixed five-row dataset. FourColumnTable fills four SimpleTableColumn lists row by
 * row, and Control() wraps a fresh instance in a TableControl so every test starts from the same
 * unsorted, unfiltered rows. Tests drive the control or its dialogs directly, find child controls
 * by name, and check DisplayRowOrder, the selection or the dialog output. Every test class joins
 * the xUnit "WinForms" collection, so these classes do not run in parallel with one another.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Ralnedex.LogicEvaluation;
using Ralnedex.Table;
using Xunit;

namespace Tests.Table
{
    /// <summary>
    /// A table of four columns: Lane (int), Value (float), Name (string), When (date).
    /// </summary>
    internal class FourColumnTable : ITable
    {
        public FourColumnTable(int[] lanes, float[] values, string[] names, DateTime[] dates)
            : base(new IColumn[]
            {
                new SimpleTableColumn("Lane", TableColumnType.Int, 50, 0),
                new SimpleTableColumn("Value", TableColumnType.Float, 50, 1),
                new SimpleTableColumn("Name", TableColumnType.String, 50, 2),
                new SimpleTableColumn("When", TableColumnType.DateTime, 50, 3),
            })
        {
            // Adds one value per column for each index of lanes, so the other three arrays must be
            // at least as long; a shorter one throws IndexOutOfRangeException, and extra items in
            // a longer one are ignored.
            for (int i = 0; i < lanes.Length; i++)
            {
                ((SimpleTableColumn)_columns[0]).Data.Add(lanes[i]);
                ((SimpleTableColumn)_columns[1]).Data.Add(values[i]);
                ((SimpleTableColumn)_columns[2]).Data.Add(names[i]);
                ((SimpleTableColumn)_columns[3]).Data.Add(dates[i]);
            }
        }

        /// <summary>
        /// Counts rows from the Lane column alone, which matches the others because the constructor
        /// fills all four together.
        /// </summary>
        public override int NumRows { get { return ((SimpleTableColumn)_columns[0]).Data.Count; } }

        public static TableControl Control()
        {
            var d = new DateTime(2024, 1, 1);
            var table = new TableControl();
            // Rows by index: 0 = (2, 5, b10, d+3), 1 = (1, 1.5, a, d+1), 2 = (2, 2, c, d+4), 3 =
            // (1, 9, b2, d), 4 = (3, 4, a, d+2); repeated lanes and names give sorts and filters
            // ties to resolve.
            table.ITable = new FourColumnTable(
                new[] { 2, 1, 2, 1, 3 },
                new[] { 5f, 1.5f, 2f, 9f, 4f },
                new[] { "b10", "a", "c", "b2", "a" },
                new[] { d.AddDays(3), d.AddDays(1), d.AddDays(4), d, d.AddDays(2) });
            return table;
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // Controls.Find with true also searches nested children; indexing [0] throws when no
            // control has that name.
            return (T)parent.Controls.Find(name, true)[0];
        }

        public static void Pump(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }
    }

    [Collection("WinForms")]
    public class SortingTests
    {
        /// <summary>
        /// Traced from the fixture: Lane ascending keeps tied rows in their first order (1, 3 then
        /// 0, 2 then 4); Value descending runs 9, 5, 4, 2, 1.5; Name ascending puts b10 before b2
        /// because strings compare character by character; When descending runs from d+4 down to d.
        /// </summary>
        [Theory]
        [InlineData(0, false, new[] { 1, 3, 0, 2, 4 })]
        [InlineData(1, true, new[] { 3, 0, 4, 2, 1 })]
        [InlineData(2, false, new[] { 1, 4, 0, 3, 2 })]
        [InlineData(3, true, new[] { 2, 0, 4, 1, 3 })]
        public void EachColumnTypeSortsBothWays(int col, bool down, int[] expected)
        {
            var table = FourColumnTable.Control();
            table.SortByColumn(table.ITable.GetColumn(col), down, false);
            Assert.Equal(expected, table.DisplayRowOrder);
            Assert.Equal(down ? SortedType.DESCENDING : SortedType.ASCENDING, table.ITable.GetColumn(col).SortedType);
        }

        [Fact]
        public void FloatColumnWithAMissingValueSortsWithTheMissingValueFirst()
        {
            var d = new DateTime(2024, 1, 1);
            var table = new TableControl();
            // Values 9, NaN and 1 sorted ascending give rows 1, 2, 0, so the NaN in row 1 comes
            // before both numbers.
            table.ITable = new FourColumnTable(new[] { 1, 2, 3 }, new[] { 9f, float.NaN, 1f }, new[] { "a", "b", "c" }, new[] { d, d, d });
            table.SortByColumn(table.ITable.GetColumn(1), false, false);
            Assert.Equal(new[] { 1, 2, 0 }, table.DisplayRowOrder);
        }

        [Fact]
        public void SortingByTheSecondKeyThenTheFirstKeepsTheSecondWithinTies()
        {
            // The sort dialog applies its keys from the last to the first.
            var table = FourColumnTable.Control();
            table.SortByColumn(table.ITable.GetColumn(1), true, false);
            // Value descending gives 3, 0, 4, 2, 1, and the Lane sort keeps that order within each
            // lane, so lane 1 lists row 3 before row 1.
            table.SortByColumn(table.ITable.GetColumn(0), false, false);
            Assert.Equal(new[] { 3, 1, 0, 2, 4 }, table.DisplayRowOrder);
            // Sorting a second column clears the first column's sort mark.
            Assert.Equal(SortedType.NONE, table.ITable.GetColumn(1).SortedType);
        }

        [Fact]
        public void SortDialogOffersSortableColumnsAndReportsTheChosenKeys()
        {
            var table = FourColumnTable.Control();
            var dlg = new SortByDlg(table);
            var first = FourColumnTable.Find<ComboBox>(dlg, "cbColumn0");
            // The first entry lets a key stay unset, so item i stands for column i - 1, and index
            // 2 below picks Value, which is column 1.
            Assert.Equal(new[] { "(none)", "Lane", "Value", "Name", "When" }, first.Items.Cast<object>().Select(o => o.ToString()));
            first.SelectedIndex = 2;
            FourColumnTable.Find<CheckBox>(dlg, "cbDown0").Checked = true;
            // The keys are read back through the indexer only after this call; the untouched
            // second combo reports a null column.
            dlg.ReloadColumnNames();
            Assert.Same(table.ITable.GetColumn(1), dlg[0].Column);
            Assert.True(dlg.SortDown(0));
            Assert.Null(dlg[1].Column);
        }
    }

    [Collection("WinForms")]
    public class FilterTests
    {
        /// <summary>
        /// Matching rows keep their first order. A leading ! negates one term or a bracketed group.
        /// NAND drops only row 0, the one row with lane 2 and a value above 3. The nested case
        /// keeps rows with lane at most 2 whose name is not a and whose value is at most 6, which
        /// leaves rows 0 and 2.
        /// </summary>
        [Theory]
        [InlineData("[ (\"Lane\" = 2 ) ]", new[] { 0, 2 })]
        [InlineData("[ (\"Lane\" = 1 ) AND (\"Value\" > 2 ) ]", new[] { 3 })]
        [InlineData("[ (\"Lane\" = 3 ) OR (\"Name\" has b ) ]", new[] { 0, 3, 4 })]
        [InlineData("[ !(\"Name\" = a ) AND (\"Value\" <= 5 ) ]", new[] { 0, 2 })]
        [InlineData("![ (\"Lane\" >= 2 ) ]", new[] { 1, 3 })]
        [InlineData("[ (\"Lane\" = 2 ) NAND (\"Value\" > 3 ) ]", new[] { 1, 2, 3, 4 })]
        [InlineData("[ (\"Lane\" <= 2 ) AND ![ (\"Name\" = a ) OR (\"Value\" > 6 ) ] ]", new[] { 0, 2 })]
        public void ParsedExpressionSelectsTheMatchingRows(string text, int[] expected)
        {
            var table = FourColumnTable.Control();
            table.TableFilter.Text = text;
            table.RunFilter();
            Assert.Equal(expected, table.DisplayRowOrder);
        }

        [Fact]
        public void ExpressionTextRoundTrips()
        {
            // Setting Text parses the expression and reading it prints it again; both strings come
            // back unchanged, including a value with a space and a negated group.
            var node = new LogicNode();
            node.Text = "[ (\"Lane\" = 2 ) OR (\"Name\" lacks x ) ]";
            Assert.Equal("[ (\"Lane\" = 2 ) OR (\"Name\" lacks x ) ]", node.Text);
            node.Text = "[ (\"Name\" has a b ) AND ![ (\"Lane\" = 1 ) ] ]";
            Assert.Equal("[ (\"Name\" has a b ) AND ![ (\"Lane\" = 1 ) ] ]", node.Text);
        }

        [Fact]
        public void MalformedExpressionKeepsWhatParsedAndDoesNotThrow()
        {
            var table = FourColumnTable.Control();
            // The unfinished second term is dropped while the complete Lane = 2 term still
            // applies, which gives rows 0 and 2.
            table.TableFilter.Text = "[ (\"Lane\" = 2 ) AND (\"Value\" ";
            table.RunFilter();
            Assert.Equal(new[] { 0, 2 }, table.DisplayRowOrder);
        }

        [Fact]
        public void SavedFilterIsListedLoadedAndDeletedInTheFilterFolder()
        {
            var form = new BasicFilterForm(FourColumnTable.Control());
            form.Show();
            var names = FourColumnTable.Find<ComboBox>(form, "_comboBoxFilterNames");
            // A GUID suffix keeps this file apart from any other filter in the folder, and the
            // test deletes it again at the end.
            var name = "TestFilter" + Guid.NewGuid().ToString("N");
            var file = System.IO.Path.Combine(form.BaseFilterDirectory(), name + ".flt");
            form.Filter.Text = "[ (\"Lane\" = 2 ) ]";
            names.Text = name;
            FourColumnTable.Find<Button>(form, "_buttonSave").PerformClick();
            Assert.True(System.IO.File.Exists(file));
            Assert.Contains(name, names.Items.Cast<object>());

            form.Filter.Text = "[ (\"Lane\" = 3 ) ]";
            names.SelectedItem = name;
            FourColumnTable.Find<Button>(form, "_buttonLoad").PerformClick();
            Assert.Equal("[ (\"Lane\" = 2 ) ]", form.Filter.Text);

            // The delete asks first; the timer answers OK.
            var answer = new Timer { Interval = 100 };
            // PerformClick does not return while the confirmation is shown modally, but that
            // dialog's message loop still fires this timer, which sets OK on every other open form
            // and so closes the prompt.
            answer.Tick += (o, e) =>
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                    if (open != form) open.DialogResult = DialogResult.OK;
            };
            answer.Start();
            FourColumnTable.Find<Button>(form, "_buttonDeleteFilter").PerformClick();
            answer.Stop();
            Assert.False(System.IO.File.Exists(file));
            Assert.DoesNotContain(name, names.Items.Cast<object>());
            form.Close();
        }
    }

    [Collection("WinForms")]
    public class FindTests
    {
        [Fact]
        public void FindSelectsTheNextRowStartingWithTheText()
        {
            var table = FourColumnTable.Control();
            var dlg = new FindDlg(table, table.ITable.GetColumn(2));
            dlg.Show();
            // Typing alone selects row 0, the first name that starts with b (b10); OK then moves
            // on to the next match, row 3 (b2), skipping rows 1 and 2.
            FourColumnTable.Find<TextBox>(dlg, "tbVal").Text = "b";
            Assert.Equal(new[] { 0 }, table.SelectedRows);
            FourColumnTable.Find<Button>(dlg, "buttonOK").PerformClick();
            Assert.Equal(new[] { 3 }, table.SelectedRows);
            dlg.Close();
        }
    }

    [Collection("WinForms")]
    public class RowMarkTests
    {
        [Fact]
        public void MarksAreSetRenamedRemovedAndFilteredBy()
        {
            var table = FourColumnTable.Control();
            var marks = table.EventDispatcher.TheMarkings;
            marks.AddMark("Odd", System.Drawing.Color.Red);
            // Rows 1 and 3 take the mark; renaming it keeps them marked, so filtering by the new
            // name shows only those two rows.
            marks.MarkRow(new[] { 1, 3 }, "Odd");
            Assert.Equal(System.Drawing.Color.Red, marks.GetMarkedRow(3).MarkColor);

            marks.ChangeMarkedRowNames("Odd", "Picked");
            Assert.True(marks.IsMarkUsed("Picked"));

            table.FilterMarks("Picked");
            Assert.Equal(new[] { 1, 3 }, table.DisplayRowOrder);

            Assert.True(marks.DoesMarkNameExist("Picked"));
            marks.RemoveMark("Picked");
            Assert.False(marks.DoesMarkNameExist("Picked"));
        }
    }

    [Collection("WinForms")]
    public class StatsTests
    {
        [Fact]
        public void StatisticsSkipMissingValues()
        {
            // Of six items, float.MinValue and NaN are both skipped as missing; the four numbers
            // sum to 12, so the mean is 12 / 4 = 3.00 and the minimum is 1 rather than
            // float.MinValue.
            var dlg = new StatsDlg(new[] { 1f, 2f, 3f, 6f, float.MinValue, float.NaN }, "Value");
            string text = FourColumnTable.Find<TextBox>(dlg, "textBox1").Text;
            Assert.Contains("Total items = 6\r\nNumeric values = 4\r\nmean = 3.00", text);
            Assert.Contains("sum = 12.0\r\nmax = 6.00\r\nmin = 1.00", text);
        }
    }

    [Collection("WinForms")]
    public class ColumnChooserTests
    {
        [Fact]
        public void OkAppliesTheDisplayedListAsTheColumnOrder()
        {
            var table = FourColumnTable.Control();
            var dlg = new ColumnChooserDlg(table);
            dlg.Show();
            var displayed = FourColumnTable.Find<DragDropListBox>(dlg, "_listDisplayedColumns");
            var hidden = FourColumnTable.Find<DragDropListBox>(dlg, "_listHiddenColumns");
            // Index 1 of the displayed list is Value; dropping it on the hidden list moves it
            // there, and OK turns the remaining entries into the column order 0, 2, 3.
            displayed.SelectedIndices.Add(1);
            hidden.Drop(displayed.SelectedObjects);
            FourColumnTable.Find<Button>(dlg, "_buttonOk").PerformClick();
            Assert.Equal(new[] { 0, 2, 3 }, table.DisplayColumnOrder);
            Assert.Equal(new object[] { table.ITable.GetColumn(1) }, hidden.Items.Cast<object>());
        }
    }
}

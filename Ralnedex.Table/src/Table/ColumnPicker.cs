/*
 * Fills an upper list box with the columns of the attached TableControl's table, filtered by the
 * numeric, float and date flags, and a lower list box with the sub-columns of whichever columns
 * are selected. Setting TableControl repopulates the column list and recomputes whether the
 * sub-column list is enabled. A selection change in the column list rebuilds the sub-column list
 * and raises SelectedColumnIndicesChanged with table indices in the order the user picked them,
 * tracked in _selectedItemsInOrder. The filter flags are read only while populating, so set them
 * before assigning TableControl.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ralnedex.Table
{
    /// <summary>
    /// A user control to facilitate table column selection on a ARESTable dataset.
    /// </summary>
    public class ColumnPicker : UserControl
    {
        /// <summary>
        /// Defaults to false, so DATE columns are skipped even though the numeric-only filter lets
        /// them through.
        /// </summary>
        private bool _allowDates;

        private bool _allowFloats = true;

        private TableControl _tableControl;
        /// <summary>
        /// Defaults to true, limiting the column list to DOUBLE, INT, DATE and PARENT columns.
        /// </summary>
        private bool _numericOnly = true;
        public delegate void SelectedIndicesChanged(List<int> indices);
        /// <summary>
        /// ListBox.SelectedItems follows list order, so click order is kept here instead; entries
        /// stay in the order they were first selected.
        /// </summary>
        List<ListBoxEntry> _selectedItemsInOrder = new List<ListBoxEntry>();
        private SelectedIndicesChanged SelectedIndicesChangedEvent;

        public delegate void SelectedIndexChanged(int index);
        private SelectedIndexChanged SelectedSubColumnIndexChangedEvent;

        private IContainer components;
        private Panel panel2;
        private ListBox lbSubColumns;
        private Label labelSubColumns;
        private Panel panel1;
        private ListBox lbColumns;
        private Label labelColumns;
        private SplitContainer splitContainer1;
        private CheckBox cbSort;

        /// <summary>
        /// constructor.
        /// </summary>
        public ColumnPicker()
        {
            InitializeComponent();
            // With no table control and nothing selected, handleEnables finds an empty selection
            // and disables the sub-column list.
            handleEnables();
        }
        /// <summary>
        /// determine whether to allow floats in list.
        /// </summary>
        public bool AllowFloats
        {
            get { return _allowFloats; }
            set { _allowFloats = value; }
        }

        public bool AllowDates
        {
            get { return _allowDates; }
            set { _allowDates = value; }
        }

        /// <summary>
        /// determine whether to allow only numeric columns in list.
        /// </summary>
        public bool NumericColumnsOnly
        {
            get { return _numericOnly; }
            set { _numericOnly = value; }
        }

        /// <summary>
        /// get a string corresponding to the column index.
        /// </summary>
        /// <param name="columnIndex">column index.</param>
        /// <param name="subcolIndex">sub-column index</param>
        /// <returns>string representation of column name in the table.</returns>
        public string GetColumnName(int columnIndex, int subcolIndex)
        {
            // Both indices are table indices; -1 as the sub-column index yields just the parent
            // name, otherwise the result is "parent.sub". Requires TableControl to be set.
            if (columnIndex == -1) return "";
            string columnName = _tableControl.ITable.GetColumn(columnIndex).ToString();
            if (subcolIndex == -1) return columnName;
            return columnName + "." + _tableControl.ITable.GetColumn(columnIndex).SubColumns[subcolIndex].ToString();
        }

        /// <summary>
        /// gets the currently selected column name. Note: this will return name and subcolumn name together
        /// separated by period.
        /// </summary>
        public string SelectedColumnName
        {
            get
            {
                if ((lbColumns.SelectedItem as ListBoxEntry) == null)
                {
                    return "";
                }
                else if ((lbColumns.SelectedItem as ListBoxEntry).ColumnType != TableColumnType.PARENT)
                {
                    return (lbColumns.SelectedItem as ListBoxEntry).ColumnName;
                }
                else
                {
                    if ((lbSubColumns.SelectedItem as ListBoxEntry) == null) 
                    {
                        return "";
                    }
                    return (lbColumns.SelectedItem as ListBoxEntry).ColumnName +
                        "." + (lbSubColumns.SelectedItem as ListBoxEntry).ColumnName;
                }
            }
        }
        /// <summary>
        /// set the table control used to get access to the dataset.
        /// </summary>
        public TableControl TableControl
        {
            get { return _tableControl; }
            set
            {
                // Populating comes before handleEnables so enabling reflects the new, empty
                // selection; assigning null just clears both lists.
                _tableControl = value;
                populateListBoxes();
                handleEnables();
            }
        }
        /// <summary>
        /// get or set whether multi-select mode is enabled for the column list box.
        /// </summary>
        public bool AllowMultiColumnSelect
        {
            get
            {
                return lbColumns.SelectionMode == SelectionMode.MultiExtended;
            }
            set
            {
                lbColumns.SelectionMode = value ? SelectionMode.MultiExtended : SelectionMode.One;
            }
        }

        #region functions

        /// <summary>
        /// populates the list boxes from the table control.
        /// </summary>
        private void populateListBoxes()
        {
            // Clearing both lists drops any prior selection; the sub-column list is otherwise
            // rebuilt only on a column selection change.
            lbColumns.Items.Clear();
            lbSubColumns.Items.Clear();
            if (_tableControl == null) return;
            ITable table = _tableControl.ITable;
            for (int i = 0; i < table.NumCols; i++)
            {
                IColumn col = table.GetColumn(i);
                // In numeric-only mode only the four listed types pass, otherwise every type does;
                // the float and date exclusions below then apply in both modes. Example:
                // numeric-only with dates disallowed keeps a DATE column here, then skips it.
                if ((_numericOnly && (col.Type == TableColumnType.DOUBLE ||
                                      col.Type == TableColumnType.INT ||
                                      col.Type == TableColumnType.DATE ||
                                      col.Type == TableColumnType.PARENT)) || !_numericOnly)
                {
                    if (!_allowFloats && col.Type == TableColumnType.DOUBLE) continue;

                    if (!_allowDates && col.Type == TableColumnType.DATE) continue;

                    // Index stores the table column index i, not the row position, so skipped
                    // columns leave gaps: if column 1 is filtered out, row 1 holds column 2.
                    lbColumns.Items.Add(new ListBoxEntry(col.ToString(), col.Type, i));
                }
            }
        }

        /// <summary>
        /// helper class: stored as an item in the list.
        /// </summary>
        private class ListBoxEntry
        {
            /// <summary>
            /// get name of list item
            /// </summary>
            public string ColumnName = "";
            public TableColumnType ColumnType;
            /// <summary>
            /// Table column index for column entries, SubColIndex for sub-column entries.
            /// </summary>
            public int Index;
            /// <summary>
            /// constructor.
            /// </summary>
            /// <param name="name">name of list item.</param>
            /// <param name="type">type of column.</param>
            /// <param name="index">index of item in list.</param>
            public ListBoxEntry(string name, TableColumnType type, int index)
            {
                // Newlines are flattened so names fit one list row; SelectedColumnName returns
                // this flattened text.
                ColumnName = name.Replace("\n", " ").Replace("\r", "");
                ColumnType = type;
                Index = index;
            }
            /// <summary>
            /// converter to string.
            /// </summary>
            /// <returns>name of list item.</returns>
            public override string ToString()
            {
                return ColumnName;
            }
        }
        /// <summary>
        /// This event is triggered when the index is changed.
        /// </summary>
        public event SelectedIndicesChanged SelectedColumnIndicesChanged
        {
            add { SelectedIndicesChangedEvent += value; }
            remove { SelectedIndicesChangedEvent -= value; }
        }
        /// <summary>
        /// This event is triggered when the index is changed.
        /// </summary>
        public event SelectedIndexChanged SelectedSubColumnIndexChanged
        {
            add { SelectedSubColumnIndexChangedEvent += value; }
            remove { SelectedSubColumnIndexChangedEvent -= value; }
        }
        private void lbColumns_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With zero or one item selected the order history restarts, so a new single click
            // begins a fresh sequence.
            if (lbColumns.SelectedItems.Count <= 1)
            {
                _selectedItemsInOrder.Clear();
            }
            {
                List<int> indices = new List<int>();
                // Deselected entries are dropped first, then newly selected ones are appended in
                // list order. Example: select row with Index 3, then ctrl-click Index 1: the list
                // becomes [3, 1] and the event reports [3, 1].
                _selectedItemsInOrder.RemoveAll(entry => !lbColumns.SelectedItems.Contains(entry));

                foreach (ListBoxEntry item in lbColumns.SelectedItems)
                {
                    if (!_selectedItemsInOrder.Contains(item))
                    {
                        _selectedItemsInOrder.Add(item);
                    }
                }
                // and now iterate in order:
                foreach (ListBoxEntry item in _selectedItemsInOrder)
                {
                    if (item != null)
                    {
                        indices.Add(item.Index);
                    }
                }

                // Sub-columns are rebuilt before the event fires, so handlers already see the new
                // sub-column list.
                UpdateSubColumns(indices);

                if (SelectedIndicesChangedEvent != null)
                {
                    SelectedIndicesChangedEvent(indices);
                }
            }
            handleEnables();
        }

        private void UpdateSubColumns(List<int> indices)
        {
            // Sub-columns of every selected column are concatenated into one list; their Index is
            // SubColIndex, so entries from different parents can carry the same value.
            lbSubColumns.Items.Clear();
            foreach (int i in indices)
            {
                if (_tableControl.ITable.GetColumn(i).HasSubColumns)
                {
                    foreach (IColumn col in _tableControl.ITable.GetColumn(i).SubColumns)
                    {
                        // Stricter than the column filter: numeric-only keeps just DOUBLE and INT
                        // sub-columns, and the date flag is not consulted.
                        if ((_numericOnly && (col.Type == TableColumnType.DOUBLE ||
                                              col.Type == TableColumnType.INT)) || !_numericOnly)
                        {
                            if (!_allowFloats && col.Type == TableColumnType.DOUBLE) continue;

                            lbSubColumns.Items.Add(new ListBoxEntry(col.ToString(), col.Type, col.SubColIndex));
                        }
                    }
                }
            }

            // Rebuilding clears any sub-column selection, so subscribers are told -1.
            if (SelectedSubColumnIndexChangedEvent != null)
            {
                SelectedSubColumnIndexChangedEvent(-1);
            }
        }

        private void handleEnables()
        {
            // The sub-column list is enabled only if every selected column has sub-columns; the
            // first one without them disables it and returns.
            foreach (ListBoxEntry item in lbColumns.SelectedItems)
            {
                int index = -1;
                if (item != null) index = item.Index;
                if (index != -1 && _tableControl.ITable.GetColumn(index).HasSubColumns)
                {
                    continue;
                }

                lbSubColumns.Enabled = false;
                return;
            }
            // An empty selection also disables it.
            if (lbColumns.SelectedItems.Count == 0)
            {
                lbSubColumns.Enabled = false;
                return;
            }
            lbSubColumns.Enabled = true;
        }

        private void lbSubColumns_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SelectedSubColumnIndexChangedEvent != null)
            {
                // Reports the entry's SubColIndex, or -1 when the selection was cleared.
                ListBoxEntry item = lbSubColumns.SelectedItem as ListBoxEntry;
                int index = -1;
                if (item != null)
                {
                    index = item.Index;
                }
                SelectedSubColumnIndexChangedEvent(index);
            }
        }

        #endregion

        #region properties
        /// <summary>
        /// get the selected column indices in the order they were selected.
        /// </summary>
        public List<int> SelectedColIndices
        {
            get 
            {
                // Built fresh on each call, so callers cannot alter the tracked order.
                List<int> ret = new List<int>();
                foreach (ListBoxEntry item in _selectedItemsInOrder)
                {
                    if (item != null) ret.Add(item.Index);
                }
                return ret;
            }
        }
        /// <summary>
        /// get the selected sub-column index in the user control.
        /// </summary>
        public int SelectedSubColIndex
        {
            get 
            {
                // When called off the UI thread, re-enters this getter on the control's thread
                // through Invoke.
                if (lbSubColumns.InvokeRequired)
                {
                    return (int)Invoke(new Func<int>(() => SelectedSubColIndex));
                }
                int index = -1;
                ListBoxEntry item = lbSubColumns.SelectedItem as ListBoxEntry;
                if (item != null)
                {
                    index = item.Index;
                }
                return index;
            }
        }
        #endregion

        private void lbColumns_MouseClick(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Matches on table column index and SubColIndex, not row position; setting SelectedIndex
        /// runs the selection handler, which rebuilds the sub-column list before the second loop
        /// searches it. The first sub-column with a matching index wins.
        /// </summary>
        public void SelectColumn( int colIndex, int subcolIndex )
        {
            for( int i = 0; i < lbColumns.Items.Count; i++ )
            {
                if ((lbColumns.Items[i] as ListBoxEntry).Index == colIndex)
                {
                    lbColumns.SelectedIndex = i;
                    break;
                }
            }
            for (int i = 0; i < lbSubColumns.Items.Count; i++)
            {
                if ((lbSubColumns.Items[i] as ListBoxEntry).Index == subcolIndex)
                {
                    lbSubColumns.SelectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Unlike SelectColumn, these values are list row positions, not table column indices.
        /// </summary>
        public void SelectColumns(int[] p)
        {
            lbColumns.SelectedIndices.Clear();
            foreach (int i in p)
            {
                lbColumns.SelectedIndices.Add(i);
            }
        }

        private void cbSort_CheckedChanged(object sender, EventArgs e)
        {
            // Sorting only reorders the rows; each entry's Index still maps to the table.
            lbColumns.Sorted = cbSort.Checked;
            lbSubColumns.Sorted = cbSort.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the column list in the top split panel, the sub-column list in the bottom one,
        /// and the sort check box docked below, and wires the list and check box events.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel2 = new Panel();
            this.lbSubColumns = new ListBox();
            this.labelSubColumns = new Label();
            this.panel1 = new Panel();
            this.lbColumns = new ListBox();
            this.labelColumns = new Label();
            this.splitContainer1 = new SplitContainer();
            this.cbSort = new CheckBox();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.lbSubColumns);
            this.panel2.Controls.Add(this.labelSubColumns);
            this.panel2.Dock = DockStyle.Fill;
            this.panel2.Location = new Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(371, 205);
            this.panel2.TabIndex = 9;
            // 
            // lbSubColumns
            // 
            this.lbSubColumns.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lbSubColumns.Location = new Point(8, 24);
            this.lbSubColumns.Name = "lbSubColumns";
            this.lbSubColumns.Size = new Size(355, 160);
            this.lbSubColumns.TabIndex = 1;
            this.lbSubColumns.SelectedIndexChanged += new EventHandler(this.lbSubColumns_SelectedIndexChanged);
            // 
            // labelSubColumns
            // 
            this.labelSubColumns.Location = new Point(16, 8);
            this.labelSubColumns.Name = "labelSubColumns";
            this.labelSubColumns.Size = new Size(96, 16);
            this.labelSubColumns.TabIndex = 5;
            this.labelSubColumns.Text = "Sub Columns";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lbColumns);
            this.panel1.Controls.Add(this.labelColumns);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(371, 207);
            this.panel1.TabIndex = 8;
            // 
            // lbColumns
            // 
            this.lbColumns.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lbColumns.Location = new Point(8, 24);
            this.lbColumns.Name = "lbColumns";
            this.lbColumns.Size = new Size(355, 160);
            this.lbColumns.TabIndex = 1;
            this.lbColumns.MouseClick += new MouseEventHandler(this.lbColumns_MouseClick);
            this.lbColumns.SelectedIndexChanged += new EventHandler(this.lbColumns_SelectedIndexChanged);
            // 
            // labelColumns
            // 
            this.labelColumns.Location = new Point(16, 8);
            this.labelColumns.Name = "labelColumns";
            this.labelColumns.Size = new Size(64, 16);
            this.labelColumns.TabIndex = 5;
            this.labelColumns.Text = "Columns";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.panel1);
            this.splitContainer1.Panel2.Controls.Add(this.panel2);
            this.splitContainer1.Size = new Size(371, 416);
            this.splitContainer1.SplitterDistance = 207;
            this.splitContainer1.TabIndex = 12;
            // 
            // cbSort
            // 
            this.cbSort.AutoSize = true;
            this.cbSort.Dock = DockStyle.Bottom;
            this.cbSort.Location = new Point(0, 416);
            this.cbSort.Name = "cbSort";
            this.cbSort.Size = new Size(371, 17);
            this.cbSort.TabIndex = 13;
            this.cbSort.Text = "Sort Items Alphabetically";
            this.cbSort.UseVisualStyleBackColor = true;
            this.cbSort.CheckedChanged += new EventHandler(this.cbSort_CheckedChanged);
            // 
            // ColumnPicker
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.cbSort);
            this.Name = "ColumnPicker";
            this.Size = new Size(371, 433);
            this.panel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

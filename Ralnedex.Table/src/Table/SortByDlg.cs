/*
 * Offers three drop-down lists of the table's sortable columns, each with a Descending box beside
 * it. After the dialog closes, the caller reads each level through the indexer and SortDown. Each
 * list starts with a "(none)" entry whose Column is null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralnedex.Table {
	/// <summary>
	/// Dialog for sorting by up to three columns. Entry 0 is the primary key.
	/// </summary>
	public class SortByDlg : System.Windows.Forms.Form
	{
		/// <summary>
		/// One choice in a column list; Column is null for "(none)".
		/// </summary>
		public class SortColumn
		{
			public IColumn Column;
			public string Name;

			public SortColumn(IColumn column, string name)
			{
				Column = column;
				Name = name;
			}

			public override string ToString()
			{
				return Name;
			}
		}

		private TableControl _table;
		private System.Windows.Forms.ComboBox[] _columnBoxes = new ComboBox[3];
		private System.Windows.Forms.CheckBox[] _downBoxes = new CheckBox[3];
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public SortByDlg(TableControl table)
		{
			_table = table;
			// InitializeComponent creates the boxes that ReloadColumnNames fills, so it has to run
			// first.
			InitializeComponent();
			ReloadColumnNames();
		}

		public SortColumn this[int index]
		{
			get { return _columnBoxes[index].SelectedItem as SortColumn; }
		}

		public bool SortDown(int index)
		{
			return _downBoxes[index].Checked;
		}

		/// <summary>
		/// Refills the lists from the table's columns and sub-columns, keeping each choice that is
		/// still there.
		/// </summary>
		public void ReloadColumnNames()
		{
			foreach (ComboBox box in _columnBoxes)
			{
				// The choice is remembered by its shown text, since the items are rebuilt as new
				// objects.
				string chosen = box.SelectedItem == null ? null : box.SelectedItem.ToString();
				box.Items.Clear();
				box.Items.Add(new SortColumn(null, "(none)"));
				foreach (IColumn col in _table.ITable.AllColumns)
				{
					// PARENT columns, also named Array, are left out; sub-columns that have a
					// parent are listed as parent.name.
					if (col.Type == TableColumnType.PARENT)
						continue;
					string name = col.ParentColumn != null && col.SubColIndex >= 0 ? col.ParentColumn + "." + col.Name : col.ToString();
					box.Items.Add(new SortColumn(col, name));
				}
				box.SelectedIndex = 0;
				// When two entries share the same text, the last one wins; with no match the box
				// stays on "(none)".
				for (int i = 0; chosen != null && i < box.Items.Count; i++)
				{
					if (box.Items[i].ToString() == chosen)
						box.SelectedIndex = i;
				}
			}
		}

		private void InitializeComponent()
		{
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            string[] labels = { "Sort by", "Then by", "Then by" };
            for (int i = 0; i < 3; i++)
            {
                Label label = new Label();
                label.Location = new System.Drawing.Point(8, 16 + i * 32);
                label.Size = new System.Drawing.Size(60, 20);
                label.Text = labels[i];
                _columnBoxes[i] = new ComboBox();
                _columnBoxes[i].DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                _columnBoxes[i].Location = new System.Drawing.Point(70, 12 + i * 32);
                _columnBoxes[i].Name = "cbColumn" + i;
                _columnBoxes[i].Size = new System.Drawing.Size(200, 21);
                _columnBoxes[i].TabIndex = 2 * i;
                _downBoxes[i] = new CheckBox();
                _downBoxes[i].Location = new System.Drawing.Point(280, 12 + i * 32);
                _downBoxes[i].Name = "cbDown" + i;
                _downBoxes[i].Size = new System.Drawing.Size(100, 21);
                _downBoxes[i].TabIndex = 2 * i + 1;
                _downBoxes[i].Text = "Descending";
                this.Controls.Add(label);
                this.Controls.Add(_columnBoxes[i]);
                this.Controls.Add(_downBoxes[i]);
            }
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOK.Location = new System.Drawing.Point(190, 112);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(85, 23);
            this.buttonOK.TabIndex = 6;
            this.buttonOK.Text = "OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCancel.Location = new System.Drawing.Point(285, 112);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(85, 23);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Cancel";
            // 
            // SortByDlg
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(384, 146);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SortByDlg";
            this.ShowInTaskbar = false;
            this.Text = "Sort By...";
            this.ResumeLayout(false);
		}
	}
}

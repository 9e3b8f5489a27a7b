/*
 * A dialog that splits a table's columns into a displayed list, kept in display order, and a
 * hidden list, then writes the displayed order back to the table control when OK is clicked. The
 * constructor fills both column lists from the control's current DisplayColumnOrder and its column
 * count. Each arrow button passes the selected items of one list to the Drop method of its partner
 * list. Every list's SelectionChanged event reruns HandleEnables, so the buttons track the current
 * selections.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace Ralnedex.Table
{
	/// <summary>
	/// Dialog for choosing which table columns are displayed and in what order.
	/// </summary>
	public class ColumnChooserDlg : System.Windows.Forms.Form
	{
		#region Members

		public ColumnChooserDlg(TableControl tablecontrol)
		{
			InitializeComponent();

			_tableControl = tablecontrol;

			// Keys record which column indices are already displayed so the next loop can hide
			// every other index; the stored values are unused, and a repeated index in
			// DisplayColumnOrder makes Add throw.
			Hashtable table = new Hashtable();
			foreach(int frame in _tableControl.DisplayColumnOrder)
			{
				table.Add(frame, 0);
				_listDisplayedColumns.Items.Add(_tableControl.ITable.GetColumn(frame));
			}

			// Example: with NumCols 4 and DisplayColumnOrder {2, 0}, the displayed list shows 2
			// then 0 and the hidden list gets 1 then 3, always in ascending index order.
			for(int i=0; i<_tableControl.ITable.NumCols; i++)
			{
				if (!table.ContainsKey(i))
					_listHiddenColumns.Items.Add(_tableControl.ITable.GetColumn(i));
			
			}

			_listDisplayedColumns.AdjustScrollBars();
			_listDisplayedSubColumns.AdjustScrollBars();
			_listHiddenColumns.AdjustScrollBars();
			_listHiddenSubColumns.AdjustScrollBars();

			// Sets the buttons' starting state, since no SelectionChanged event has fired yet.
			HandleEnables();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (_components != null) 
				{
					_components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Window Designer Code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._panel7 = new System.Windows.Forms.Panel();
			this._label5 = new System.Windows.Forms.Label();
			this._panel2 = new System.Windows.Forms.Panel();
			this._buttonOk = new System.Windows.Forms.Button();
			this._buttonCancel = new System.Windows.Forms.Button();
			this._panel4 = new System.Windows.Forms.Panel();
			this._panel3 = new System.Windows.Forms.Panel();
			this._groupBox1 = new System.Windows.Forms.GroupBox();
			this._listDisplayedColumns = new Ralnedex.Table.DragDropListBox();
			this._panel1 = new System.Windows.Forms.Panel();
			this._splitter5 = new System.Windows.Forms.Splitter();
			this._groupBox3 = new System.Windows.Forms.GroupBox();
			this._listDisplayedSubColumns = new Ralnedex.Table.DragDropListBox();
			this._splitter4 = new System.Windows.Forms.Splitter();
			this._groupBox2 = new System.Windows.Forms.GroupBox();
			this._splitter2 = new System.Windows.Forms.Splitter();
			this._groupBox4 = new System.Windows.Forms.GroupBox();
			this._splitter1 = new System.Windows.Forms.Splitter();
			this._groupBox5 = new System.Windows.Forms.GroupBox();
			this._panel9 = new System.Windows.Forms.Panel();
			this._buttonHideColumns = new System.Windows.Forms.Button();
			this._panel8 = new System.Windows.Forms.Panel();
			this._groupBox6 = new System.Windows.Forms.GroupBox();
			this._listHiddenColumns = new Ralnedex.Table.DragDropListBox();
			this._splitter6 = new System.Windows.Forms.Splitter();
			this._groupBox7 = new System.Windows.Forms.GroupBox();
			this._listHiddenSubColumns = new Ralnedex.Table.DragDropListBox();
			this._buttonShowColumns = new System.Windows.Forms.Button();
			this._buttonHideSubColumns = new System.Windows.Forms.Button();
			this._buttonShowSubColumns = new System.Windows.Forms.Button();
			this._splitter3 = new System.Windows.Forms.Splitter();
			this._panel7.SuspendLayout();
			this._panel2.SuspendLayout();
			this._panel4.SuspendLayout();
			this._panel3.SuspendLayout();
			this._groupBox1.SuspendLayout();
			this._groupBox3.SuspendLayout();
			this._groupBox2.SuspendLayout();
			this._panel9.SuspendLayout();
			this._panel8.SuspendLayout();
			this._groupBox6.SuspendLayout();
			this._groupBox7.SuspendLayout();
			this.SuspendLayout();
			// 
			// _panel7
			// 
			this._panel7.Controls.Add(this._label5);
			this._panel7.Dock = System.Windows.Forms.DockStyle.Top;
			this._panel7.Location = new System.Drawing.Point(0, 0);
			this._panel7.Name = "_panel7";
			this._panel7.Size = new System.Drawing.Size(464, 56);
			this._panel7.TabIndex = 5;
			// 
			// _label5
			// 
			this._label5.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._label5.Location = new System.Drawing.Point(16, 16);
			this._label5.Name = "_label5";
			this._label5.Size = new System.Drawing.Size(424, 24);
			this._label5.TabIndex = 0;
			this._label5.Text = "You can drag-and-drop columns to re-arrange their display order.  Also, you can d" +
				"rag them to/from the Hidden list to hide/show them.";
			// 
			// _panel2
			// 
			this._panel2.Controls.Add(this._buttonOk);
			this._panel2.Controls.Add(this._buttonCancel);
			this._panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._panel2.Location = new System.Drawing.Point(0, 494);
			this._panel2.Name = "_panel2";
			this._panel2.Size = new System.Drawing.Size(464, 48);
			this._panel2.TabIndex = 7;
			// 
			// _buttonOk
			// 
			this._buttonOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this._buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._buttonOk.Location = new System.Drawing.Point(112, 16);
			this._buttonOk.Name = "_buttonOk";
			this._buttonOk.Size = new System.Drawing.Size(104, 23);
			this._buttonOk.TabIndex = 10;
			this._buttonOk.Text = "OK";
			this._buttonOk.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// _buttonCancel
			// 
			this._buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this._buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._buttonCancel.Location = new System.Drawing.Point(248, 16);
			this._buttonCancel.Name = "_buttonCancel";
			this._buttonCancel.Size = new System.Drawing.Size(104, 23);
			this._buttonCancel.TabIndex = 10;
			this._buttonCancel.Text = "Cancel";
			this._buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// _panel4
			// 
			this._panel4.Controls.Add(this._panel3);
			this._panel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this._panel4.Location = new System.Drawing.Point(0, 56);
			this._panel4.Name = "_panel4";
			this._panel4.Size = new System.Drawing.Size(176, 438);
			this._panel4.TabIndex = 8;
			// 
			// _panel3
			// 
			this._panel3.Controls.Add(this._groupBox1);
			this._panel3.Controls.Add(this._panel1);
			this._panel3.Controls.Add(this._splitter5);
			this._panel3.Controls.Add(this._groupBox3);
			this._panel3.Controls.Add(this._splitter4);
			this._panel3.Controls.Add(this._groupBox2);
			this._panel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this._panel3.DockPadding.Bottom = 2;
			this._panel3.DockPadding.Left = 2;
			this._panel3.DockPadding.Right = 2;
			this._panel3.DockPadding.Top = 2;
			this._panel3.Location = new System.Drawing.Point(0, 0);
			this._panel3.Name = "_panel3";
			this._panel3.Size = new System.Drawing.Size(176, 438);
			this._panel3.TabIndex = 2;
			// 
			// _groupBox1
			// 
			this._groupBox1.Controls.Add(this._listDisplayedColumns);
			this._groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this._groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._groupBox1.Location = new System.Drawing.Point(2, 91);
			this._groupBox1.Name = "_groupBox1";
			this._groupBox1.Size = new System.Drawing.Size(172, 165);
			this._groupBox1.TabIndex = 3;
			this._groupBox1.TabStop = false;
			this._groupBox1.Text = "Displayed Columns";
			// 
			// _listDisplayedColumns
			// 
			this._listDisplayedColumns.BackColor = System.Drawing.SystemColors.Control;
			this._listDisplayedColumns.Dock = System.Windows.Forms.DockStyle.Fill;
			this._listDisplayedColumns.Location = new System.Drawing.Point(3, 16);
			this._listDisplayedColumns.Name = "_listDisplayedColumns";
			this._listDisplayedColumns.Size = new System.Drawing.Size(166, 146);
			this._listDisplayedColumns.TabIndex = 0;
			this._listDisplayedColumns.Type = "Columns";
			this._listDisplayedColumns.SelectionChanged += new Ralnedex.Table.SelectionChangedHandler(this.HandleEnables);
			// 
			// _panel1
			// 
			this._panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._panel1.Location = new System.Drawing.Point(2, 256);
			this._panel1.Name = "_panel1";
			this._panel1.Size = new System.Drawing.Size(172, 1);
			this._panel1.TabIndex = 7;
			// 
			// _splitter5
			// 
			this._splitter5.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._splitter5.Location = new System.Drawing.Point(2, 257);
			this._splitter5.Name = "_splitter5";
			this._splitter5.Size = new System.Drawing.Size(172, 3);
			this._splitter5.TabIndex = 8;
			this._splitter5.TabStop = false;
			// 
			// _groupBox3
			// 
			this._groupBox3.Controls.Add(this._listDisplayedSubColumns);
			this._groupBox3.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._groupBox3.Location = new System.Drawing.Point(2, 260);
			this._groupBox3.Name = "_groupBox3";
			this._groupBox3.Size = new System.Drawing.Size(172, 176);
			this._groupBox3.TabIndex = 6;
			this._groupBox3.TabStop = false;
			this._groupBox3.Text = "Displayed Subcolumns";
			// 
			// _listDisplayedSubColumns
			// 
			this._listDisplayedSubColumns.BackColor = System.Drawing.SystemColors.Control;
			this._listDisplayedSubColumns.Dock = System.Windows.Forms.DockStyle.Fill;
			this._listDisplayedSubColumns.Location = new System.Drawing.Point(3, 16);
			this._listDisplayedSubColumns.Name = "_listDisplayedSubColumns";
			this._listDisplayedSubColumns.Size = new System.Drawing.Size(166, 157);
			this._listDisplayedSubColumns.TabIndex = 0;
			this._listDisplayedSubColumns.Type = "SubColumns";
			this._listDisplayedSubColumns.SelectionChanged += new Ralnedex.Table.SelectionChangedHandler(this.HandleEnables);
			// 
			// _splitter4
			// 
			this._splitter4.Dock = System.Windows.Forms.DockStyle.Top;
			this._splitter4.Location = new System.Drawing.Point(2, 88);
			this._splitter4.Name = "_splitter4";
			this._splitter4.Size = new System.Drawing.Size(172, 3);
			this._splitter4.TabIndex = 5;
			this._splitter4.TabStop = false;
			// 
			// _splitter2
			// 
			this._splitter2.Location = new System.Drawing.Point(0, 0);
			this._splitter2.Name = "_splitter2";
			this._splitter2.TabIndex = 0;
			this._splitter2.TabStop = false;
			// 
			// _groupBox4
			// 
			this._groupBox4.Location = new System.Drawing.Point(0, 0);
			this._groupBox4.Name = "_groupBox4";
			this._groupBox4.TabIndex = 0;
			this._groupBox4.TabStop = false;
			// 
			// _splitter1
			// 
			this._splitter1.Location = new System.Drawing.Point(0, 0);
			this._splitter1.Name = "_splitter1";
			this._splitter1.TabIndex = 0;
			this._splitter1.TabStop = false;
			// 
			// _groupBox5
			// 
			this._groupBox5.Location = new System.Drawing.Point(0, 0);
			this._groupBox5.Name = "_groupBox5";
			this._groupBox5.TabIndex = 0;
			this._groupBox5.TabStop = false;
			// 
			// _panel9
			// 
			this._panel9.Controls.Add(this._buttonHideColumns);
			this._panel9.Controls.Add(this._panel8);
			this._panel9.Controls.Add(this._buttonShowColumns);
			this._panel9.Controls.Add(this._buttonHideSubColumns);
			this._panel9.Controls.Add(this._buttonShowSubColumns);
			this._panel9.Dock = System.Windows.Forms.DockStyle.Right;
			this._panel9.Location = new System.Drawing.Point(176, 56);
			this._panel9.Name = "_panel9";
			this._panel9.Size = new System.Drawing.Size(288, 438);
			this._panel9.TabIndex = 10;
			// 
			// _buttonHideColumns
			// 
			this._buttonHideColumns.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._buttonHideColumns.Location = new System.Drawing.Point(9, 72);
			this._buttonHideColumns.Name = "_buttonHideColumns";
			this._buttonHideColumns.TabIndex = 10;
			this._buttonHideColumns.Text = "Hide =>";
			this._buttonHideColumns.Click += new System.EventHandler(this.buttonHideColumns_Click);
			// 
			// _panel8
			// 
			this._panel8.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this._panel8.Controls.Add(this._groupBox6);
			this._panel8.Controls.Add(this._splitter6);
			this._panel8.Controls.Add(this._groupBox7);
			this._panel8.Location = new System.Drawing.Point(96, 0);
			this._panel8.Name = "_panel8";
			this._panel8.Size = new System.Drawing.Size(192, 440);
			this._panel8.TabIndex = 9;
			// 
			// _groupBox6
			// 
			this._groupBox6.Controls.Add(this._listHiddenColumns);
			this._groupBox6.Dock = System.Windows.Forms.DockStyle.Fill;
			this._groupBox6.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._groupBox6.Location = new System.Drawing.Point(0, 0);
			this._groupBox6.Name = "_groupBox6";
			this._groupBox6.Size = new System.Drawing.Size(192, 253);
			this._groupBox6.TabIndex = 5;
			this._groupBox6.TabStop = false;
			this._groupBox6.Text = "Hidden Columns";
			// 
			// _listHiddenColumns
			// 
			this._listHiddenColumns.BackColor = System.Drawing.SystemColors.Control;
			this._listHiddenColumns.Dock = System.Windows.Forms.DockStyle.Fill;
			this._listHiddenColumns.Location = new System.Drawing.Point(3, 16);
			this._listHiddenColumns.Name = "_listHiddenColumns";
			this._listHiddenColumns.Size = new System.Drawing.Size(186, 234);
			this._listHiddenColumns.TabIndex = 0;
			this._listHiddenColumns.Type = "Columns";
			this._listHiddenColumns.SelectionChanged += new Ralnedex.Table.SelectionChangedHandler(this.HandleEnables);
			// 
			// _splitter6
			// 
			this._splitter6.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._splitter6.Location = new System.Drawing.Point(0, 253);
			this._splitter6.Name = "_splitter6";
			this._splitter6.Size = new System.Drawing.Size(192, 3);
			this._splitter6.TabIndex = 6;
			this._splitter6.TabStop = false;
			// 
			// _groupBox7
			// 
			this._groupBox7.Controls.Add(this._listHiddenSubColumns);
			this._groupBox7.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._groupBox7.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._groupBox7.Location = new System.Drawing.Point(0, 256);
			this._groupBox7.Name = "_groupBox7";
			this._groupBox7.Size = new System.Drawing.Size(192, 184);
			this._groupBox7.TabIndex = 7;
			this._groupBox7.TabStop = false;
			this._groupBox7.Text = "Hidden Subcolumns";
			// 
			// _listHiddenSubColumns
			// 
			this._listHiddenSubColumns.BackColor = System.Drawing.SystemColors.Control;
			this._listHiddenSubColumns.Dock = System.Windows.Forms.DockStyle.Fill;
			this._listHiddenSubColumns.Location = new System.Drawing.Point(3, 16);
			this._listHiddenSubColumns.Name = "_listHiddenSubColumns";
			this._listHiddenSubColumns.Size = new System.Drawing.Size(186, 165);
			this._listHiddenSubColumns.TabIndex = 0;
			this._listHiddenSubColumns.Type = "SubColumns";
			this._listHiddenSubColumns.SelectionChanged += new Ralnedex.Table.SelectionChangedHandler(this.HandleEnables);
			// 
			// _buttonShowColumns
			// 
			this._buttonShowColumns.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._buttonShowColumns.Location = new System.Drawing.Point(9, 104);
			this._buttonShowColumns.Name = "_buttonShowColumns";
			this._buttonShowColumns.TabIndex = 10;
			this._buttonShowColumns.Text = "<= Show";
			this._buttonShowColumns.Click += new System.EventHandler(this.buttonShowColumns_Click);
			// 
			// _buttonHideSubColumns
			// 
			this._buttonHideSubColumns.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this._buttonHideSubColumns.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._buttonHideSubColumns.Location = new System.Drawing.Point(10, 328);
			this._buttonHideSubColumns.Name = "_buttonHideSubColumns";
			this._buttonHideSubColumns.TabIndex = 10;
			this._buttonHideSubColumns.Text = "Hide =>";
			this._buttonHideSubColumns.Click += new System.EventHandler(this.buttonHideSubColumns_Click);
			// 
			// _buttonShowSubColumns
			// 
			this._buttonShowSubColumns.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this._buttonShowSubColumns.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._buttonShowSubColumns.Location = new System.Drawing.Point(10, 360);
			this._buttonShowSubColumns.Name = "_buttonShowSubColumns";
			this._buttonShowSubColumns.TabIndex = 10;
			this._buttonShowSubColumns.Text = "<= Show";
			this._buttonShowSubColumns.Click += new System.EventHandler(this.buttonShowSubColumns_Click);
			// 
			// _splitter3
			// 
			this._splitter3.Dock = System.Windows.Forms.DockStyle.Right;
			this._splitter3.Location = new System.Drawing.Point(173, 56);
			this._splitter3.Name = "_splitter3";
			this._splitter3.Size = new System.Drawing.Size(3, 438);
			this._splitter3.TabIndex = 11;
			this._splitter3.TabStop = false;
			// 
			// ColumnChooserDlg
			// 
			this.AcceptButton = this._buttonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this._buttonCancel;
			this.ClientSize = new System.Drawing.Size(464, 542);
			this.Controls.Add(this._splitter3);
			this.Controls.Add(this._panel4);
			this.Controls.Add(this._panel9);
			this.Controls.Add(this._panel2);
			this.Controls.Add(this._panel7);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "ColumnChooserDlg";
			this.Text = "Column Chooser";
			this._panel7.ResumeLayout(false);
			this._panel2.ResumeLayout(false);
			this._panel4.ResumeLayout(false);
			this._panel3.ResumeLayout(false);
			this._groupBox1.ResumeLayout(false);
			this._groupBox3.ResumeLayout(false);
			this._groupBox2.ResumeLayout(false);
			this._panel9.ResumeLayout(false);
			this._panel8.ResumeLayout(false);
			this._groupBox6.ResumeLayout(false);
			this._groupBox7.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#region Window Event Handlers

		/// <summary>
		/// Direction is fixed by the pairing: the target list's Drop receives the source list's
		/// SelectedObjects.
		/// </summary>
		private void buttonHideColumns_Click(object sender, System.EventArgs e)
		{
			_listHiddenColumns.Drop(_listDisplayedColumns.SelectedObjects);
					
		}

		private void buttonShowColumns_Click(object sender, System.EventArgs e)
		{
			_listDisplayedColumns.Drop(_listHiddenColumns.SelectedObjects);
		}

		private void buttonHideSubColumns_Click(object sender, System.EventArgs e)
		{
			_listHiddenSubColumns.Drop(_listDisplayedSubColumns.SelectedObjects);
		}

		private void buttonShowSubColumns_Click(object sender, System.EventArgs e)
		{
			_listDisplayedSubColumns.Drop(_listHiddenSubColumns.SelectedObjects);		
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// The new order is read from the displayed list's item order, so an item's list
			// position becomes its display position; an item that is not an IColumn leaves 0 in
			// its slot. Example: items for columns 3 and 1 give {3, 1}.
			int[] table = new int[_listDisplayedColumns.Items.Count];

			for(int index = 0; index < table.Length; index++)
			{
				IColumn column = _listDisplayedColumns.Items[index] as IColumn;
				if (column != null)
					table[index] = column.ColIndex;
			}

			_tableControl.DisplayColumnOrder = table;

			// The number of displayed columns may have changed, so scrollbars are recomputed
			// before the control and its children repaint.
			_tableControl.AdjustScrollbars();
			_tableControl.Invalidate(true);
            // The OK button has no designer DialogResult, so setting it here, after the order is
            // applied, is what closes a modal dialog.
            DialogResult = DialogResult.OK;
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
            DialogResult = DialogResult.Cancel;
		}

		#endregion

		private System.Windows.Forms.Panel _panel7;
		private System.Windows.Forms.Panel _panel2;

		private System.Windows.Forms.Panel _panel4;
		private System.Windows.Forms.Panel _panel9;
		private System.Windows.Forms.Splitter _splitter3;

		private System.Windows.Forms.Button _buttonOk;
		private System.Windows.Forms.Button _buttonCancel;
		private System.Windows.Forms.Label _label5;

		private System.Windows.Forms.Button _buttonHideColumns;
		private System.Windows.Forms.Button _buttonShowColumns;
		private System.Windows.Forms.Button _buttonHideSubColumns;
		private System.Windows.Forms.Button _buttonShowSubColumns;
		private readonly System.ComponentModel.Container _components;

		private System.Windows.Forms.GroupBox _groupBox1;
		private DragDropListBox _listDisplayedColumns;
		private System.Windows.Forms.Splitter _splitter4;
		private System.Windows.Forms.GroupBox _groupBox2;

		private DragDropListBox _listDisplayedSubColumns;
		private System.Windows.Forms.Panel _panel3;
		private System.Windows.Forms.GroupBox _groupBox3;
		private System.Windows.Forms.Splitter _splitter2;
		private System.Windows.Forms.Panel _panel1;
		private System.Windows.Forms.Splitter _splitter5;
		private System.Windows.Forms.GroupBox _groupBox4;
		private System.Windows.Forms.GroupBox _groupBox5;
		private System.Windows.Forms.Splitter _splitter1;

		private System.Windows.Forms.Panel _panel8;
		private System.Windows.Forms.GroupBox _groupBox6;
		private DragDropListBox _listHiddenColumns;
		private System.Windows.Forms.Splitter _splitter6;

		private System.Windows.Forms.GroupBox _groupBox7;
		private DragDropListBox _listHiddenSubColumns;

		/// <summary>
		/// Source of the initial column order and target of the new order written on OK.
		/// </summary>
		private readonly TableControl _tableControl;
		#region Methods
		/// <summary>
		/// Called when selection has changed for the list boxes
		/// </summary>
		private void HandleEnables()
		{
			// Each button depends only on whether its own source list has a selection.
			_buttonHideColumns.Enabled = (_listDisplayedColumns.SelectedIndices.Count > 0) ? true : false;
			_buttonHideSubColumns.Enabled = (_listDisplayedSubColumns.SelectedIndices.Count > 0) ? true : false;
			_buttonShowColumns.Enabled = (_listHiddenColumns.SelectedIndices.Count > 0) ? true : false;
			_buttonShowSubColumns.Enabled = (_listHiddenSubColumns.SelectedIndices.Count > 0) ? true : false;
		}
		#endregion
	}
}

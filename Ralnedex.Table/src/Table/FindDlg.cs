/*
 * Searches one column of a table for the first row, in the table's current display order, whose
 * text starts with what the user types. The constructor captures each row's display string and row
 * index once, so later edits or reorders of the table are not seen. Typing and Find Next both run
 * the same prefix search from a remembered position and select the matching row in the table.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralnedex.Table {
	/// <summary>
	/// Dialog for finding a row whose value starts with the entered text.
	/// </summary>
	public class FindDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonOK;
		private System.ComponentModel.Container components = null;
		private TableControl _table;
        private string[] _vals = null;
        private System.Windows.Forms.TextBox tbVal;
        int[] _indices = null;
        int _currentIndex = 0;
        private string _oldval = "";
        private System.Windows.Forms.Button buttonClose;

		public FindDlg(TableControl table, IColumn col)
		{
			InitializeComponent();

            _table = table;
            int[] order = _table.DisplayRowOrder;
            int numrows = order.Length;
            _vals = new string[numrows];
            _indices = new int[numrows];
            for (int i = 0; i < order.Length; i++)
            {
               _vals[i] = _table.ITable.GetDataStr(order[i], col.ColIndex, col.SubColIndex);
                _indices[i] = order[i];
			} //end loop over rows
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.tbVal = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tbVal
            // 
            this.tbVal.Location = new System.Drawing.Point(88, 12);
            this.tbVal.Name = "tbVal";
            this.tbVal.Size = new System.Drawing.Size(184, 20);
            this.tbVal.TabIndex = 0;
            this.tbVal.TextChanged += new System.EventHandler(this.tbVal_TextChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 23);
            this.label1.TabIndex = 1;
            this.label1.Text = "that starts with";
            // 
            // buttonOK
            // 
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOK.Location = new System.Drawing.Point(88, 49);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(95, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "Find Next";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonClose.Location = new System.Drawing.Point(187, 49);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(95, 23);
            this.buttonClose.TabIndex = 2;
            this.buttonClose.Text = "Close";
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // FindDlg
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(294, 84);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.tbVal);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FindDlg";
            this.ShowInTaskbar = false;
            this.Text = "Find Row...";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            
            // Moves past the current match before searching; with rows "apple", "apricot",
            // "banana" and text "a", presses go to index 1, then find nothing from index 2 and
            // leave the selection as it was.
            _currentIndex++;
            findString(tbVal.Text);
            
        }

        private void tbVal_TextChanged(object sender, System.EventArgs e)
        {
            findString(tbVal.Text);
        }

        private void findString(string val)
        {
            if (val.Length == 0)
                return;
            // Text shorter than last time, as after a backspace, restarts from the top; longer
            // text continues from the current match.
            if (val.Length < _oldval.Length)
                _currentIndex = 0;
            _oldval = val;
            for (int i = _currentIndex; i < _vals.Length; i++)
            {
                if (_vals[i].StartsWith(val))
                {
                    _currentIndex = i;
                     _table.SelectAndShowRow(_indices[i]);
                    return;
                }
            }
        }

        private void buttonClose_Click(object sender, System.EventArgs e)
        {
            // When the dialog was shown with ShowDialog, setting DialogResult closes it.
            this.DialogResult = DialogResult.Cancel;

        }


	}
}

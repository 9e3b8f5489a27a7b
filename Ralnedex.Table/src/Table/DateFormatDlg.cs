/*
 * Holds a choice between date-only and date-and-time display in two radio buttons; the caller sets
 * DateFormat before showing the dialog and reads it after OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ralnedex.Table {
	/// <summary>
	/// Dialog for choosing whether a date column shows the date only or the date and time.
	/// </summary>
	public class DateFormatDlg : System.Windows.Forms.Form
	{
		public enum DateFormatEnum
		{
			DateOnly,
			DateAndTime
		}

		private System.Windows.Forms.RadioButton rbDateOnly;
		private System.Windows.Forms.RadioButton rbDateAndTime;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public DateFormatDlg()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The getter treats every state where Date only is unchecked as DateAndTime; the setter
		/// sets both buttons so neither keeps a stale check.
		/// </summary>
		public DateFormatEnum DateFormat
		{
			get { return rbDateOnly.Checked ? DateFormatEnum.DateOnly : DateFormatEnum.DateAndTime; }
			set
			{
				rbDateOnly.Checked = value == DateFormatEnum.DateOnly;
				rbDateAndTime.Checked = value == DateFormatEnum.DateAndTime;
			}
		}

		private void InitializeComponent()
		{
            this.rbDateOnly = new System.Windows.Forms.RadioButton();
            this.rbDateAndTime = new System.Windows.Forms.RadioButton();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // rbDateOnly
            // 
            this.rbDateOnly.Checked = true;
            this.rbDateOnly.Location = new System.Drawing.Point(12, 12);
            this.rbDateOnly.Name = "rbDateOnly";
            this.rbDateOnly.Size = new System.Drawing.Size(180, 20);
            this.rbDateOnly.TabIndex = 0;
            this.rbDateOnly.Text = "Date only";
            // 
            // rbDateAndTime
            // 
            this.rbDateAndTime.Location = new System.Drawing.Point(12, 36);
            this.rbDateAndTime.Name = "rbDateAndTime";
            this.rbDateAndTime.Size = new System.Drawing.Size(180, 20);
            this.rbDateAndTime.TabIndex = 1;
            this.rbDateAndTime.Text = "Date and time";
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOK.Location = new System.Drawing.Point(12, 66);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(85, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCancel.Location = new System.Drawing.Point(107, 66);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(85, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            // 
            // DateFormatDlg
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(204, 100);
            this.Controls.Add(this.rbDateOnly);
            this.Controls.Add(this.rbDateAndTime);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DateFormatDlg";
            this.ShowInTaskbar = false;
            this.Text = "Date Format";
            this.ResumeLayout(false);
		}
	}
}

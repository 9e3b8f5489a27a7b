/*
 * Collects a text, and optionally a colour, and lets the caller veto the text before the dialog
 * closes. When showColor is false the colour chooser is only hidden, so SelectedColor still
 * returns it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using UIUtils;

namespace Ralnedex.Table {
	/// <summary>
	/// Asks for a name, and with showColor also for a colour.
	/// </summary>
	public class TextInputForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox tbInput;
		private SimpleColorChooser colorChooser;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		/// <summary>
		/// Raised with the text box as sender when OK is pressed; setting Cancel keeps the form open.
		/// </summary>
		public event CancelEventHandler ValidateText;

		public TextInputForm(bool showColor)
		{
			InitializeComponent();
			colorChooser.Visible = showColor;
		}

		public string InputValue
		{
			get { return tbInput.Text; }
			set { tbInput.Text = value; }
		}

		public SimpleColorChooser SelectedColor
		{
			get { return colorChooser; }
		}

		private void InitializeComponent()
		{
            this.tbInput = new System.Windows.Forms.TextBox();
            this.colorChooser = new UIUtils.SimpleColorChooser();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // tbInput
            // 
            this.tbInput.Location = new System.Drawing.Point(12, 12);
            this.tbInput.Name = "tbInput";
            this.tbInput.Size = new System.Drawing.Size(186, 20);
            this.tbInput.TabIndex = 0;
            // 
            // colorChooser
            // 
            this.colorChooser.Location = new System.Drawing.Point(12, 40);
            this.colorChooser.Name = "colorChooser";
            this.colorChooser.TabIndex = 1;
            // 
            // buttonOK
            // 
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOK.Location = new System.Drawing.Point(12, 72);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(88, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCancel.Location = new System.Drawing.Point(110, 72);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(88, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            // 
            // TextInputForm
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(210, 106);
            this.Controls.Add(this.tbInput);
            this.Controls.Add(this.colorChooser);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "TextInputForm";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();
		}

		/// <summary>
		/// OK has no DialogResult of its own, so the form closes only when this handler sets one,
		/// after no ValidateText handler has set Cancel.
		/// </summary>
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			CancelEventArgs args = new CancelEventArgs();
			if (ValidateText != null)
				ValidateText(tbInput, args);
			if (args.Cancel)
				return;
			this.DialogResult = DialogResult.OK;
		}
	}
}

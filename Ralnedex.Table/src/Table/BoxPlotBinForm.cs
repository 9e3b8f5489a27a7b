/*
 * Shows the edges of the current number and date bins as text, one edge per line, and turns the
 * edited lines back into bins on OK. The constructor writes the first bin's Min and then each
 * bin's Max, so the bins are read as touching end to end. OK parses both boxes, sorts the edges
 * and pairs each edge with the next. It then writes the new arrays into the NumericBins and
 * DateBins objects the caller passed in, which is how the result reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Ralnedex.Table {
	/// <summary>
	/// Dialog for the box plot's manual bins: the bin edges, one per line, for number columns and
	/// for date columns. Each pair of neighbouring edges is one bin.
	/// </summary>
	public class BoxPlotBinForm : System.Windows.Forms.Form
	{
		public class NumericBin
		{
			public float Min;
			public float Max;

			public BoxPlotForm.Category ToCategory()
			{
				return new BoxPlotForm.Category(Min, Max);
			}
		}

		public class DateBin
		{
			public DateTime Min;
			public DateTime Max;

			public BoxPlotForm.Category ToCategory()
			{
				return new BoxPlotForm.Category(Min, Max);
			}
		}

		public class NumericBins
		{
			public NumericBin[] NumericBinArray = new NumericBin[0];
		}

		public class DateBins
		{
			public DateBin[] DateBinArray = new DateBin[0];
		}

		private NumericBins _numericBins;
		private DateBins _dateBins;
		private System.Windows.Forms.Label labelNumeric;
		private System.Windows.Forms.Label labelDates;
		private System.Windows.Forms.TextBox tbNumericEdges;
		private System.Windows.Forms.TextBox tbDateEdges;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		public BoxPlotBinForm(NumericBins numericBins, DateBins dateBins)
		{
			InitializeComponent();
			_numericBins = numericBins;
			_dateBins = dateBins;
			List<string> lines = new List<string>();
			for (int i = 0; i < numericBins.NumericBinArray.Length; i++)
			{
				if (i == 0)
					lines.Add(numericBins.NumericBinArray[i].Min.ToString(CultureInfo.CurrentCulture));
				lines.Add(numericBins.NumericBinArray[i].Max.ToString(CultureInfo.CurrentCulture));
			}
			tbNumericEdges.Lines = lines.ToArray();
			lines.Clear();
			for (int i = 0; i < dateBins.DateBinArray.Length; i++)
			{
				if (i == 0)
					lines.Add(dateBins.DateBinArray[i].Min.ToString("g"));
				lines.Add(dateBins.DateBinArray[i].Max.ToString("g"));
			}
			tbDateEdges.Lines = lines.ToArray();
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			List<float> numbers = new List<float>();
			List<DateTime> dates = new List<DateTime>();
			// Both boxes are parsed before anything is stored. A FormatException from either box
			// shows its message, leaves both bin arrays unchanged and keeps the dialog open.
			try
			{
				foreach (string line in tbNumericEdges.Lines)
					if (line.Trim().Length > 0)
						numbers.Add(float.Parse(line.Trim(), CultureInfo.CurrentCulture));
				foreach (string line in tbDateEdges.Lines)
					if (line.Trim().Length > 0)
						dates.Add(DateTime.Parse(line.Trim(), CultureInfo.CurrentCulture));
			}
			catch (FormatException exc)
			{
				MessageBox.Show(this, exc.Message, "Bin edges");
				return;
			}
			// Edges may be typed in any order: 10, 0, 5 sorts to 0, 5, 10 and gives bins [0,5] and
			// [5,10]. Fewer than two edges give no bins.
			numbers.Sort();
			dates.Sort();
			NumericBin[] numericBins = new NumericBin[Math.Max(0, numbers.Count - 1)];
			for (int i = 0; i < numericBins.Length; i++)
				numericBins[i] = new NumericBin { Min = numbers[i], Max = numbers[i + 1] };
			DateBin[] dateBins = new DateBin[Math.Max(0, dates.Count - 1)];
			for (int i = 0; i < dateBins.Length; i++)
				dateBins[i] = new DateBin { Min = dates[i], Max = dates[i + 1] };
			_numericBins.NumericBinArray = numericBins;
			_dateBins.DateBinArray = dateBins;
			this.DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
            this.labelNumeric = new System.Windows.Forms.Label();
            this.labelDates = new System.Windows.Forms.Label();
            this.tbNumericEdges = new System.Windows.Forms.TextBox();
            this.tbDateEdges = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelNumeric
            // 
            this.labelNumeric.Location = new System.Drawing.Point(8, 8);
            this.labelNumeric.Name = "labelNumeric";
            this.labelNumeric.Size = new System.Drawing.Size(150, 18);
            this.labelNumeric.Text = "Number bin edges";
            // 
            // labelDates
            // 
            this.labelDates.Location = new System.Drawing.Point(168, 8);
            this.labelDates.Name = "labelDates";
            this.labelDates.Size = new System.Drawing.Size(150, 18);
            this.labelDates.Text = "Date bin edges";
            // 
            // tbNumericEdges
            // 
            this.tbNumericEdges.Location = new System.Drawing.Point(8, 28);
            this.tbNumericEdges.Multiline = true;
            this.tbNumericEdges.Name = "tbNumericEdges";
            this.tbNumericEdges.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbNumericEdges.Size = new System.Drawing.Size(150, 180);
            this.tbNumericEdges.TabIndex = 0;
            // 
            // tbDateEdges
            // 
            this.tbDateEdges.Location = new System.Drawing.Point(168, 28);
            this.tbDateEdges.Multiline = true;
            this.tbDateEdges.Name = "tbDateEdges";
            this.tbDateEdges.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbDateEdges.Size = new System.Drawing.Size(150, 180);
            this.tbDateEdges.TabIndex = 1;
            // 
            // buttonOK
            // 
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOK.Location = new System.Drawing.Point(138, 218);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(85, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCancel.Location = new System.Drawing.Point(233, 218);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(85, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            // 
            // BoxPlotBinForm
            // 
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(328, 252);
            this.Controls.Add(this.labelNumeric);
            this.Controls.Add(this.labelDates);
            this.Controls.Add(this.tbNumericEdges);
            this.Controls.Add(this.tbDateEdges);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "BoxPlotBinForm";
            this.ShowInTaskbar = false;
            this.Text = "Manual Bins";
            this.ResumeLayout(false);
            this.PerformLayout();
		}
	}
}

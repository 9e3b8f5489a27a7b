/*
 * Shows summary statistics of a float vector in a small resizable tool window. The constructor
 * computes them in two passes and writes them as lines into a read-only multiline text box. The
 * first pass sums the accepted values and tracks their extremes, the second sums squared
 * deviations from the mean, and mynum2str prints fewer decimals the larger a figure is.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Ralnedex.Table
{
	/**Display some statistics about a vector.***/
	public class StatsDlg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBox1;

		/**\cond HIDDEN_SYMBOLS*/
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public StatsDlg(float[] vec, string name)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			double val = 0;
			double dev = 0;
			float min = float.MaxValue;
			float max = float.MinValue;
			float numInd = 0;
			for (int i = 0; i < vec.Length; i++)
			{
				float temp = (float)vec[i];
				
				// Infinities, NaN, float.MinValue and values whose truncation to int gives
				// int.MinValue are skipped in both passes; numInd counts the rest.
				if (float.IsInfinity(temp)||
					float.IsNaN(temp)||
					float.IsNegativeInfinity(temp)||
					float.IsPositiveInfinity(temp)||
					temp == float.MinValue||
					(int)temp == int.MinValue)
				{ continue; }

				val += temp;

				if (temp < min)
				{ min = temp; }
				if (temp > max)
				{ max = temp; }

				numInd++;
			}

			// max keeps float.MinValue only when nothing was accepted, because that value is
			// skipped; min keeps float.MaxValue when nothing was accepted, and either one is then
			// shown as NaN.
			if (min == float.MaxValue)
			{ min = float.NaN; }
			if (max == float.MinValue)
			{ max = float.NaN; }

			if (numInd > 0)
			{ val /= numInd; }

			for (int i = 0; i < vec.Length; i++)
			{
				float temp = (float)vec[i];

				if (float.IsInfinity(temp)||
					float.IsNaN(temp)||
					float.IsNegativeInfinity(temp)||
					float.IsPositiveInfinity(temp)||
					temp == float.MinValue||
					(int)temp == int.MinValue)
				{ continue; }

				dev += (temp - val) * (temp - val);
			}
			// Sample variance, dividing by numInd - 1; with a single value it stays 0.
			if (numInd > 1)
			{ dev /= (numInd - 1); }

			textBox1.Text = "Total items = " + vec.Length;
			textBox1.Text += "\r\nNumeric values = " + numInd;
			textBox1.Text += "\r\nmean = " + mynum2str(val);
			textBox1.Text += "\r\ndev = " + mynum2str(Math.Sqrt(dev));
			textBox1.Text += "\r\nsum = " + mynum2str(val * numInd);
			textBox1.Text += "\r\nmax = " + mynum2str(max);
			textBox1.Text += "\r\nmin = " + mynum2str(min);
		}

		private static String mynum2str(double val)
		{
			float ftemp = (float)val;
			return mynum2str(ftemp);
		}
		/// <summary>
		/// 0.5 gives 0.5000, 3.14159 gives 3.14, 42.42 gives 42.4 and 1234.6 gives 1235; negative
		/// values take four decimals, and NaN falls through to F0.
		/// </summary>
		private static String mynum2str(float val)
		{
			float fval = (float)val;
			if (fval < 1)
			{
				return fval.ToString("F4");
			}
			else if (fval < 10)
			{
				return fval.ToString("F2");
			}
			else if (fval < 100)
			{
				return fval.ToString("F1");
			}

			return fval.ToString("F0");
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.textBox1.Location = new System.Drawing.Point(8, 8);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.Size = new System.Drawing.Size(192, 174);
			this.textBox1.TabIndex = 0;
			this.textBox1.Text = "";
			// 
			// StatsDlg
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(210, 190);
			this.Controls.Add(this.textBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "StatsDlg";
			this.ResumeLayout(false);

		}
		#endregion
		/**\endcond */
	}
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Ralnedex.Plotting;

using Ralnedex.InterOp.Common;

namespace Ralnedex.Table
{
    public partial class BoxPlotForm
    {
        /// <summary>
        /// Frees used resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.TableControl.EventDispatcher.Remove(this);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            Ralnedex.Plotting.GraphProperties graphProperties1 = new Ralnedex.Plotting.GraphProperties();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BoxPlotForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.baseGraphControl1 = new TableGraphControl();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.columnPickerXAxis = new Ralnedex.Table.ColumnPicker();
            this.panelGroup = new System.Windows.Forms.Panel();
            this.rbDistinctValues = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.columnPickerYAxis = new Ralnedex.Table.ColumnPicker();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.columnPickerLabels = new Ralnedex.Table.ColumnPicker();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.buttonSetManualBins = new System.Windows.Forms.Button();
            this.rbManualBin = new System.Windows.Forms.RadioButton();
            this.rbAutoBin = new System.Windows.Forms.RadioButton();
            this.buttonUpdate = new System.Windows.Forms.Button();
            this.cbInstantUpdate = new System.Windows.Forms.CheckBox();
            this.rbAllPoints = new System.Windows.Forms.RadioButton();
            this.rbBoxes = new System.Windows.Forms.RadioButton();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panelGroup.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.baseGraphControl1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
            this.splitContainer1.Panel2.Controls.Add(this.panel1);
            this.splitContainer1.Size = new System.Drawing.Size(850, 570);
            this.splitContainer1.SplitterDistance = 493;
            this.splitContainer1.TabIndex = 0;
            // 
            // baseGraphControl1
            // 
            this.baseGraphControl1.AutoScaleX = true;
            this.baseGraphControl1.AutoScaleY = true;
            this.baseGraphControl1.BackColor = System.Drawing.Color.Transparent;
            this.baseGraphControl1.CurrentMode = Ralnedex.Plotting.BaseGraphControl.MouseMode.GRAPH;
            this.baseGraphControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.baseGraphControl1.DrawBoldYAxis = true;
            this.baseGraphControl1.LargeCaption = null;
            this.baseGraphControl1.Location = new System.Drawing.Point(0, 0);
            this.baseGraphControl1.MaxX = 100;
            this.baseGraphControl1.MaxY = 100;
            this.baseGraphControl1.MinX = 0;
            this.baseGraphControl1.MinY = 0;
            this.baseGraphControl1.Name = "baseGraphControl1";
            graphProperties1.AxesLabelColor = System.Drawing.Color.Black;
            graphProperties1.AxesLabelFont = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            graphProperties1.BackColor = System.Drawing.Color.White;
            graphProperties1.CaptionFont = new System.Drawing.Font("Microsoft Sans Serif", 14F);
            graphProperties1.CaptionLabelColor = System.Drawing.Color.Red;
            graphProperties1.DragZoomOn = true;
            graphProperties1.DrawGridLines = true;
            graphProperties1.ForeColor = System.Drawing.Color.Black;
            graphProperties1.GridColor = System.Drawing.Color.LightGray;
            graphProperties1.LabelColor = System.Drawing.Color.Black;
            graphProperties1.LabelFont = new System.Drawing.Font("Microsoft Sans Serif", 7F);
            graphProperties1.LargeCaption = null;
            graphProperties1.MaxX = 100F;
            graphProperties1.MaxY = 100F;
            graphProperties1.MinX = 0F;
            graphProperties1.MinY = 0F;
            graphProperties1.PointSize = 0F;
            graphProperties1.SquareAspectRatio = false;
            graphProperties1.Title = null;
            graphProperties1.TitleColor = System.Drawing.Color.Black;
            graphProperties1.TitleFont = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            graphProperties1.XLabel = null;
            graphProperties1.YLabel = null;
            this.baseGraphControl1.properties = graphProperties1;
            this.baseGraphControl1.ShowLegend = false;
            this.baseGraphControl1.ShowOnlySelected = false;
            this.baseGraphControl1.ShowXAxisLabel = true;
            this.baseGraphControl1.Size = new System.Drawing.Size(493, 570);
            this.baseGraphControl1.SquareAspectRatio = false;
            this.baseGraphControl1.TabIndex = 0;
            this.baseGraphControl1.TheFormContainer = null;
            this.baseGraphControl1.Title = null;
            this.baseGraphControl1.XLabel = null;
            this.baseGraphControl1.XLogScale = false;
            this.baseGraphControl1.YLabel = null;
            this.baseGraphControl1.DrawBackgroundEvent += new Ralnedex.Table.TableGraphControl.DrawBackgroundHandler(this.baseGraphControl1_DrawBackground);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(353, 432);
            this.tabControl1.TabIndex = 2;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.splitContainer2);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(345, 406);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Data";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(3, 3);
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.groupBox1);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.groupBox2);
            this.splitContainer2.Size = new System.Drawing.Size(339, 400);
            this.splitContainer2.SplitterDistance = 173;
            this.splitContainer2.TabIndex = 5;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.columnPickerXAxis);
            this.groupBox1.Controls.Add(this.panelGroup);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(173, 400);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Group By...";
            // 
            // columnPickerXAxis
            // 
            this.columnPickerXAxis.AllowFloats = true;
            this.columnPickerXAxis.AllowMultiColumnSelect = false;
            this.columnPickerXAxis.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnPickerXAxis.Location = new System.Drawing.Point(3, 88);
            this.columnPickerXAxis.Name = "columnPickerXAxis";
            this.columnPickerXAxis.NumericColumnsOnly = false;
            this.columnPickerXAxis.Size = new System.Drawing.Size(167, 309);
            this.columnPickerXAxis.TabIndex = 3;
            this.columnPickerXAxis.TableControl = null;
            this.columnPickerXAxis.SelectedSubColumnIndexChanged += new Ralnedex.Table.ColumnPicker.SelectedIndexChanged(this.columnPicker_SelectedSubColumnIndexChanged);
            this.columnPickerXAxis.SelectedColumnIndicesChanged += new Ralnedex.Table.ColumnPicker.SelectedIndicesChanged(this.columnPicker_SelectedColumnIndicesChanged);
            // 
            // panelGroup
            // 
            this.panelGroup.Controls.Add(this.rbDistinctValues);
            this.panelGroup.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelGroup.Location = new System.Drawing.Point(3, 16);
            this.panelGroup.Name = "panelGroup";
            this.panelGroup.Size = new System.Drawing.Size(167, 72);
            this.panelGroup.TabIndex = 5;
            // 
            // rbDistinctValues
            // 
            this.rbDistinctValues.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rbDistinctValues.Location = new System.Drawing.Point(12, 31);
            this.rbDistinctValues.Name = "rbDistinctValues";
            this.rbDistinctValues.Size = new System.Drawing.Size(152, 33);
            this.rbDistinctValues.TabIndex = 5;
            this.rbDistinctValues.Text = "distinct values in a specific column";
            this.rbDistinctValues.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.columnPickerYAxis);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(162, 400);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Values";
            // 
            // columnPickerYAxis
            // 
            this.columnPickerYAxis.AllowFloats = true;
            this.columnPickerYAxis.AllowMultiColumnSelect = false;
            this.columnPickerYAxis.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnPickerYAxis.Location = new System.Drawing.Point(3, 16);
            this.columnPickerYAxis.Name = "columnPickerYAxis";
            this.columnPickerYAxis.NumericColumnsOnly = true;
            this.columnPickerYAxis.Size = new System.Drawing.Size(156, 381);
            this.columnPickerYAxis.TabIndex = 4;
            this.columnPickerYAxis.TableControl = null;
            this.columnPickerYAxis.SelectedSubColumnIndexChanged += new Ralnedex.Table.ColumnPicker.SelectedIndexChanged(this.columnPicker_SelectedSubColumnIndexChanged);
            this.columnPickerYAxis.SelectedColumnIndicesChanged += new Ralnedex.Table.ColumnPicker.SelectedIndicesChanged(this.columnPicker_SelectedColumnIndicesChanged);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.columnPickerLabels);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(345, 406);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Labels (Tooltips)";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // columnPickerLabels
            // 
            this.columnPickerLabels.AllowFloats = true;
            this.columnPickerLabels.AllowMultiColumnSelect = false;
            this.columnPickerLabels.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnPickerLabels.Location = new System.Drawing.Point(0, 0);
            this.columnPickerLabels.Name = "columnPickerLabels";
            this.columnPickerLabels.NumericColumnsOnly = false;
            this.columnPickerLabels.Size = new System.Drawing.Size(345, 406);
            this.columnPickerLabels.TabIndex = 5;
            this.columnPickerLabels.TableControl = null;
            this.columnPickerLabels.SelectedSubColumnIndexChanged += new Ralnedex.Table.ColumnPicker.SelectedIndexChanged(this.columnPicker_SelectedSubColumnIndexChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBox3);
            this.panel1.Controls.Add(this.buttonUpdate);
            this.panel1.Controls.Add(this.cbInstantUpdate);
            this.panel1.Controls.Add(this.rbAllPoints);
            this.panel1.Controls.Add(this.rbBoxes);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 432);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(353, 138);
            this.panel1.TabIndex = 1;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.buttonSetManualBins);
            this.groupBox3.Controls.Add(this.rbManualBin);
            this.groupBox3.Controls.Add(this.rbAutoBin);
            this.groupBox3.Location = new System.Drawing.Point(11, 55);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(136, 73);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Binning";
            // 
            // buttonSetManualBins
            // 
            this.buttonSetManualBins.Location = new System.Drawing.Point(80, 38);
            this.buttonSetManualBins.Name = "buttonSetManualBins";
            this.buttonSetManualBins.Size = new System.Drawing.Size(43, 23);
            this.buttonSetManualBins.TabIndex = 1;
            this.buttonSetManualBins.Text = "set...";
            this.buttonSetManualBins.UseVisualStyleBackColor = true;
            this.buttonSetManualBins.Click += new System.EventHandler(this.buttonSetManualBins_Click);
            // 
            // rbManualBin
            // 
            this.rbManualBin.AutoSize = true;
            this.rbManualBin.Location = new System.Drawing.Point(20, 41);
            this.rbManualBin.Name = "rbManualBin";
            this.rbManualBin.Size = new System.Drawing.Size(60, 17);
            this.rbManualBin.TabIndex = 0;
            this.rbManualBin.Text = "Manual";
            this.rbManualBin.UseVisualStyleBackColor = true;
            this.rbManualBin.CheckedChanged += new System.EventHandler(this.rbManualBin_CheckedChanged);
            // 
            // rbAutoBin
            // 
            this.rbAutoBin.AutoSize = true;
            this.rbAutoBin.Checked = true;
            this.rbAutoBin.Location = new System.Drawing.Point(20, 19);
            this.rbAutoBin.Name = "rbAutoBin";
            this.rbAutoBin.Size = new System.Drawing.Size(72, 17);
            this.rbAutoBin.TabIndex = 0;
            this.rbAutoBin.TabStop = true;
            this.rbAutoBin.Text = "Automatic";
            this.rbAutoBin.UseVisualStyleBackColor = true;
            this.rbAutoBin.CheckedChanged += new System.EventHandler(this.rbAutoBin_CheckedChanged);
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.Enabled = false;
            this.buttonUpdate.Location = new System.Drawing.Point(178, 31);
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.Size = new System.Drawing.Size(75, 23);
            this.buttonUpdate.TabIndex = 2;
            this.buttonUpdate.Text = "Update";
            this.buttonUpdate.UseVisualStyleBackColor = true;
            this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
            // 
            // cbInstantUpdate
            // 
            this.cbInstantUpdate.AutoSize = true;
            this.cbInstantUpdate.Checked = true;
            this.cbInstantUpdate.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbInstantUpdate.Location = new System.Drawing.Point(184, 8);
            this.cbInstantUpdate.Name = "cbInstantUpdate";
            this.cbInstantUpdate.Size = new System.Drawing.Size(96, 17);
            this.cbInstantUpdate.TabIndex = 1;
            this.cbInstantUpdate.Text = "Instant Update";
            this.cbInstantUpdate.UseVisualStyleBackColor = true;
            this.cbInstantUpdate.CheckedChanged += new System.EventHandler(this.cbInstantUpdate_CheckedChanged);
            // 
            // rbAllPoints
            // 
            this.rbAllPoints.AutoSize = true;
            this.rbAllPoints.Location = new System.Drawing.Point(22, 30);
            this.rbAllPoints.Name = "rbAllPoints";
            this.rbAllPoints.Size = new System.Drawing.Size(105, 17);
            this.rbAllPoints.TabIndex = 0;
            this.rbAllPoints.Text = "Display All Points";
            this.rbAllPoints.UseVisualStyleBackColor = true;
            // 
            // rbBoxes
            // 
            this.rbBoxes.AutoSize = true;
            this.rbBoxes.Checked = true;
            this.rbBoxes.Location = new System.Drawing.Point(22, 7);
            this.rbBoxes.Name = "rbBoxes";
            this.rbBoxes.Size = new System.Drawing.Size(91, 17);
            this.rbBoxes.TabIndex = 0;
            this.rbBoxes.TabStop = true;
            this.rbBoxes.Text = "Display Boxes";
            this.rbBoxes.UseVisualStyleBackColor = true;
            this.rbBoxes.CheckedChanged += new System.EventHandler(this.rbBoxes_CheckedChanged);
            // 
            // BoxPlotForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(850, 570);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "BoxPlotForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Table Box Plot";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.panelGroup.ResumeLayout(false);
            this.panelGroup.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }
        private System.ComponentModel.IContainer components;
        private SplitContainer splitContainer1;
        private GroupBox groupBox2;
        private GroupBox groupBox1;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private SplitContainer splitContainer2;
        private TabPage tabPage3;
        private Panel panelGroup;
        private Panel panel1;
        private Button buttonUpdate;
        private CheckBox cbInstantUpdate;
        private RadioButton rbAllPoints;
        private RadioButton rbBoxes;
        private RadioButton rbDistinctValues;
        public ColumnPicker columnPickerXAxis;
        public ColumnPicker columnPickerYAxis;
        public ColumnPicker columnPickerLabels;
        private GroupBox groupBox3;
        private Button buttonSetManualBins;
        private RadioButton rbManualBin;
        private RadioButton rbAutoBin;
        private TableGraphControl baseGraphControl1;

    }
}

/*
 * A WinForms control that paints a scrollable list of item texts on a double-buffered panel, lets
 * the user select rows with plain, Ctrl and Shift clicks, and moves the selected items by drag and
 * drop, either within itself or into another instance whose Type string matches. Scrolling is kept
 * as an origin offset taken from the scroll bars, and painting, hit-testing and drop placement all
 * use the same math of _rowHeight pixels per row. A drag carries the selected items wrapped as
 * SelectedObject entries that remember their source control. The target turns the pointer position
 * into an insertion row and calls Drop, which first has the source remove the items and then
 * inserts them. Listeners get SelectionChanged after selection edits and DataDroppedEvent after a
 * finished drop.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data;
using System.Windows.Forms;

namespace Ralnedex.Table
{
	public delegate void SelectionChangedHandler();

	public class DragDropListBox : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.VScrollBar vScrollBar1;
		private System.Windows.Forms.HScrollBar hScrollBar1;
		private DragDropListBox.DoubleBufferPanel _drawingPanel;
        /// <summary>
        /// Pixel height of every row, shared by painting, the vertical scroll range, the insert
        /// line and both hit-test formulas.
        /// </summary>
        private int _rowHeight = 14;

        /// <summary>
        /// Scroll offsets in content pixels, copied from the scroll bars' Value and subtracted from
        /// all drawing through a translation transform.
        /// </summary>
        private int _originX;
		private int _originY;
		/// <summary>
		/// DragEnter accepts items only from a control whose Type equals this one's.
		/// </summary>
		private string _type = "Generic";

		/// <summary>
		/// Set when a drag starts here or an acceptable drag enters; it draws the insert line and
		/// makes MouseUp skip its selection handling.
		/// </summary>
		private bool _dragging;
		/// <summary>
		/// Marks that MouseDown already changed the selection, so the following MouseUp does not
		/// collapse it.
		/// </summary>
		private bool _changedSelection;
		private ArrayList _items = new ArrayList();
		/// <summary>
		/// Indices into _items of the selected rows; Ctrl-click and MouseUp sort it, while
		/// Shift-click only appends.
		/// </summary>
		private ArrayList _selectedIndices = new ArrayList();
		
		private int _mouseDownPointY;
		private int _mouseDownPointX;
		/// <summary>
		/// Last pointer Y in client pixels, used to place the insert line while dragging.
		/// </summary>
		private int _lasty;
		private System.Windows.Forms.Panel hScrollPanel;
		private System.ComponentModel.Container components = null;

		public delegate void DataDroppedHandler();
		private event DataDroppedHandler _dataDropped;
		public event DataDroppedHandler DataDroppedEvent
		{
			add{ _dataDropped += value; }
			remove { _dataDropped -= value; }
		}

		public DragDropListBox()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			this._drawingPanel.BackColor = Color.White;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
            this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
            this._drawingPanel = new DoubleBufferPanel();
            this.hScrollPanel = new System.Windows.Forms.Panel();
            this.hScrollPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // vScrollBar1
            // 
            this.vScrollBar1.Dock = System.Windows.Forms.DockStyle.Right;
            this.vScrollBar1.Location = new System.Drawing.Point(183, 0);
            this.vScrollBar1.Name = "vScrollBar1";
            this.vScrollBar1.Size = new System.Drawing.Size(17, 216);
            this.vScrollBar1.TabIndex = 0;
            this.vScrollBar1.ValueChanged += new System.EventHandler(this.vScrollBar1_ValueChanged);
            // 
            // hScrollBar1
            // 
            this.hScrollBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.hScrollBar1.Location = new System.Drawing.Point(0, 0);
            this.hScrollBar1.Name = "hScrollBar1";
            this.hScrollBar1.Size = new System.Drawing.Size(184, 17);
            this.hScrollBar1.TabIndex = 1;
            this.hScrollBar1.ValueChanged += new System.EventHandler(this.hScrollBar1_ValueChanged);
            // 
            // _drawingPanel
            // 
            this._drawingPanel.AllowDrop = true;
            this._drawingPanel.BackColor = System.Drawing.Color.White;
            this._drawingPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._drawingPanel.Location = new System.Drawing.Point(0, 0);
            this._drawingPanel.Name = "_drawingPanel";
            this._drawingPanel.Size = new System.Drawing.Size(183, 216);
            this._drawingPanel.TabIndex = 2;
            this._drawingPanel.GiveFeedback += new System.Windows.Forms.GiveFeedbackEventHandler(this._drawingPanel_GiveFeedback);
            this._drawingPanel.DragEnter += new System.Windows.Forms.DragEventHandler(this._drawingPanel_DragEnter);
            this._drawingPanel.Resize += new System.EventHandler(this._drawingPanel_Resize);
            this._drawingPanel.DragLeave += new System.EventHandler(this._drawingPanel_DragLeave);
            this._drawingPanel.Paint += new System.Windows.Forms.PaintEventHandler(this._drawingPanel_Paint);
            this._drawingPanel.DragDrop += new System.Windows.Forms.DragEventHandler(this._drawingPanel_DragDrop);
            this._drawingPanel.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this._drawingPanel_QueryContinueDrag);
            this._drawingPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this._drawingPanel_MouseUp);
            this._drawingPanel.DragOver += new System.Windows.Forms.DragEventHandler(this._drawingPanel_DragOver);
            this._drawingPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this._drawingPanel_MouseMove);
            this._drawingPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this._drawingPanel_MouseDown);
            // 
            // hScrollPanel
            // 
            this.hScrollPanel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.hScrollPanel.Controls.Add(this.hScrollBar1);
            this.hScrollPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hScrollPanel.Location = new System.Drawing.Point(0, 216);
            this.hScrollPanel.Name = "hScrollPanel";
            this.hScrollPanel.Size = new System.Drawing.Size(200, 16);
            this.hScrollPanel.TabIndex = 3;
            // 
            // DragDropListBox
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this._drawingPanel);
            this.Controls.Add(this.vScrollBar1);
            this.Controls.Add(this.hScrollPanel);
            this.Name = "DragDropListBox";
            this.Size = new System.Drawing.Size(200, 232);
            this.hScrollPanel.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		public event SelectionChangedHandler SelectionChanged;
		private void selectionChanged()
		{
            if (SelectionChanged != null)
                SelectionChanged();
		}

		public string Type
		{
			get {return _type; }
			set {_type = value; }
		}

		public ArrayList Items
		{
			get {return _items; }
			set {_items = value; }
		}

		/// <summary>
		/// Setting replaces the list and raises SelectionChanged; the indices are not checked
		/// against Items.
		/// </summary>
		public ArrayList SelectedIndices
		{
			get {return _selectedIndices; }
			set {_selectedIndices = value; selectionChanged(); }
		}

		/// <summary>
		/// Builds the drag payload: each selected item paired with this control, in the order of
		/// _selectedIndices, so Drop can find the source.
		/// </summary>
		public ArrayList SelectedObjects
		{
			get 
			{
				ArrayList objs = new ArrayList();
				for(int nIndex = 0; nIndex < _selectedIndices.Count; ++nIndex)
					objs.Add(new SelectedObject(_items[(int)_selectedIndices[nIndex]], this));
				return objs;
			}
		}

		public bool IsItemSelected(int index)
		{
			foreach(int nVal in _selectedIndices)
			{
				if (nVal == index)
					return true;
			}
			return false;
		}

		#region Event Handlers
		private void vScrollBar1_ValueChanged(object sender, System.EventArgs e)
		{
			_originY = vScrollBar1.Value;
			_drawingPanel.Invalidate();
		}

		private void hScrollBar1_ValueChanged(object sender, System.EventArgs e)
		{
			_originX = hScrollBar1.Value;
			_drawingPanel.Invalidate();
		}

        private void _drawingPanel_Paint(object sender, PaintEventArgs e)
		{
            using (Brush b = new SolidBrush(_drawingPanel.BackColor))
            {
                e.Graphics.FillRectangle(b, 0, 0, this.Width, this.Height);
            }

            Matrix transform = e.Graphics.Transform;
            // Shifts drawing up and left by the scroll origin; the saved transform is put back at
            // the end of Paint.
            e.Graphics.Transform = new Matrix(1, 0, 0, 1, -_originX, -_originY);
            int nYPos = 0;
            Graphics g = e.Graphics;
            using (Brush b = new SolidBrush(this.ForeColor))
            {
                for (int nIndex = 0; nIndex < _items.Count; ++nIndex)
                {
                    if (_items[nIndex] != null)
                    {
                        RectangleF rect = new RectangleF(0, nYPos, this.Width, _rowHeight);
                        if (!IsItemSelected(nIndex))
                        {
                            g.DrawString(_items[nIndex].ToString(), this.Font, b, rect);

                        }
                        else
                        {
                            g.FillRectangle(Brushes.DarkBlue, rect);
                            g.DrawString(_items[nIndex].ToString(), this.Font, Brushes.White, rect);
                        }
                        nYPos += _rowHeight;
                    }
                }
            }

            // Draw the insert line
            if (_dragging)
            {
                using (Pen pen = new Pen(System.Drawing.Brushes.Black, 2.0f))
                {
                    // Rounds to the nearest row boundary: with _rowHeight 14, _originY 0 and
                    // _lasty 20, 20/14 + 0.5 = 1.93 gives 1, so the line is drawn at y 14, between
                    // rows 0 and 1. The result is clamped to Count so the line never goes past the
                    // end.
                    int nInsertPos = (int)((_lasty + _originY) / (float)_rowHeight + 0.5f);
                    if (nInsertPos > _items.Count) nInsertPos = _items.Count;
                    int nYInsert = nInsertPos * _rowHeight;
                    g.DrawLine(pen, 0, nYInsert, this.Width, nYInsert);
                }
            }

            e.Graphics.Transform = transform;
		}

		protected int CalculateMaxWidth()
		{
            Graphics g = Graphics.FromHwnd(_drawingPanel.Handle);
			// Starting at 1 keeps the horizontal maximum positive when the list is empty or holds
			// only null entries.
			int nMaxWidth = 1;
			for(int nIndex = 0; nIndex < _items.Count; ++ nIndex)
			{	
				if (_items[nIndex] != null)
				{
					string str = _items[nIndex].ToString();
					int nWidth = (int)g.MeasureString(str, this.Font).Width;
					if (nWidth > nMaxWidth)
						nMaxWidth = nWidth;
				}
			}
			g.Dispose();
			return nMaxWidth;
		}
		
		public void AdjustScrollBars()
		{
			// Content size becomes Maximum and visible panel size becomes LargeChange. If the list
			// shrank, Value is pulled back: 10 items give Maximum 140, so with a 100-pixel panel a
			// Value above 40 becomes 40, never below 0.
			vScrollBar1.Maximum = _items.Count * _rowHeight;
            vScrollBar1.LargeChange = _drawingPanel.Height;
			hScrollBar1.Maximum = CalculateMaxWidth();

            hScrollBar1.LargeChange = _drawingPanel.Width;

            if (vScrollBar1.Value > vScrollBar1.Maximum - vScrollBar1.LargeChange )
            {
                int value = vScrollBar1.Maximum - vScrollBar1.LargeChange;
                if (value > 0) vScrollBar1.Value = value;
                else vScrollBar1.Value = 0;
            } 

            // The horizontal bar's panel shows only when the widest text is wider than the
            // control.
            hScrollPanel.Visible = hScrollBar1.Maximum > this.Width;
        }
		#endregion

		private void _drawingPanel_Resize(object sender, System.EventArgs e)
		{
            AdjustScrollBars();
		}

		protected class SelectedObject
		{
			public object Data;
			public DragDropListBox Parent;
			public SelectedObject(object data, DragDropListBox parent)
			{
				Data = data;
				Parent = parent;
			}
		}

		/// <summary>
		/// Runs on the source control. Items are removed by value, and the selection is cleared
		/// because its indices no longer match the list.
		/// </summary>
		protected void DataDropped(ArrayList objects)
		{
			foreach(SelectedObject obj in objects) 
				_items.Remove(obj.Data);

			_selectedIndices.Clear();
			_dragging = false;
            AdjustScrollBars();
			this.Invalidate(true);
			selectionChanged();
		}

		public void Drop(ArrayList objects)
		{
			Drop(objects, _items.Count);
		}

		/// <summary>
		/// The source removes the items before this control inserts them, so when both are the same
		/// control rowy must already count the removed rows. The inserted items become the new
		/// selection.
		/// </summary>
		public void Drop(ArrayList objects, int rowy)
		{
			if(objects != null && objects.Count > 0)
			{
				DragDropListBox sourceControl = (objects[0] as SelectedObject).Parent;
				sourceControl.DataDropped(objects);

				_selectedIndices.Clear();
				for(int nIndex = 0; nIndex < objects.Count; ++nIndex)
				{
					_items.Insert(rowy + nIndex, (objects[nIndex] as SelectedObject).Data);
					_selectedIndices.Add(rowy + nIndex);
				}
				AdjustScrollBars();

				_dragging = false;
				_changedSelection = false;
				selectionChanged();
				
				_drawingPanel.Invalidate();
				
				
				if(_dataDropped != null)
					_dataDropped();
			}
		}
		#region Drag event handlers
        private void _drawingPanel_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			ArrayList objects = (ArrayList)e.Data.GetData(typeof(ArrayList));
			Point pt = this.PointToClient(new Point(e.X, e.Y));
			int rowy = pt.Y + _originY;
			// Same rounding as the insert line in Paint, so the drop lands where the line was
			// drawn.
			int nRow = (int)(rowy / (float)_rowHeight + 0.5f);
			if (nRow > _items.Count) nRow = _items.Count;

			DragDropListBox sourceControl = (objects[0] as SelectedObject).Parent;
			// A drop into the same list shifts the row by the number of selected rows above it.
			// With rows 0 and 1 selected and a drop at row 4, nOffset is 2 and nRow becomes 2,
			// which after removal is where old row 4 stood.
			if (sourceControl == this)
			{
				int nOffset = 0;
				foreach (int i in _selectedIndices)
					if (i < nRow) nOffset++;
				nRow -= nOffset;
			}
			Drop(objects, nRow);
		}

        private void _drawingPanel_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			_dragging = false;
			// Accepts only an ArrayList payload whose first element is a SelectedObject from a
			// control of the same Type; anything else sets the effect to None.
			if (e.Data.GetDataPresent(typeof(System.Collections.ArrayList))) 
			{
				ArrayList objects = (ArrayList)e.Data.GetData(typeof(ArrayList));
				if(objects != null && objects.Count > 0)
				{
					SelectedObject obj = objects[0] as SelectedObject;
					if(obj != null)
					{
						DragDropListBox ctrl = obj.Parent;
						if (ctrl.Type == Type)
						{
							_dragging = true;
							_drawingPanel.Invalidate();
						}
					}
				}	
			}
			if (!_dragging)
				e.Effect = DragDropEffects.None;
		}

        private void _drawingPanel_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (_dragging)
                e.Effect = DragDropEffects.Move;
			else
				e.Effect = DragDropEffects.None;
			Point pt = this.PointToClient(new Point(e.X, e.Y));
			// Stores the pointer Y and repaints so the insert line follows the pointer.
			_lasty = pt.Y;
			_drawingPanel.Invalidate();
		}
        #endregion

		private int GetRowIndexForY(int y)
		{
			y += _originY;
			// Clamped to the range 0 to Count - 1, which gives -1 on an empty list; callers check
			// for this.
			int rowIndex = y / (_rowHeight);
			if(rowIndex < 0)
				rowIndex = 0;
			if(rowIndex > _items.Count - 1)
				rowIndex = _items.Count - 1;
			return rowIndex;
		}
		
		#region User input event handlers
		private void _drawingPanel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(_items.Count == 0)
				return;

			_mouseDownPointY = e.Y;
			_mouseDownPointX = e.X;
			int rowIndex = GetRowIndexForY(e.Y);

			// A plain click on an unselected row replaces the selection. On a row that is already
			// selected the selection is kept, so a multi-row drag can start; MouseUp collapses it
			// if no drag follows.
			if((Control.ModifierKeys & Keys.Shift) == 0 && (Control.ModifierKeys & Keys.Control) == 0)
			{
				if(!IsItemSelected(rowIndex))
				{
					_selectedIndices.Clear();
					_selectedIndices.Add(rowIndex);
					_changedSelection = true;
				}
			}
			else if((Control.ModifierKeys & Keys.Control) > 0)
			{
				if(rowIndex >= 0 && rowIndex < _items.Count)
				{
					// Ctrl-click toggles one row and leaves the rest selected.
					if(_selectedIndices.Contains(rowIndex))
						_selectedIndices.Remove(rowIndex);
					else 
						_selectedIndices.Add(rowIndex);
				}
				_changedSelection = true;

				_selectedIndices.Sort();
				
			}
			else if((Control.ModifierKeys & Keys.Shift) > 0)
			{
				if(_selectedIndices.Count == 0)
				{
					_selectedIndices.Add(rowIndex);
					_changedSelection = true;
				}
				else
				{
					// Shift-click fills the range between the first stored index and the clicked
					// row, adding rows but never removing them.
					int firstIndex = (int)_selectedIndices[0];
					if (firstIndex > rowIndex)
					{
						for(int n = rowIndex; n < firstIndex; ++n)
						{
							if(!IsItemSelected(n))
							_selectedIndices.Add(n);
						}
					}
					else
					{
						for(int n = firstIndex + 1; n <= rowIndex; ++n)
						{
							if(!IsItemSelected(n))
								_selectedIndices.Add(n);
						}
					}
					_changedSelection = true;

				}
			}
			selectionChanged();

			_drawingPanel.Invalidate();
			_drawingPanel.Invalidate();

		}
		
		private void _drawingPanel_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				if (Items.Count > 0 && SelectedIndices.Count > 0)
				{
					// A left-button move of more than 1 pixel from the press point starts the
					// drag. DoDragDrop does not return until the drag ends.
					if ((Math.Abs(e.Y - _mouseDownPointY) > 1) || (Math.Abs(e.X - _mouseDownPointX) > 1))
					{
						if(!_dragging)
						{
							_dragging = true;
                            this.DoDragDrop(SelectedObjects, DragDropEffects.Move);
						}
					}
					_lasty = e.Y;
				}
			}
		}

		private void _drawingPanel_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(!_dragging)
			{
				int rowIndex = GetRowIndexForY(e.Y);
				if (rowIndex >= 0 && rowIndex < _items.Count && !_changedSelection 
					&& _selectedIndices.Contains(rowIndex))
				{
					// A click and release on a selected row without dragging deselects it if it
					// was the only selection. Otherwise the selection shrinks to that row.
					if (_selectedIndices.Count == 1)
						_selectedIndices.Clear();
					else
					{
						_selectedIndices.Clear();
						_selectedIndices.Add(rowIndex);
					}
				}

				_selectedIndices.Sort();
				selectionChanged();
			}
			
			_dragging = false;
			_changedSelection = false;
			_drawingPanel.Invalidate();
		}
		#endregion

		private void _drawingPanel_GiveFeedback(object sender, System.Windows.Forms.GiveFeedbackEventArgs e)
		{
			Console.WriteLine(e.Effect);
		}

		private void _drawingPanel_QueryContinueDrag(object sender, System.Windows.Forms.QueryContinueDragEventArgs e)
		{
			Console.WriteLine(e.Action);
			// A cancelled drag resets the drag state and repaints to clear the insert line.
			if (e.Action == DragAction.Cancel)
			{
				_dragging = false;
				_changedSelection = false;
				_drawingPanel.Invalidate();
			}
		}

		private void _drawingPanel_DragLeave(object sender, System.EventArgs e)
		{
			Console.WriteLine("Left");
			// Clears the flag so the insert line goes away when the pointer leaves.
			_dragging = false;
			_drawingPanel.Invalidate();

		}
		[DefaultValue(typeof(Color), "White")]
		public new Color BackColor
		{
			get{return base.BackColor;}
			set{base.BackColor = value;}
		}

        /// <summary>
        /// This class serves to resolve mouse flicker issues.
        /// </summary>
        private class DoubleBufferPanel : Control
        {
            public DoubleBufferPanel()
                : base()
            {
                // Paints only in WM_PAINT, by this code, through a back buffer, so the frequent
                // repaints during a drag do not flicker.
                SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                SetStyle(ControlStyles.UserPaint, true);
                SetStyle(ControlStyles.DoubleBuffer, true);
            }

            protected override bool IsInputKey(Keys keyData)
            {
                // Arrow keys are treated as input keys, so they reach the panel instead of moving
                // focus.
                switch (keyData)
                {
                    case Keys.Up:
                    case Keys.Down:
                    case Keys.Left:
                    case Keys.Right:
                        return true;
                }
                return base.IsInputKey(keyData);
            }
        }
	}
}

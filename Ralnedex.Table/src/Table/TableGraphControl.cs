/*
 * A Windows Forms graph control where the user pans and zooms the axes by dragging or wheeling
 * over the axis margins, and picks plotted points with a rubber-band rectangle or a freehand
 * lasso. OnMouseDown chooses the gesture and sets the drag or drawing flags. OnMouseMove grows the
 * shape or shifts the axis range. OnMouseUp tests the points of each GraphPointSet and sets their
 * highlight. SelectionChanged then sends the GetIndex values of highlighted points to listeners,
 * and the table-observer methods work the other way, applying selections and marks that arrive
 * from an EventDispatcher.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Collections;
using Ralnedex.InterOp.Common;
using Ralnedex.Plotting;

namespace Ralnedex.Table
{
	public class TableGraphControl : BaseGraphControl, ITableEventObserver
	{
        /// <summary>
        /// Set true only while SelectionChanged is raising its events, so code reached from those
        /// handlers can tell it is inside that callback; being static, the flag is shared by every
        /// instance.
        /// </summary>
        public static bool IN_CALLBACK = false;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Boxed Point screen coordinates of the lasso, cleared when a lasso starts, extended on
		/// every mouse move, drawn by DrawForeground and turned into a polygon by OnMouseUp.
		/// </summary>
		private ArrayList pointsList_ = new ArrayList();

		public TableGraphControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// True from a left press in RECTANGLE mode until mouse up or the pointer leaving the
		/// control.
		/// </summary>
		bool drawingRect_ = false;

		bool drawingRegion_ = false;

		public delegate void SelectedPointsChangedHandler(TableGraphControl graph);

		public event SelectedPointsChangedHandler SelectedPointsChanged;

	    public static string k1 = "";
	    public static string k2 = "";

        /// <summary>
        /// Takes the first manifest resource whose full name contains resourceName anywhere, so a
        /// short name can match a longer resource name; throws MissingManifestResourceException
        /// when no stream is returned.
        /// </summary>
        public static System.Drawing.Bitmap LoadBitmapResource(System.Type assemblyType, string resourceName)
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetAssembly(assemblyType);
            string resourceNamespace = "";
            System.String[] resources = assembly.GetManifestResourceNames();
            foreach (string s in resources)
            {
                if (s != null && s.IndexOf(resourceName) >= 0)
                {
                    resourceNamespace = s;
                    break;
                }
            }
            System.IO.Stream stm = assembly.GetManifestResourceStream(resourceNamespace);
            if (stm == null)
                throw new System.Resources.MissingManifestResourceException(String.Format("Cannot locate icon resource \"{0}\"", resourceName));
            return new System.Drawing.Bitmap(stm);
        }

		protected override void OnMouseDown(MouseEventArgs args)
		{
            // Presses outside the client area are ignored entirely, including the base handler.
            if (!new Rectangle(0, 0, Width, Height).Contains(args.X, args.Y))
                return;
			Select();
			Focus();
			// A press left of the x-axis origin pixel starts a Y-axis pan, and a press below the
			// y-minimum pixel starts an X-axis pan; these return before the base handler sees the
			// press.
			if (args.Button == MouseButtons.Left)
			{
				// check for dragging
				if (args.X < XToPixel(properties.MinX))
					_draggingY = true;
				else if (args.Y > Y2Pixel(properties.MinY))
					_draggingX = true;
				if (_draggingY || _draggingX)
				{
					_dragXpos = args.X;
					_dragYpos = args.Y;
					Cursor = Cursors.Hand;
					return;
				}
				else
				{
                    // Zoom mode or a held Shift skips both selection gestures and leaves the press
                    // to the base handler.
                    if (!(CurrentMode == MouseMode.ZOOM || (ModifierKeys & Keys.Shift) > 0))
                    {
                        // Lasso presses return early, so the base handler never sees them.
                        if (CurrentMode == MouseMode.SELECT || (ModifierKeys & Keys.Z) > 0)
                        {
                            drawingRegion_ = true;
                            pointsList_.Clear();
                            pointsList_.Add(new Point(args.X, args.Y));
                            return;
                        }
                        else
                        {
                            // A rectangle starts only with no modifier or Ctrl alone; Ctrl later
                            // adds to the existing highlights instead of replacing them.
                            if (CurrentMode == MouseMode.RECTANGLE && (ModifierKeys == Keys.None || ModifierKeys == Keys.Control))  //start drawing rectangle
                            {
                                drawingRect_ = true;
                                drawRectangle_ = new Rectangle(args.X, args.Y, 0, 0);
                            }
                        }
                    }
				}
			}
			// Reached for rectangle starts, non-left buttons, zoom mode and any press that started
			// no gesture.
			base.OnMouseDown(args);
		}

        private static Bitmap _ralnedexLogo = null;

		/// <summary>
		/// Zooms about the point under the cursor: each end of the range moves toward the centre by
		/// dividing its distance by 1.5, or by 1/1.5 when scrolling down. With MinY=0, MaxY=30 and
		/// the cursor at 15, scrolling up gives MinY = 15 - 15/1.5 = 5 and MaxY = 15 + 15/1.5 = 25.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			float centerX = PixelToX(e.X);
			float centerY = PixelToY(e.Y);

            const float zoomLevels = 1.5f;
            float zoomLevel = zoomLevels;
			if (e.Delta < 0)
			{
                zoomLevel = 1 / zoomLevel;
			}

			// Over the Y-axis margin only the Y range changes; below the plot only the X range
			// changes.
			if (e.X < XToPixel(properties.MinX) && e.X > 0)
			{
				MinY = (float)(centerY - (centerY - MinY)/zoomLevel);
				MaxY = (float)(centerY + (MaxY - centerY)/zoomLevel);
				axesChanged();
				recalculateAxes();
                recalculateObjects();
				Invalidate();
			}
			else if (e.Y > Y2Pixel(properties.MinY) && e.Y < Height)
			{
                // On a log X axis the same arithmetic runs on log10 values: MinX=1, MaxX=1000 and
                // a centre of 10 give logs 0, 3 and 1, so the new limits are 10^(1 - 1/1.5) ≈ 2.15
                // and 10^(1 + 2/1.5) ≈ 215.4.
                if (XLogScale)
                {
                    float minx = Convert.ToSingle(Math.Log10(MinX));
                    float maxx = Convert.ToSingle(Math.Log10(MaxX));
                    float cenx = Convert.ToSingle(Math.Log10(centerX));
                    MinX = Convert.ToSingle(Math.Pow(10, cenx - (cenx - minx)/zoomLevel));
                    MaxX = Convert.ToSingle(Math.Pow(10, cenx + (maxx - cenx)/zoomLevel));
                } else {
                    MinX = (float)(centerX - (centerX - MinX)/zoomLevel);
                    MaxX = (float)(centerX + (MaxX - centerX)/zoomLevel);
                }
				axesChanged();
				recalculateAxes();
                recalculateObjects();
				Invalidate();
			}
            else if (e.X > 0 && e.X < Width && e.Y > 0 && e.Y < Height)
            {
                base.OnMouseWheel(e);
            }
			Focus();
		}

		/// <summary>
		/// Loads the logo once into a static field shared by all instances, swaps in cliprect as
		/// the clip, and tiles the logo from (30, 25) every 200 px across and 180 px down, shifting
		/// a row right by 100 px when its y is odd. The caller's clip is put back afterwards, so
		/// later drawing is not limited to cliprect.
		/// </summary>
		public static void DrawWatermark(System.Drawing.Graphics g, Rectangle cliprect)
		{
		    if (_ralnedexLogo == null)
                _ralnedexLogo = LoadBitmapResource(typeof (TableGraphControl), "RalnedexLogo.png");
		    RectangleF rect = g.VisibleClipBounds;
            int width = 30;
			int height = 25;
            int xSpacing = 200;
            int ySpacing = 180;

            Region restoreRegion = g.Clip;
            
            // SetClip affects the region of the Graphics object starting from scratch
            g.SetClip(cliprect, CombineMode.Replace);                

            //Use clip rectangle coordinates to draw the image
            for (int x = width; x < cliprect.Right; x += xSpacing)
            {
                for (int y = height; y < cliprect.Bottom; y += ySpacing)
                {
                    g.DrawImage(_ralnedexLogo, x + (y % 2 == 1 ? xSpacing / 2 : 0), y, _ralnedexLogo.Width, _ralnedexLogo.Height);
                }
            }
            
            g.SetClip(restoreRegion, CombineMode.Replace);                
		}

		/// <summary>
		/// Removes every highlight and then runs SelectionChanged, so listeners receive an empty
		/// selection.
		/// </summary>
		protected void ClearSelectedPoints()
		{
			for (int i=0; i < properties.GraphObjects.Count; i++)
			{
				GraphPointSet objSet = properties.GraphObjects[i] as GraphPointSet;
				if (objSet != null)
				{
					Ralnedex.Plotting.GraphPoint[] points = objSet.Data;
					for (int j = 0; j < points.Length; j++)
					{
						objSet.highlight(j, false);
					}
				}
			}
			SelectionChanged();
			Invalidate();
		}

		/// <summary>
		/// Works on a clone because Intersect changes the region in place and the caller reuses one
		/// lasso region for every point. A half-pixel square at the point is intersected with it,
		/// and a non-empty result means the point lies inside.
		/// </summary>
		private static bool ptInsideRegion(Graphics g, Region reg, float x, float y)
		{
			Region r2 = reg.Clone();
			r2.Intersect(new RectangleF(x, y, 0.5f, 0.5f));
			return !r2.IsEmpty(g);
		}

        protected override void OnMouseUp(MouseEventArgs args)
        {
            // Any axis pan ends on release, whatever gesture was active.
            _draggingX = _draggingY = false;
            if (drawingRect_)
            {
                drawingRect_ = false;

                // convert drag-rectangle to regular rectangle with positive width/height
                float top = drawRectangle_.Top;
                float left = drawRectangle_.Left;
                float right = drawRectangle_.Right;
                float bottom = drawRectangle_.Bottom;
                // Normalises a drag made up or left: a drag from (100,80) to (40,20) has Top 80,
                // Bottom 20, Left 100 and Right 40, which become top 20, bottom 80, left 40 and
                // right 100.
                if (top > bottom)
                {
                    float temp = top;
                    top = bottom;
                    bottom = temp;
                }
                if (right < left)
                {
                    float temp = right;
                    right = left;
                    left = temp;
                }

                // check each point in each GraphPointSet for selection by rectangle
                for (int i = 0; i < properties.GraphObjects.Count; i++)
                {
                    GraphPointSet objSet = properties.GraphObjects[i] as GraphPointSet;
                    if (objSet != null)
                    {
                        // ScreenPoints are already in pixels, so they are compared directly with
                        // the rectangle, edges included; the lasso below instead converts Data
                        // values with XToPixel and Y2Pixel.
                        PointF[] points = objSet.ScreenPoints;
                        for (int j = 0; j < points.Length; j++)
                        {
                            float x = points[j].X;
                            float y = points[j].Y;
                            if (x >= left && x <= right && y >= top && y <= bottom)
                            {
                                objSet.highlight(j, true);
                            }
                            else if ((ModifierKeys & Keys.Control) == 0)
                            {
                                objSet.highlight(j, false);
                            }
                        }

                        drawingRect_ = false;
                    }
                }
                SelectionChanged();
                Invalidate();
            }
            else if (drawingRegion_)
            {
                drawingRegion_ = false;

                // A lasso of fewer than 10 recorded moves without Ctrl counts as a plain click: it
                // clears every highlight and returns without invalidating and without calling the
                // base handler.
                if (pointsList_.Count < 10 && !drawingRect_ && (ModifierKeys & Keys.Control) == 0)
                {   // Pen-tool: no drawn region, clear selection
                    for (int i = 0; i < properties.GraphObjects.Count; i++)
                    {
                        GraphPointSet objSet = properties.GraphObjects[i] as GraphPointSet;
                        if (objSet != null)
                        {
                            Ralnedex.Plotting.GraphPoint[] points = objSet.Data;
                            for (int j = 0; j < points.Length; j++)
                            {
                                objSet.highlight(j, false);
                            }
                        }
                    }
                    SelectionChanged();
                    return;
                }
                drawingRect_ = false;

                // A lasso of fewer than three points encloses nothing, so the selection stays as it is.
                if (pointsList_.Count < 3)
                {
                    Invalidate();
                    return;
                }

                // create a g.path out of our list of points
                PointF[] plist = new PointF[pointsList_.Count];
                for (int i = 0; i < pointsList_.Count; i++)
                {
                    Point p = (Point) pointsList_[i];
                    plist[i] = new PointF((float) p.X, (float) p.Y);
                }
                // Winding fill makes every area enclosed by a self-crossing lasso count as inside.
                GraphicsPath path1 = new GraphicsPath(FillMode.Winding);
                path1.AddPolygon(plist);
                // create a region out of the g.path
                Region l_start = new Region(path1);

                // A Graphics is needed only because Region.IsEmpty takes one; the finally block
                // disposes it even if a highlight call throws.
                Graphics g = CreateGraphics();
                try
                {
                    // check each point in each GraphPointSet for selection by region
                    for (int i = 0; i < properties.GraphObjects.Count; i++)
                    {
                        GraphPointSet objSet = properties.GraphObjects[i] as GraphPointSet;
                        if (objSet != null)
                        {
                            GraphPoint[] points = objSet.Data;
                            for (int j = 0; j < points.Length; j++)
                            {
                                if (ptInsideRegion(g, l_start, XToPixel(points[j].X), Y2Pixel(points[j].Y)))
                                {
                                    objSet.highlight(j, true);
                                }
                                else if ((ModifierKeys & Keys.Control) == 0)
                                {
                                    objSet.highlight(j, false);
                                }
                            }
                        }
                    }
                    SelectionChanged();
                }
                finally
                {
                    if (g != null) ((IDisposable) g).Dispose();
                }
                Invalidate();
            }
            // The early returns above skip the base handler.
            base.OnMouseUp(args);
        }

		/// <summary>
		/// Collects GetIndex values of highlighted points from every set into a Hashtable keyed by
		/// value, so an index reached from two sets is sent once. The array follows Hashtable
		/// enumeration order, not point order. SelectedPointsChanged is raised whether or not
		/// SelectionEvent has subscribers.
		/// </summary>
		private void SelectionChanged()
		{
		    IN_CALLBACK = true;
			if (SelectionEvent != null)
			{
				Hashtable inds = new Hashtable();
				for (int i = 0; i < properties.GraphObjects.Count; i++)
				{
					GraphPointSet objSet = properties.GraphObjects[i] as GraphPointSet;
					if (objSet != null)
					{
						Ralnedex.Plotting.GraphPoint[] points = objSet.Data;
						// Each set's reverse lookup is rebuilt before GetIndex is read, as the
						// other index-reading methods here also do.
						objSet.createReverseLookup();
						for (int j = 0; j < points.Length; j++)
						{
							if (objSet.isHighlighted(j))
							{
								int ind = objSet.GetIndex(j);
								if (!inds.ContainsKey(ind))
									inds.Add(ind, ind);
							}
						}
					}
				}
				int[] tmp = new int[inds.Count];
				int cnt = 0;
				foreach (int val in inds.Values)
					tmp[cnt++] = val;

				SelectionEvent(this, tmp);
			}
			if (SelectedPointsChanged != null) SelectedPointsChanged(this);
            IN_CALLBACK = false;
		}

		/// <summary>
		/// Leaving the control abandons an unfinished lasso or rectangle without changing the
		/// selection; the pan flags are not reset here.
		/// </summary>
		protected override void OnMouseLeave(EventArgs args)
		{
			if (drawingRegion_)
			{
				drawingRegion_ = false;
				Invalidate();
			}
			if (drawingRect_)
			{
				drawingRect_ = false;
				Invalidate();
			}
			base.OnMouseLeave(args);
		}

		protected override void OnMouseMove(MouseEventArgs args)
		{
			// Every move adds a point, so a long lasso holds one entry per mouse event.
			if (drawingRegion_)
			{
				pointsList_.Add(new Point(args.X, args.Y));
				Invalidate();
				return;
			}
			else if (drawingRect_)
			{
				// Width and height go negative when the pointer moves above or left of the start;
				// OnMouseUp and DrawForeground both normalise them.
				drawRectangle_.Width = args.X - drawRectangle_.Left;
				drawRectangle_.Height = args.Y - drawRectangle_.Top;
				Invalidate();
				return;
			}
			else
			{
				// With no pan in progress, the cursor shows which axis a press would pan, and
				// these margin moves return before the base handler.
				if (!_draggingY && !_draggingX)
				{
					if (args.X < XToPixel(properties.MinX))
					{
						Cursor = Cursors.HSplit;
						return;
					}
					else if (args.Y > Y2Pixel(properties.MinY))
					{
						Cursor = Cursors.VSplit;
						return;
					}
					else
						Cursor = Cursors.Default;
				}
			}

			if (args.Button == MouseButtons.Left)
			{
				if (_draggingX)
				{
					// The pixel delta is turned into axis units with pxlPerX_; with pxlPerX_ = 10,
					// a 20 px move shifts MinX and MaxX down by 2, keeping the span. On a log axis
					// both limits are divided by 10^delta, keeping their ratio.
					float pixelChange = args.X - _dragXpos;
					pixelChange /= pxlPerX_;
                    if (XLogScale)
                    {
                        MinX /= Convert.ToSingle(Math.Pow(10, pixelChange));
                        MaxX /= Convert.ToSingle(Math.Pow(10, pixelChange));
                    } else {
                        MinX -= pixelChange;
                        MaxX -= pixelChange;
                    }
					// The reference point moves with every event, so each step applies only the
					// movement since the last one.
					_dragXpos = args.X;
					axesChanged();
					recalculateAxes();
                    recalculateObjects();
					Invalidate();
					return;
				}
				else if (_draggingY)
				{
					// Both Y limits move by the same amount, so the span stays fixed while
					// panning.
					float pixelChange = args.Y - _dragYpos;
					pixelChange /= pxlPerY_;
					MinY += pixelChange;
					MaxY += pixelChange;
					_dragYpos = args.Y;
					axesChanged();
					recalculateAxes();
                    recalculateObjects();
					Invalidate();
					return;
				}
			}
			base.OnMouseMove(args);
		}

		public delegate void DrawBackgroundHandler(Graphics g);

		public event DrawBackgroundHandler DrawBackgroundEvent;

		public delegate void CalculateEventHandler();
		public event CalculateEventHandler CalculateEvent;
		
		/// <summary>
		/// When set, the next DrawBackground raises CalculateEvent once; the flag is cleared even
		/// if no handler is attached.
		/// </summary>
		public bool NeedsRecalculate;

		protected override void DrawBackground(Graphics g)
		{
			if (NeedsRecalculate && CalculateEvent != null)
				CalculateEvent();

			NeedsRecalculate = false;

			// HighSpeed smoothing is set before the base background draws; DrawBackgroundEvent
			// then paints on top with the same Graphics.
			g.SmoothingMode = SmoothingMode.HighSpeed;
			base.DrawBackground (g);
			if (DrawBackgroundEvent != null)
				DrawBackgroundEvent(g);
		}

		protected override void DrawForeground(Graphics g)
		{
			if (drawingRegion_)
			{
				// The lasso is drawn as an open polyline of consecutive points; the closing edge
				// appears only in the polygon built on mouse up.
				for (int i = 0; i < pointsList_.Count - 1; i++)
				{
					Point p1 = (Point) pointsList_[i];
					Point p2 = (Point) pointsList_[i+1];
					g.DrawLine(Pens.Black, p1, p2);
				}
			}
			if (drawingRect_)
			{
				Rectangle region = drawRectangle_;

				// Check and repair rectangle to render nicely
			    if (drawRectangle_.Width < 0)
			    {
			        region.Width = region.Width*-1;
			        region.X = region.X - region.Width;
			    }
			    if (drawRectangle_.Height < 0)
			    {
			        region.Height = region.Height*-1;
			        region.Y = region.Y - region.Height;
			    }
			    g.DrawRectangle(Pens.Black, region);
			}
		}

		#region ITableEventOberserver Support

		/// <summary>
		/// Does nothing when MarkEvent has no subscribers. It works on a copy of MarkedRows, writes
		/// markName against the GetIndex value of each highlighted point, raises MarkEvent with the
		/// copy and the mark list, then clears the selection, which raises SelectionChanged with no
		/// points.
		/// </summary>
		public void MarkEventHappened(RowMarking theMarkings, string markName)
		{
			if ( MarkEvent != null )
			{
				Hashtable marked = new Hashtable();

                Hashtable tmp = theMarkings.MarkedRows.Clone() as Hashtable;

                for (int i = 0; i < properties.GraphObjects.Count; i++)
                {
                    GraphPointSet objSet = properties.GraphObjects[i] as GraphPointSet;
                    if (objSet != null)
                    {
                        GraphPoint[] points = objSet.Data;
                        objSet.createReverseLookup();
                        for (int j = 0; j < points.Length; j++)
                        {
                            if (objSet.isHighlighted(j))
                            {
                                int ind = objSet.GetIndex(j);
                                if (!marked.ContainsKey(ind))
                                    marked.Add(ind, ind);
                            }
                        }
                    }
                }

                // With an empty mark name the copy is passed on unchanged.
                if (markName.Length > 0) {
					foreach(int val in marked.Values)
						tmp[val] = markName;		// rows set to the mark name...
				}


				MarkEvent(this, tmp, theMarkings.ListOfMarks);
				ClearSelectedPoints();
				Invalidate();
			}
		}

		/*
		 * Mark Colors Changed
		 */
		public event MarkColorsChangedHandler MarkEvent;

		/// <summary>
		/// Neither argument is read; the method only asks the container and the control to repaint.
		/// </summary>
		public void MarkColorsChanged(ITableEventObserver orignator, Hashtable markedRows, Hashtable markColors)
		{
			if (TheFormContainer != null)
				TheFormContainer.Redraw();

			Invalidate();
		}
		
		/*
		 * Row Order Events
		 */
		public event RowOrderChangedHandler RowOrderEvent;

		/*
		 * Selection State Events
		 */
		public event SelectionStateChangedHandler SelectionEvent;

		/// <summary>
		/// Row order is not applied to the points; only the container is asked to redraw.
		/// </summary>
		public void RowOrderChanged(ITableEventObserver orignator, int[] newRowOrder)
		{
			if (TheFormContainer != null)
				TheFormContainer.Redraw();
		}

		public void ColumnOrderChanged(ITableEventObserver orignator, int[] newColumnOrder)
		{
		}
	
		// observer implementation - update selections with new selection array
		public void SelectionStateChanged(ITableEventObserver orignator, int[] selectedRowIndices)
		{
			// update highlight status of all points
			for (int i = 0; i < properties.GraphObjects.Count; i++)
			{
				GraphPointSet objSet = properties.GraphObjects[i] as GraphPointSet;
				if (objSet != null)
				{
					// Highlights are applied by row index through the reverse lookup, so it is
					// rebuilt first. Only SelectedPointsChanged is raised, not SelectionEvent, so
					// an incoming selection is not sent back to the dispatcher.
					objSet.createReverseLookup();
					// clear all
					for (int j = 0; j < objSet.points.Count; j++)
						objSet.highlight(j, false);
					// go through array
					foreach(int ind in selectedRowIndices)
					{
						objSet.highlightIndexWithLookup(ind, true);
					}
				}
			}

			if (SelectedPointsChanged != null)
			{
				SelectedPointsChanged(this);
			}

			Invalidate();
		}

		public event ColumnOrderChangedHandler ColOrderEvent;

		public void ObserverAddedToDispatcher(object dispatcher)
		{
			// A dispatcher of any other type leaves evDispatcher null.
			evDispatcher = dispatcher as EventDispatcher;
		}

		EventDispatcher evDispatcher;

		public EventDispatcher Dispatcher
		{
			get { return evDispatcher; }
		}

		public void ObserverRemovedFromDispatcher(object dispatcher)
		{
			evDispatcher = null;
		}

		#endregion
		#region "GraphControlContainer Support"

		/// <summary>
		/// Lets the hosting form repaint when marks or row order change.
		/// </summary>
		public interface IGraphControlContainer
		{
			void Redraw();
		}

		private IGraphControlContainer _container;

		public IGraphControlContainer TheFormContainer
		{
			set {_container = value;}
			get {return _container;}
		}

		#endregion
        #region "JPG output"
        /// <summary>
        /// Renders only DrawBackground, not the lasso or rectangle overlay, into a bitmap the size
        /// of the control and saves it as JPEG. This can also raise CalculateEvent when
        /// NeedsRecalculate is set. Any exception is written to the console and swallowed, so the
        /// caller gets no failure signal.
        /// </summary>
        public void SaveJPGNew(string filepath)
        {
            try
            {
                Bitmap bmp = new Bitmap(Width, Height);
                Graphics g = Graphics.FromImage(bmp);
                DrawBackground (g);
                bmp.Save(filepath, ImageFormat.Jpeg);
                g.Dispose();
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Failed to save jpg.\n" + e.Message + "\n" + e.StackTrace);
            }
        }
        #endregion
    }
}

/*
 * Hosts a SimplePlot in a WPF control and turns mouse, wheel and keyboard input into changes of
 * its visible data range. OnRender hands all drawing to the plot. Pans and zooms all adjust MinX,
 * MaxX, MinY or MaxY, then call RecalculateAxes, then RecalculateObjects, then InvalidateVisual so
 * OnRender runs again. Presses in the axis margins drag or zoom one axis directly. Other presses
 * and moves go through the Orig methods, which offer them to each graph object first and then pan
 * or zoom according to CurrentMode.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ralnedex.InterOp.UI.WPF
{
    public class SimplePlotControl : UserControl
    {
        #region Enums

        /// <summary>
        /// Decides what a plain left press does: Arrow starts a rectangle, Pan starts panning, Zoom
        /// zooms in at the pointer, and Lasso starts a free-form region.
        /// </summary>
        public enum MouseMode
        {
            Arrow,
            Pan,
            Zoom,
            Lasso
        }

        #endregion

        #region Constants

        /// <summary>
        /// Zoom-in factor used by Zoom. Callers pass it with a sign, and only the sign chooses
        /// between zooming in by this value and zooming out by 0.8.
        /// </summary>
        private const float MouseWheelZoomFactor = 1.25f;

        #endregion

        #region Members

        private readonly Cursor _defaultCursor = Cursors.Arrow;
        private readonly Cursor _lassoCursor = Cursors.Cross;
        private readonly SimplePlot _simplePlot;
        /// <summary>
        /// Lasso vertices in control pixel coordinates. The list is restarted on each lasso press
        /// and extended on every move while the lasso is active.
        /// </summary>
        private readonly ArrayList _pointsList = new ArrayList();

        private readonly Cursor _dragCursor;
        private readonly Cursor _zoomCursor;
        private readonly Cursor _zoomOutCursor;

        internal Cursor AllArrowsCursor;
        protected bool DraggingX;
        protected bool DraggingY;
        /// <summary>
        /// Pointer position at the last axis-drag step. Each move shifts the axis by the pixels
        /// moved since then and then stores the new position.
        /// </summary>
        protected int DragXpos;
        protected int DragYpos;

        private readonly ToolTip _toolTip = new ToolTip();
        private readonly ContextMenu _contextMenu = new ContextMenu();

        /// <summary>
        /// Pan anchor in pixels, reset after each pan step so the deltas stay incremental.
        /// </summary>
        private int _dragX;
        private int _dragY;
        private bool _drawingRect;
        private bool _drawingRegion;

        private Rect _drawRectangle;
        private Point _drawStart;

        private MouseMode _currentMode = MouseMode.Pan;
        private bool _showToolTip;

        public bool ShowTooltip
        {
            get { return _showToolTip; }
            set { _showToolTip = value; }
        }

        #endregion

        #region Constructors

        public SimplePlotControl()
        {
            // ActualWidth and ActualHeight are still zero before layout, so the plot starts at 0
            // by 0 and gets its real size from OnSizeChanged.
            _simplePlot = new SimplePlot((int)ActualWidth, (int)ActualHeight);
            
            // Passing true moves each cursor's hotspot to the centre of its image.
            _dragCursor = LoadCursor("HandCursor.cur", true);
            _zoomCursor = LoadCursor("ZoomInCursor.cur", true);
            _zoomOutCursor = LoadCursor("ZoomOutCursor.cur", true);

            _simplePlot.LabelTypeface = new Typeface("Arial");
            _simplePlot.LabelTypefaceSize = 12;

            _simplePlot.TitleTypeface = new Typeface("Arial");
            _simplePlot.TitleTypefaceSize = 12;

            _simplePlot.AxesTypeface = new Typeface("Arial");
            _simplePlot.AxesTypefaceSize = 11;

            _simplePlot.CaptionTypeface = new Typeface("Arial");
            _simplePlot.CaptionTypefaceSize = 11;

            _simplePlot.ForeColor = Color.FromRgb(68, 68, 68);

            SizeChanged += OnSizeChanged;

            var autoAxesScattMenuItem = new MenuItem { Header = "Auto-Scale Axes" };
            autoAxesScattMenuItem.Click += autoScaleAxesToolStripMenuItem_Click;

            var copyToClipboardMenuItem = new MenuItem { Header = "Copy To Clipboard" };
            copyToClipboardMenuItem.Click += copyToClipboardToolStripMenuItem_Click;

            _contextMenu.Items.Add(autoAxesScattMenuItem);
            _contextMenu.Items.Add(copyToClipboardMenuItem);

            ContextMenu = _contextMenu;
        }

        /// <summary>
        /// Builds a cursor from the first embedded resource in this assembly whose name contains
        /// name, and throws when no stream is found. The bytes are copied into a writable
        /// MemoryStream so the hotspot can be patched after the resource stream is closed.
        /// </summary>
        protected static Cursor LoadCursor(string name, bool center)
        {
            var asm = Assembly.GetAssembly(typeof(SimplePlotControl));
            var resources = asm.GetManifestResourceNames();
            var resourceName = "";

            for (int i = 0; i < resources.Length; i++)
            {
                if (resources[i].IndexOf(name) >= 0)
                {
                    resourceName = resources[i];
                    break;
                }
            }

            MemoryStream memory;
            using (var ms = asm.GetManifestResourceStream(resourceName))
            {
                if (ms == null) throw new Exception(string.Format("Cannot locate image resource \"{0}\"",name));
                var bytes = new byte[ms.Length];
                ms.Read(bytes, 0, (int)ms.Length);
                memory = new MemoryStream(bytes);
            }

            // In the .cur layout, the first image entry holds width and height bytes at offsets 6
            // and 7, then two bytes the code skips, then the 16-bit hotspot X and Y at offsets 10
            // and 12. A 32 by 32 cursor gets the hotspot (16, 16). Only the first two bytes of
            // each converted value are written; on little-endian machines these are the low-order
            // bytes.
            if (center)
            {
                memory.Seek(6, SeekOrigin.Begin);
                int width = memory.ReadByte();
                int height = memory.ReadByte();
                memory.Seek(2, SeekOrigin.Current);
                memory.Write(BitConverter.GetBytes((UInt16)width / 2), 0, 2);
                memory.Write(BitConverter.GetBytes((UInt16)height / 2), 0, 2);
                // Rewinds so the Cursor constructor reads the file from its header.
                memory.Seek(0, SeekOrigin.Begin);
            }
            return new Cursor(memory);
        }

        #endregion

        #region Event Overrides

        protected void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the plot's pixel mapping in step with the control's rendered size before
            // repainting.
            _simplePlot.SetSize((int)ActualWidth, (int)ActualHeight);
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            _simplePlot.DrawToDrawingContext(drawingContext);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Only swaps between the control's own mode cursors. While an axis cursor such as
            // ScrollNS or Hand is showing, key presses leave it alone.
            if (Cursor == _defaultCursor ||
                Cursor == _dragCursor ||
                Cursor == _zoomCursor ||
                Cursor == _zoomOutCursor ||
                Cursor == _lassoCursor)
            {
                // In Zoom mode, Ctrl previews zooming out and Shift previews panning. In other
                // modes, Z previews the lasso and Shift previews panning, matching what a left
                // press would then do.
                if (CurrentMode == MouseMode.Zoom)
                {
                    if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
                    {
                        Cursor = _zoomOutCursor;
                    }
                    else if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                    {
                        Cursor = _dragCursor;
                    }
                }
                else if (e.Key == Key.Z)
                {
                    Cursor = _lassoCursor;
                }
                else if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
                {
                    Cursor = _dragCursor;
                }
            }
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Releasing any key returns to the mode's cursor, even while another modifier is still
            // held.
            Cursor = CurrentCursor();
            base.OnKeyUp(e);
        }

        protected override void OnMouseDown(MouseButtonEventArgs args)
        {
            var point = args.GetPosition(this);
            var rect = new Rect(0,
                    0,
                    ActualWidth,
                    ActualHeight);

            if (!rect.Contains(point.X, point.Y))
            {
                return;
            }

            // Takes keyboard focus so OnKeyDown receives the modifier and Z keys that change
            // cursors.
            Focus();

            if (args.LeftButton == MouseButtonState.Pressed)
            {
                // The area left of MinX's pixel is the Y-axis margin, and the area below MinY's
                // pixel is the X-axis margin. A press there starts a one-axis drag and returns
                // before graph objects or panning see it.
                if (point.X < _simplePlot.X2Pxl(_simplePlot.MinX))
                {
                    DraggingY = true;
                }
                else if (point.Y > _simplePlot.Y2Pxl(_simplePlot.MinY))
                {
                    DraggingX = true;
                }

                if (DraggingY || DraggingX)
                {
                    DragXpos = (int)point.X;
                    DragYpos = (int)point.Y;
                    Cursor = Cursors.Hand;
                    return;
                }

                // A lasso starts in Lasso mode, or in any mode except Zoom while Z is held. It
                // does not start when the modifiers are exactly Shift, which stays reserved for
                // panning.
                if (CurrentMode != MouseMode.Zoom && Keyboard.Modifiers != ModifierKeys.Shift)
                {
                    if (CurrentMode == MouseMode.Lasso || Keyboard.IsKeyDown(Key.Z))
                    {
                        _drawingRegion = true;
                        _pointsList.Clear();
                        _pointsList.Add(new Point(point.X, point.Y));
                        return;
                    }
                }

                // A rectangle starts in Arrow mode with no modifier or with Ctrl alone. Unlike the
                // lasso it does not return, so graph objects still receive the press.
                if (CurrentMode == MouseMode.Arrow
                    && (Keyboard.Modifiers == 0 || Keyboard.Modifiers == ModifierKeys.Control))
                {
                    _drawingRect = true;
                    _drawStart = point;
                    _drawRectangle = new Rect(point.X,
                        point.Y,
                        0,
                        0);
                }
            }
            OrigMouseDown(args);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            Cursor = CurrentCursor();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseUp(MouseButtonEventArgs args)
        {
            // Any button release ends every axis drag, rectangle and lasso.
            DraggingX = DraggingY = false;
            _drawingRegion = _drawingRect = false;
            OrigMouseUp(args);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // No mouse capture is taken, so the release can happen outside the control. An
            // unfinished lasso or rectangle is therefore dropped here and the control repaints.
            if (_drawingRegion)
            {
                _drawingRegion = false;
                InvalidateVisual();
            }
            if (_drawingRect)
            {
                _drawingRect = false;
                InvalidateVisual();
            }
            base.OnMouseLeave(e);
        }

        protected override void OnMouseMove(MouseEventArgs args)
        {
            var point = args.GetPosition(this);
            // While a lasso is active, every move adds a vertex and repaints, skipping cursor
            // updates and graph-object handling.
            if (_drawingRegion)
            {
                _pointsList.Add(new Point(point.X, point.Y));
                InvalidateVisual();
                return;
            }

            if (_drawingRect)
            {
                // Rect(Point, Point) normalises the corners, so dragging up or left still gives a
                // positive width and height.
                _drawRectangle = new Rect(_drawStart, point);
                InvalidateVisual();
                return;
            }

            // Gives hover feedback over the axis margins: ScrollNS for the Y margin and ScrollWE
            // for the X margin. The default cursor set here is normally replaced later in
            // OrigMouseMove.
            if (!DraggingX && !DraggingY)
            {
                if (point.X < _simplePlot.X2Pxl(_simplePlot.MinX))
                {
                    Cursor = Cursors.ScrollNS;
                    return;
                }
                if (point.Y > _simplePlot.Y2Pxl(_simplePlot.MinY))
                {
                    Cursor = Cursors.ScrollWE;
                    return;
                }
                Cursor = _defaultCursor;
            }

            if (args.LeftButton == MouseButtonState.Pressed)
            {
                if (DraggingX)
                {
                    // Converts the pixel offset to data units and shifts both ends by it. With
                    // PxlPerX 20, a 40-pixel move to the right turns [0, 10] into [-2, 8].
                    var offsetX = (float)point.X - DragXpos;
                    offsetX /= (float)_simplePlot.PxlPerX;
                    _simplePlot.MinX -= offsetX;
                    _simplePlot.MaxX -= offsetX;
                    DragXpos = (int)point.X;
                    _simplePlot.RecalculateAxes();
                    _simplePlot.RecalculateObjects();
                    InvalidateVisual();
                    return;
                }
                if (DraggingY)
                {
                    // The sign here is the opposite of the X case. With PxlPerY 15, a 30-pixel
                    // move down turns [0, 10] into [2, 12].
                    var offsetY = (float)point.Y - DragYpos;
                    offsetY /= (float)_simplePlot.PxlPerY;
                    _simplePlot.MinY += offsetY;
                    _simplePlot.MaxY += offsetY;
                    DragYpos = (int)point.Y;
                    _simplePlot.RecalculateAxes();
                    _simplePlot.RecalculateObjects();
                    InvalidateVisual();
                    return;
                }
            }
            OrigMouseMove(args);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            var point = e.GetPosition(this);
            // These are the data coordinates under the pointer, which stay fixed during a
            // single-axis zoom.
            var xVal = (float)_simplePlot.Pxl2X(point.X);
            var yVal = (float)_simplePlot.Pxl2Y(point.Y);

            // A positive or zero Delta zooms in by 1.5; a negative Delta zooms out by 1/1.5.
            var zoomFac = 1.5f;
            if (e.Delta < 0)
            {
                zoomFac = 1.0f / zoomFac;
            }

            // The wheel over the Y margin zooms Y only, about yVal. With yVal 5, range [0, 10] and
            // factor 1.5, the new range is about [1.67, 8.33].
            if (point.X < _simplePlot.X2Pxl(_simplePlot.MinX) && point.X > 0)
            {
                /*'Zoom Y Axis*/
                _simplePlot.MinY = yVal - (yVal - _simplePlot.MinY) / zoomFac;
                _simplePlot.MaxY = yVal + (_simplePlot.MaxY - yVal) / zoomFac;
                _simplePlot.RecalculateAxes();
                _simplePlot.RecalculateObjects();
                InvalidateVisual();
            }
            else if (point.Y > _simplePlot.Y2Pxl(_simplePlot.MinY) && point.Y < ActualHeight)
            {
                //'Zoom X axis
                _simplePlot.MinX = xVal - (xVal - _simplePlot.MinX) / zoomFac;
                _simplePlot.MaxX = xVal + (_simplePlot.MaxX - xVal) / zoomFac;
                _simplePlot.RecalculateAxes();
                _simplePlot.RecalculateObjects();
                InvalidateVisual();
            }
            else if (point.X > 0 && point.X < ActualWidth && point.Y > 0 && point.Y < ActualHeight)
            {
                OrigMouseWheel(e);
            }
            Focus();
        }
        #endregion

        #region Intercepted events


        /// <summary>
        /// Passes only the wheel direction on to Zoom, so each event zooms by a fixed step whatever
        /// Delta's size. A Delta of 0 zooms out here.
        /// </summary>
        protected void OrigMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            var point = e.GetPosition(this);
            Zoom((int)point.X, (int)point.Y, e.Delta);
        }

        /// <summary>
        /// Tells every graph object about the release, then ends any pan.
        /// </summary>
        protected void OrigMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            var point = e.GetPosition(this);
            foreach (GraphObject graph in _simplePlot.GraphObjects)
            {
                graph.OnMouseUp((int)point.X, (int)point.Y);
            }
            _dragging = false;
        }

        /// <summary>
        /// Each graph object may claim the press. The first one to return true stops the loop and
        /// skips all pan and zoom handling.
        /// </summary>
        protected void OrigMouseDown(MouseButtonEventArgs e)
        {
            var point = e.GetPosition(this);

            foreach (GraphObject graph in _simplePlot.GraphObjects)
            {
                if (graph.OnMouseDown((int)point.X, (int)point.Y))
                {
                    return;
                }
            }
            // Buttons are checked right, then middle, then left, so the first match wins when
            // several are held. A right press zooms out only in Zoom mode.
            if (e.RightButton == MouseButtonState.Pressed)
            {
                if (CurrentMode == MouseMode.Zoom)
                {
                    Zoom((int)point.X, (int)point.Y, -MouseWheelZoomFactor);
                }
            }
            else if (e.MiddleButton == MouseButtonState.Pressed)
            {
                _simplePlot.AutoScaleAxes();
                _simplePlot.RecalculateObjects();
                InvalidateVisual();
            }
            else if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Pan mode, or exactly Shift in any mode, records the anchor. OrigMouseMove then
                // pans on each move until the release.
                if (_currentMode == MouseMode.Pan || Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    _dragX = (int)point.X;
                    _dragY = (int)point.Y;
                    _dragging = true;
                }
                else if (_currentMode == MouseMode.Zoom && Keyboard.Modifiers == 0)
                {
                    Zoom((int)point.X, (int)point.Y, MouseWheelZoomFactor);
                }
                else if (_currentMode == MouseMode.Zoom
                         && Keyboard.Modifiers == ModifierKeys.Control)
                {
                    Zoom((int)point.X, (int)point.Y, -MouseWheelZoomFactor);
                }
            }
        }

        /// <summary>
        /// Write-only cursor override. OrigMouseMove clears it before polling graph objects and, if
        /// it is non-null afterwards, shows it instead of the mode cursor, so a value lasts for one
        /// move.
        /// </summary>
        public Cursor SetCursor
        {
            set { _setCursor = value; }
        }

        protected void OrigMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            bool showToolTip = false;
            var point = e.GetPosition(this);

            if (!_dragging)
            {
                _setCursor = null;
                foreach (GraphObject graphObj in _simplePlot.GraphObjects)
                {

                    // A null result is skipped, and so is an empty string. The string "drag"
                    // repaints and returns before cursor and tooltip updates. Any other text
                    // becomes the tooltip when ShowTooltip is on, and it stops the polling.
                    var body = graphObj.OnMouseMove((int)point.X, (int)point.Y);
                    if (body != null)
                    {
                        if (body == "drag")
                        {
                            InvalidateVisual();
                            return;
                        }
                        if (body.Length > 0 && _showToolTip)
                        {
                            _toolTip.Content = body;
                            _toolTip.IsOpen = true;
                            showToolTip = true;
                            break;
                        }
                    }
                }
                if (_setCursor != null)
                {
                    Cursor = _setCursor;
                }
                else if (CurrentMode == MouseMode.Zoom)
                {
                    if (Keyboard.Modifiers == ModifierKeys.Shift)
                    {
                        Cursor = _dragCursor;
                    }
                    else if (Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        Cursor = _zoomOutCursor;
                    }
                    else
                    {
                        Cursor = _zoomCursor;
                    }
                }
                else
                {
                    // Outside Zoom mode, Shift shows the drag cursor because Shift plus a press
                    // pans.
                    Cursor = Keyboard.Modifiers == ModifierKeys.Shift
                                 ? _dragCursor
                                 : CurrentCursor();
                }
                // Closes the tooltip whenever no object supplied text on this move.
                if (!showToolTip)
                {
                    _toolTip.IsOpen = false;
                }
            }
            else
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    if (!_dragging) return;

                    // Pans both axes by the pixel distance since the last step, converted to data
                    // units. X is subtracted and Y is added, as in the axis drags in OnMouseMove.
                    float dx = (float)point.X - _dragX;
                    float dy = (float)point.Y - _dragY;

                    dx /= (float)_simplePlot.PxlPerX;
                    dy /= (float)_simplePlot.PxlPerY;

                    _simplePlot.MinX -= dx;
                    _simplePlot.MaxX -= dx;
                    _simplePlot.MinY += dy;
                    _simplePlot.MaxY += dy;

                    _dragX = (int)point.X;
                    _dragY = (int)point.Y;

                    _simplePlot.RecalculateAxes();
                    _simplePlot.RecalculateObjects();
                    InvalidateVisual();
                }
            }
        }
        #endregion

        #region Properties

        public MouseMode CurrentMode
        {
            get { return _currentMode; }
            set { _currentMode = value; }
        }

        /// <summary>
        /// Maps the mode to its idle cursor. In Zoom mode it shows the zoom-out cursor only while
        /// Ctrl alone is held. Being virtual, it can be overridden, and OnKeyUp, OnMouseEnter and
        /// OrigMouseMove all go through it.
        /// </summary>
        public virtual Cursor CurrentCursor()
        {
            switch (CurrentMode)
            {
                case MouseMode.Pan:
                    return _dragCursor;
                case MouseMode.Zoom:
                    return Keyboard.Modifiers != ModifierKeys.Control ? _zoomCursor : _zoomOutCursor;
                case MouseMode.Lasso:
                    return _lassoCursor;
                case MouseMode.Arrow:
                    return _defaultCursor;
                default:
                    return Cursors.Arrow;
            }
        }

        #endregion

        #region Plot Functions

        /// <summary>
        /// _setCursor backs SetCursor. _dragging is true from a pan press until OrigMouseUp.
        /// </summary>
        private Cursor _setCursor;
        private bool _dragging;

        /// <summary>
        /// Zooms both axes about the data point under (ex, ey). A positive factor divides each
        /// side's distance from that point by 1.25, and any other factor divides it by 0.8. At x 4
        /// with range [0, 10], zooming in gives [0.8, 8.8] and zooming out gives [-1, 11.5].
        /// </summary>
        private void Zoom(int ex, int ey, float factor)
        {
            float zoomFac;
            if (factor > 0)
            {
                zoomFac = MouseWheelZoomFactor;
            }
            else
            {
                zoomFac = 0.8f;
            }
            var x = (float)_simplePlot.Pxl2X(ex);
            var y = (float)_simplePlot.Pxl2Y(ey);

            _simplePlot.MinX = x - (x - _simplePlot.MinX) / zoomFac;
            _simplePlot.MaxX = x + (_simplePlot.MaxX - x) / zoomFac;
            _simplePlot.MinY = y - (y - _simplePlot.MinY) / zoomFac;
            _simplePlot.MaxY = y + (_simplePlot.MaxY - y) / zoomFac;
            _simplePlot.RecalculateAxes();
            _simplePlot.RecalculateObjects();

            InvalidateVisual();
        }

        public SimplePlot SimplePlot
        {
            get { return _simplePlot; }
        }

        #endregion

        #region Event Handlers

        private void autoScaleAxesToolStripMenuItem_Click(object sender, RoutedEventArgs e)
        {
            _simplePlot.AutoScaleAxes();
            InvalidateVisual();
        }

        private void copyToClipboardToolStripMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Errors from rendering or from the clipboard are shown in a message box instead
                // of escaping the click handler.
                Clipboard.SetImage(_simplePlot.DrawToBitmapSource());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Copy Error...");
            }
        }

        #endregion
    }
}

/*
 * Hosts a FlowCellChart inside a WPF control. Size changes and render passes go to the chart, and
 * mouse input becomes chart interactions. Hovering over a tile shows the chart's display string in
 * a tooltip, and when that string changes the tile's values go to the zoom handler. A left click
 * on a tile sends the lane and the parsed tile number to the tile selection handler. Near the
 * legend, a left-button drag pans the chart's Min/Max scale and the wheel zooms it around the
 * pointer. _draggingScale and _dragYpos carry the drag state from mouse down, through move, to up.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ralnedex.InterOp.UI.WPF
{
    /// <summary>
    /// Defines the Flowcell visualization
    /// </summary>
    public class FlowCellControl : UserControl
    {
        #region Delegates

        /// <summary>Called when a tile of a lane is selected</summary>
        public delegate void LaneTileSelectionHandler(int lane, int tile);
        /// <summary>Called with the values of the tile under the pointer</summary>
        public delegate void ZoomTileSelectionHandler(float[][] data, float lowVal, float highVal, string displayTitle, int lane, string displayTile);
        #endregion

        /// <summary>
        /// True from a left press in the legend area until the left button is released; while it is
        /// set, moves pan the scale and release selects no tile.
        /// </summary>
        private bool _draggingScale;
        private LaneTileSelectionHandler _tileSelector;
        private ZoomTileSelectionHandler _zoomSelector;
        private readonly ToolTip _tooltip = new ToolTip();
        private readonly ContextMenu _contextMenu = new ContextMenu();
        /// <summary>
        /// Pointer Y in pixels at the previous drag step; each move pans by the distance from here
        /// and then stores the new Y, so the shift builds up step by step.
        /// </summary>
        private float _dragYpos = -1.0f;

        /// <summary>
        /// Initializes a new instance of the <see cref="FlowCellControl" /> class.
        /// </summary>
        public FlowCellControl()
        {
            // ActualWidth and ActualHeight are still 0 before layout, so the real size reaches the
            // chart later through OnSizeChanged.
            FlowCellChart = new FlowCellChart((int) ActualWidth, (int) ActualHeight, 8, 3);
            SizeChanged += OnSizeChanged;
            MouseMove += FlowCellControl_MouseMove;
            MouseUp += FlowCellControl_MouseUp;
            MouseWheel += FlowCellControl_MouseWheel;
            MouseDown += FlowCellControl_MouseDown;
            MouseLeave += FlowCellControl_MouseLeave;
            IsVisibleChanged += FlowCellControl_IsVisibleChanged;
            ToolTip = _tooltip;
            var copyToClipboardMenu = new MenuItem
            {
                Header = "Copy To Clipboard"
            };
            copyToClipboardMenu.Click += copyToClipboardToolStripMenuItem_Click;
            _contextMenu.Items.Add(copyToClipboardMenu);
            ContextMenu = _contextMenu;
        }

        /// <summary>
        /// The tooltip is opened by setting IsOpen in the move handler, so leaving the control
        /// closes it explicitly.
        /// </summary>
        void FlowCellControl_MouseLeave(object sender, MouseEventArgs e)
        {
            _tooltip.IsOpen = false;
        }

        void FlowCellControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue holds the new IsVisible value; hiding the control also closes the tooltip.
            if (!((bool)e.NewValue))
            {
                _tooltip.IsOpen = false;
            }
        }

        /// <summary>
        /// Zooms around the pointer's chart value: with Min 0, Max 100 and pointer at 40, wheel up
        /// (factor 1.5) gives 13.33..80, and wheel down (factor 1/1.5) gives -20..130; 40 stays
        /// under the pointer both times.
        /// </summary>
        void FlowCellControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var point = e.GetPosition(this);
            var yRegion = FlowCellChart.Pxl2Y((float)point.Y);
            var scaleFactor = 1.5f;
            if (e.Delta < 0)  scaleFactor = 1 / scaleFactor;
            if ((float) point.X > FlowCellChart.LegendLeft)
            {
                var newMin = (float) (yRegion - (yRegion - FlowCellChart.Min)/scaleFactor);
                var newMax = (float) (yRegion + (FlowCellChart.Max - yRegion)/scaleFactor);
                // Stops zooming in once the range would fall below 0.005 chart units; the scale is
                // then left unchanged.
                if (newMax - newMin >= 0.005) //Prevent the zoom from getting too small
                {
                    FlowCellChart.SetScale(newMin, newMax);
                    InvalidateVisual();
                }
            }
            base.OnMouseWheel(e);
        }


        /// <summary>
        /// A left release either ends a scale drag or, if no drag was active, selects the tile
        /// under the pointer.
        /// </summary>
        void FlowCellControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (_draggingScale)
                {
                    _draggingScale = false;
                    Cursor = Cursors.Arrow;
                }
                else
                {
                    var point = e.GetPosition(this);
                    bool sizeChanged;
                    var tile = FlowCellChart.PtInWhichTile((float)point.X, (float)point.Y, out sizeChanged);
                    if (tile != null && _tileSelector != null)
                    {
                        int intTile;
                        // The tile number passed to the selector is parsed from the chart's
                        // display tile text; a parsed value of -1 reports no selection.
                        int.TryParse(FlowCellChart.GetDisplayTile(tile.Lane, tile.Tile), out intTile);
                        if (intTile != -1)
                        {
                            _tileSelector(tile.Lane, intTile);
                        }
                    }
                }
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Updates the tooltip for the tile under the pointer on every move, then pans the scale if
        /// a drag is active.
        /// </summary>
        void FlowCellControl_MouseMove(object sender, MouseEventArgs e)
        {
            var point = e.GetPosition(this);
            bool sizeChanged;
            var tile = FlowCellChart.PtInWhichTile((float)point.X, (float)point.Y, out sizeChanged);

            if (tile != null)
            {
                string toolTipString;
                // Sub-tiles pass their X/Y bins with the flag true; whole tiles pass bins 0, 0
                // with the flag false.
                if (tile is FlowCellChart.SubtileObjectWpf)
                {
                    toolTipString = FlowCellChart.GetDisplayString(tile.Lane, tile.Tile,
                        ((FlowCellChart.SubtileObjectWpf) tile).XBin,
                        ((FlowCellChart.SubtileObjectWpf) tile).YBin, sizeChanged, true);
                }
                else
                {
                    toolTipString = FlowCellChart.GetDisplayString(tile.Lane, tile.Tile, 0, 0, sizeChanged, false);
                }

                if (toolTipString == string.Empty)
                {
                    _tooltip.IsOpen = false;
                }
                else
                {
                    // Only a changed string notifies the zoom handler, so it runs once per change
                    // of tile text, not on every move.
                    if (toolTipString != (string)_tooltip.Content)
                    {
                        if (_zoomSelector != null)
                        {
                            _zoomSelector(FlowCellChart.GetTileValues(tile.Lane, tile.Tile), FlowCellChart.Min,
                                FlowCellChart.Max, FlowCellChart.Title1, tile.Lane,
                                FlowCellChart.GetDisplayTile(tile.Lane, tile.Tile));
                        }
                        _tooltip.Content = toolTipString;
                        // Closing before the reopen below makes the tooltip show again with the
                        // new content.
                        _tooltip.IsOpen = false;
                    }
                    _tooltip.IsOpen = true;
                }
            }
            else
            {
                _tooltip.IsOpen = false;
            }
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (_draggingScale)
                {
                    var pointerY = (float) point.Y;

                    // Pixel movement is converted to chart units: with PxlPerY 2, moving from Y
                    // 100 to 120 shifts both Min and Max by +10.
                    var newMinY = (float) (pointerY - _dragYpos);
                    newMinY = (float) (newMinY/FlowCellChart.PxlPerY);

                    FlowCellChart.SetScale(FlowCellChart.Min + newMinY, FlowCellChart.Max + newMinY);
                    _dragYpos = pointerY; 
                    InvalidateVisual();
                    // Returning skips base.OnMouseMove while dragging.
                    return;
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Sets the zoom handler.
        /// </summary>
        /// <value>The zoom handler.</value>
        public ZoomTileSelectionHandler  ZoomHandler
        {
            get { return _zoomSelector; }
            set { _zoomSelector = value; }
        }

        /// <summary>
        /// Sets the tile selection handler.
        /// </summary>
        /// <value>The tile selection handler.</value>
        public LaneTileSelectionHandler  TileSelectionHandler { set { _tileSelector = value; } }

        /// <summary>
        /// Gets an instance of the <see cref="FlowCellChart" />.
        /// </summary>
        /// <value>The flow cell chart.</value>
        public FlowCellChart FlowCellChart { get; private set; }

        /// <summary>
        /// Called when when the size has changed and it refreshes the chart to fill the size.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="SizeChangedEventArgs"/> instance containing the event data.</param>
        protected void OnSizeChanged (object sender, SizeChangedEventArgs e)
        {
            // Doubles are truncated to ints for the chart's size.
            FlowCellChart.SetSize((int)ActualWidth, (int)ActualHeight);
            InvalidateVisual();
        }

        /// <summary>
        /// Provides the behavior for the Render pass of WPF elements. Classes can override this method to participate in the rendering pass.
        /// </summary>
        /// <param name="drawingContext">The <see cref="T:System.Windows.Media.DrawingContext"/> to use for rendering.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // All drawing is left to the chart.
            FlowCellChart.Draw(drawingContext);
        }

        void FlowCellControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var point = e.GetPosition(this);
                // The press area starts 5 pixels left of LegendLeft, a bit wider than the wheel's
                // zoom area.
                if ((float)point.X > FlowCellChart.LegendLeft - 5)
                {
                    _draggingScale = true;
                    _dragYpos = (float) point.Y;
                    Cursor = Cursors.Hand;
                    return;
                    }
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Copies to clipboard.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event data.</param>
        private void copyToClipboardToolStripMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Any failure while rendering or copying is shown in a message box and does not
            // propagate.
            try
            {
                Clipboard.SetImage(FlowCellChart.DrawToBitmap());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Copy Error...");
            }
        }
    }
}

/*
 * Hosts a SimpleHeatMap inside a WPF UserControl. The constructor creates the map at the control's
 * current actual size, then keeps it sized by passing the new ActualWidth and ActualHeight on each
 * SizeChanged. Each resize invalidates the visual, so OnRender hands its DrawingContext to the
 * map. A context menu copies the map's bitmap to the clipboard or switches between two four-color
 * palettes, and each palette choice repaints. Title reads and writes through to the map, so a null
 * HeatMap makes Title, rendering and the menu actions throw.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ralnedex.InterOp.UI.WPF
{
    public class SimpleHeatMapControl : UserControl
    {
        private SimpleHeatMap _heatMap;

        /// <summary>
        /// Access to heat map component.
        /// </summary>
        public SimpleHeatMap HeatMap
        {
            get { return _heatMap; }
            set { _heatMap = value; }
        }

        /// <summary>
        /// Heat Map title.
        /// </summary>
        public string Title
        {
            get
            {
                return _heatMap.Title;
            }
            set
            {
                _heatMap.Title = value;
            }
        }

        private readonly ContextMenu _contextMenu = new ContextMenu();

        /// <summary>
        /// Constructor.
        /// </summary>
        public SimpleHeatMapControl()
        {
            // ActualWidth and ActualHeight are 0 until the first layout pass, so the map starts at
            // 0 by 0 and OnSizeChanged supplies the real size.
            _heatMap = new SimpleHeatMap((int)ActualWidth, (int)ActualHeight);
            SizeChanged += OnSizeChanged;

            // Context menus
            var colorMapToolStripMenu = new MenuItem{Header = "Set Color Map"};
            var standardToolStripMenu = new MenuItem{Header = "Standard"};
            standardToolStripMenu.Click += standardToolStripMenuItem_Click;
            var heatToolStripMenu = new MenuItem{Header = "Heat"};
            heatToolStripMenu.Click += heatToolStripMenuItem_Click;
            colorMapToolStripMenu.Items.Add(standardToolStripMenu);
            colorMapToolStripMenu.Items.Add(heatToolStripMenu);
            var copyToolStripMenu = new MenuItem{Header = "Copy To Clipboard"};
            copyToolStripMenu.Click += copyToClipboardToolStripMenuItem_Click;

            _contextMenu.Items.Add(copyToolStripMenu);
            _contextMenu.Items.Add(colorMapToolStripMenu);

            // Assigning the inherited ContextMenu property makes a right-click on the control open
            // this menu.
            ContextMenu = _contextMenu;
        }

        /// <summary>
        /// Redraws the control
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            _heatMap.DrawToDrawingContext(drawingContext);
        }

        /// <summary>
        /// Redraw the control when componenet is resized.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Unused.</param>
        protected void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The casts truncate, so a width of 120.7 becomes 120.
            _heatMap.SetSize((int)ActualWidth, (int)ActualHeight);
            // Queues a new OnRender so the map is drawn again at its new size.
            InvalidateVisual();
        }

        private void copyToClipboardToolStripMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An exception from drawing or from the clipboard is shown in a message box rather
                // than escaping the click handler.
                Clipboard.SetImage(_heatMap.DrawToBitmap());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Copy Error...");
            }
            
        }

        private void standardToolStripMenuItem_Click(object sender, RoutedEventArgs e)
        {
            _heatMap.SetColors(new[] { Colors.White, Colors.Green, Colors.Yellow, Colors.Red });
            // Invalidating makes the new palette visible straight away.
            InvalidateVisual();
        }

        private void heatToolStripMenuItem_Click(object sender, RoutedEventArgs e)
        {
            _heatMap.SetColors(new[] { Colors.Black, Colors.Red, Colors.Yellow, Colors.White });
            InvalidateVisual();
        }
    }
}

using System;
using System.Windows;
using System.Windows.Media;

namespace Ralnedex.InterOp.UI.WPF
{
    /// <summary>
    /// Movable vertical line in GraphObject
    /// </summary>
    public class GraphDragLine : GraphObject
    {
        private readonly Typeface _typeface = new Typeface("Microsoft Sans Serif");
        private readonly int _typefaceSize;

        private bool _dragging;
        private readonly bool _allowDragging;

        private readonly DashStyle _dashStyle;
        private readonly double _labelXOffset;
        private readonly double _labelYOffset;


        /// <summary>
        /// Delegate for when x value has changed
        /// </summary>
        /// <param name="sender">Sending object</param>
        /// <param name="e"><see cref="XChangedEventArgs"/></param>
        public delegate void XChangedHandler(object sender, XChangedEventArgs e);


        /// <summary>
        /// Object for when x value has changed
        /// </summary>
        public class XChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="x"><see cref="X"/></param>
            public XChangedEventArgs(double x)
            {
                X = x;
            }


            /// <summary>
            /// New x value
            /// </summary>
            public double X { get; set; }
        }

        /// <summary>
        /// Fires when the x value has changed
        /// </summary>
        public event XChangedHandler XChanged;


        /// <summary>
        /// Constructor for <see cref="GraphDragLine"/>
        /// </summary>
        /// <param name="plot">Parent SimplePlot</param>
        /// <param name="color">Line color</param>
        /// <param name="dashStyle">Line style. Default is Solid</param>
        /// <param name="x">Initial x value</param>
        /// <param name="label">Optional label</param>
        /// <param name="xOffset">Horizontal offset for the label from the plot edge</param>
        /// <param name="yOffset">Vertical offset for the label from the plot edge</param>
        /// <param name="typefaceSize">Label font size</param>
        /// <param name="allowDragging">Allow user to drag the line</param>
        public GraphDragLine(SimplePlot plot, Color? color = null, DashStyle dashStyle = null, double x = double.NaN, string label = "", double xOffset = 3, double yOffset = 10, int typefaceSize = 14, bool allowDragging = true)
            : base(plot)
        {
            X = x;
            Label = label;
            Color = color ?? Colors.Green;
            SimplePlot = plot;
            _dashStyle = dashStyle ?? DashStyles.Solid;
            _labelXOffset = xOffset;
            _labelYOffset = yOffset;
            _allowDragging = allowDragging;
            _typefaceSize = typefaceSize;
            plot.AddObject(this);
        }


        /// <summary>
        /// Optional label at the bottom of the plot, offset by <see cref="_labelXOffset"/> and <see cref="_labelYOffset"/> from the edge
        /// Change to empty string to "hide"
        /// </summary>
        public string Label { get; set; }


        /// <summary>
        /// Initial x-coordinate
        /// </summary>
        public double X { get; set; }


        /// <summary>
        /// Line color
        /// </summary>
        public Color Color { get; set; }


        #region implemented abstract members of GraphObject

        /// <summary>
        /// Do nothing
        /// </summary>
        public override void Calculate()
        {
        }


        /// <summary>
        /// Handle when the mouse has moved
        /// </summary>
        /// <param name="x">x-coordinate</param>
        /// <param name="y">y-coordinate</param>
        /// <returns>"drag" when dragging the line with the mouse</returns>
        public override string OnMouseMove(int x, int y)
        {
            // Unless dragging is allowed and a grab is in progress, the base class handles the
            // move.
            if (!_allowDragging || !_dragging) return base.OnMouseMove(x, y);

            // The new X is not clamped to the plot range. XChanged fires on every move while
            // dragging.
            X = SimplePlot.Pxl2X(x);
            XChanged?.Invoke(this, new XChangedEventArgs(X));
            return "drag";
        }


        /// <summary>
        /// Handle dragging the line 
        /// </summary>
        /// <param name="x">x-coordinate</param>
        /// <param name="y">y-coordinate</param>
        /// <returns>true if the mouse was clicked on the line</returns>
        public override bool OnMouseUp(int x, int y)
        {
            // Any release ends the drag, wherever the pointer is.
            _dragging = false;
            return base.OnMouseUp(x, y);
        }


        /// <summary>
        /// Handle clicking the mouse
        /// </summary>
        /// <param name="x">x-coordinate</param>
        /// <param name="y">y-coordinate</param>
        /// <returns>true if clicked on line</returns>
        public override bool OnMouseDown(int x, int y)
        {
            double pxlCoord = SimplePlot.X2Pxl(X);
            // A press within 8 pixels either side of the line grabs it and claims the click.
            // _dragging is set even when dragging is not allowed, which is why OnMouseMove checks
            // both flags.
            if (System.Math.Abs(pxlCoord - x) < 8)
            {
                _dragging = true;
                return true;
            }
            return false;
        }


        /// <summary>
        /// Draw the line and label
        /// </summary>
        /// <param name="drawingContext">Drawing contex</param>
        /// <param name="clippingRegion">Clipping region</param>
        public override void Draw(DrawingContext drawingContext, RectangleGeometry clippingRegion)
        {
            var x = SimplePlot.X2Pxl(X);
            var minY = SimplePlot.MinY;
            var maxY = SimplePlot.MaxY;
            // The line spans the plot's full y range, from MinY to MaxY converted to pixels.
            var y1 = SimplePlot.Y2Pxl(minY);
            var y2 = SimplePlot.Y2Pxl(maxY);
            var theBrush = new SolidColorBrush(Color);
            Pen thePen = new Pen(theBrush, 1.0);
            thePen.DashStyle = _dashStyle;

            drawingContext.DrawLine(thePen, new Point(x, y1), new Point(x, y2));

            // Label must not be null, because FormattedText throws on a null string. The fixed
            // en-US culture makes the text layout independent of the machine's culture.
            var formattedText = new FormattedText(Label, System.Globalization.CultureInfo.GetCultureInfo("en-US"), FlowDirection.LeftToRight, _typeface, _typefaceSize, theBrush);

            // Put a white box around the label
            drawingContext.PushOpacity(0.75);
            // The backing box is 1 pixel larger than the text on every side and is drawn at 75%
            // opacity. The Pop ends that opacity, so the text itself is drawn opaque.
            drawingContext.DrawRoundedRectangle(Brushes.White, null, new Rect(x + _labelXOffset - 1, y2 + _labelYOffset - 1, formattedText.Width + 2, formattedText.Height + 2), 3, 3);
            drawingContext.Pop();

            // The label is placed at the offsets from the line's x and from the pixel y of MaxY.
            drawingContext.DrawText(formattedText, new Point(x + _labelXOffset, y2 + _labelYOffset));
        }

        #endregion
    }
}

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace Ralnedex.Plotting
{
	/// <summary>
	/// A WinForms graph: it maps graph coordinates to pixels inside a plot area framed by
	/// paddings, draws grid, axes, labels and its GraphObjects, and lets the mouse zoom as
	/// CurrentMode says. The range, labels, colours, fonts and objects live in properties.
	/// </summary>
	public class BaseGraphControl : System.Windows.Forms.UserControl {

        /// <summary>
        /// GRAPH only shows the graph. ZOOM zooms in to a dragged box, or 2x about a click, and a
        /// right click zooms out 2x. DRAGZOOM zooms in to a dragged box and a right click rescales
        /// the axes to the objects. SELECT and RECTANGLE leave the press to subclasses that select
        /// points; there, as in ZOOM and DRAGZOOM, a drag with Shift held zooms.
        /// </summary>
        public enum MouseMode {
            GRAPH = 0,
            ZOOM,
            DRAGZOOM,
            SELECT,
            RECTANGLE
        }

        /// <summary>
        /// Pixels below the plot area for the X tick labels and the X axis label.
        /// </summary>
        public int BOTTOMPADDING = 40;
        private const int LEFTPADDING = 60;
        private const int RIGHTPADDING = 20;
        private const int TOPPADDING = 25;

        private GraphProperties properties_ = new GraphProperties();
        private AxisLabels graphXAxis_;
        private Legend graphLegend_ = new Legend();
        private ToolTip toolTip_ = new ToolTip();
        private string toolTipText_ = null;

        private bool xLogScale_ = false;
        private bool autoScaleX_ = true;
        private bool autoScaleY_ = true;
        private bool drawBoldYAxis_ = true;
        private bool isDateXAxis_ = false;
        private bool isRelativeDate_ = false;
        private bool showHours_ = false;
        private DateTime originDate_ = DateTime.Today;
        private bool showLegend_ = false;
        private bool showXAxisLabel_ = false;
        private bool showOnlySelected_ = false;
        private MouseMode currentMode_ = MouseMode.GRAPH;
        private Point mouseEventCoords_ = new Point(0, 0);

        /// <summary>
        /// Pixels per graph unit, or per decade on a log X axis; set by recalculateAxes.
        /// </summary>
        protected float pxlPerX_ = 1;
        protected float pxlPerY_ = 1;
        /// <summary>
        /// The box being dragged, from the press point; width and height go negative when the
        /// mouse moves up or left of it.
        /// </summary>
        protected Rectangle drawRectangle_ = new Rectangle(0, 0, 0, 0);
        protected bool _draggingX = false;
        protected bool _draggingY = false;
        protected int _dragXpos = 0;
        protected int _dragYpos = 0;

        private bool zooming_ = false;
        private bool objectHasMouse_ = false;

        /// <summary>
        /// Raised by axesChanged, after the visible range was changed by the mouse.
        /// </summary>
        public event EventHandler AxesChanged;

        public BaseGraphControl() {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            graphXAxis_ = new AxisLabels(this);
        }

        #region properties
        [Browsable(false)]
        public GraphProperties properties {
            get {
                return properties_;
            }
            set {
                properties_ = value;
            }
        }

        public float MinX {
            get {
                return properties_.MinX;
            }
            set {
                properties_.MinX = value;
            }
        }
        public float MaxX {
            get {
                return properties_.MaxX;
            }
            set {
                properties_.MaxX = value;
            }
        }
        public float MinY {
            get {
                return properties_.MinY;
            }
            set {
                properties_.MinY = value;
            }
        }
        public float MaxY {
            get {
                return properties_.MaxY;
            }
            set {
                properties_.MaxY = value;
            }
        }

        public string Title {
            get {
                return properties_.Title;
            }
            set {
                properties_.Title = value;
            }
        }
        public string XLabel {
            get {
                return properties_.XLabel;
            }
            set {
                properties_.XLabel = value;
            }
        }
        public string YLabel {
            get {
                return properties_.YLabel;
            }
            set {
                properties_.YLabel = value;
            }
        }
        /// <summary>
        /// Large text drawn across the middle of the plot area, e.g. a message that there is no
        /// data.
        /// </summary>
        public string LargeCaption {
            get {
                return properties_.LargeCaption;
            }
            set {
                properties_.LargeCaption = value;
            }
        }
        /// <summary>
        /// When on, both axes use the smaller of the two scales so one unit is as long on X as
        /// on Y. Not applied to a log X axis.
        /// </summary>
        public bool SquareAspectRatio {
            get {
                return properties_.SquareAspectRatio;
            }
            set {
                properties_.SquareAspectRatio = value;
            }
        }

        public bool XLogScale {
            get {
                return xLogScale_;
            }
            set {
                xLogScale_ = value;
            }
        }
        /// <summary>
        /// The axes that a DRAGZOOM right click rescales to the extent of the objects.
        /// </summary>
        public bool AutoScaleX {
            get {
                return autoScaleX_;
            }
            set {
                autoScaleX_ = value;
            }
        }
        public bool AutoScaleY {
            get {
                return autoScaleY_;
            }
            set {
                autoScaleY_ = value;
            }
        }
        /// <summary>
        /// Draws the line X = 0 in the foreground colour, 2 pixels wide, when it is in range.
        /// </summary>
        public bool DrawBoldYAxis {
            get {
                return drawBoldYAxis_;
            }
            set {
                drawBoldYAxis_ = value;
            }
        }
        /// <summary>
        /// X values are days since OriginDate, and the X tick labels show dates (or, with
        /// IsRelativeDate, the day counts; with ShowHours, the time of day too).
        /// </summary>
        public bool IsDateXAxis {
            get {
                return isDateXAxis_;
            }
            set {
                isDateXAxis_ = value;
            }
        }
        public bool IsRelativeDate {
            get {
                return isRelativeDate_;
            }
            set {
                isRelativeDate_ = value;
            }
        }
        public bool ShowHours {
            get {
                return showHours_;
            }
            set {
                showHours_ = value;
            }
        }
        public DateTime OriginDate {
            get {
                return originDate_;
            }
            set {
                originDate_ = value;
            }
        }
        public bool ShowLegend {
            get {
                return showLegend_;
            }
            set {
                showLegend_ = value;
            }
        }
        [Browsable(false)]
        public Legend GraphLegend {
            get {
                return graphLegend_;
            }
        }
        /// <summary>
        /// When on, the X axis shows the labels of GraphXAxis (one per whole X value) in place of
        /// the numeric ticks.
        /// </summary>
        public bool ShowXAxisLabel {
            get {
                return showXAxisLabel_;
            }
            set {
                showXAxisLabel_ = value;
            }
        }
        [Browsable(false)]
        public AxisLabels GraphXAxis {
            get {
                return graphXAxis_;
            }
        }
        /// <summary>
        /// Point sets draw only their highlighted points while this is on.
        /// </summary>
        public bool ShowOnlySelected {
            get {
                return showOnlySelected_;
            }
            set {
                showOnlySelected_ = value;
            }
        }
        public MouseMode CurrentMode {
            get {
                return currentMode_;
            }
            set {
                currentMode_ = value;
            }
        }
        /// <summary>
        /// Where the mouse was at the last press, release or move over the control.
        /// </summary>
        public Point MouseEventCoords {
            get {
                return mouseEventCoords_;
            }
            set {
                mouseEventCoords_ = value;
            }
        }
        #endregion

        #region coordinates
        private Rectangle PlotArea {
            get {
                return new Rectangle(LEFTPADDING, TOPPADDING, Width - LEFTPADDING - RIGHTPADDING, Height - TOPPADDING - BOTTOMPADDING);
            }
        }

        public float XToPixel(float x) {
            if (xLogScale_) {
                return LEFTPADDING + (float)((Math.Log10(x) - Math.Log10(MinX)) * pxlPerX_);
            }
            return LEFTPADDING + (x - MinX) * pxlPerX_;
        }

        public float Y2Pixel(float y) {
            return Height - BOTTOMPADDING - (y - MinY) * pxlPerY_;
        }

        public float PixelToX(float px) {
            if (xLogScale_) {
                return (float)Math.Pow(10, Math.Log10(MinX) + (px - LEFTPADDING) / pxlPerX_);
            }
            return MinX + (px - LEFTPADDING) / pxlPerX_;
        }

        public float PixelToY(float py) {
            return MinY + (Height - BOTTOMPADDING - py) / pxlPerY_;
        }

        public PointF GraphToScreen(PointF pt) {
            return new PointF(XToPixel(pt.X), Y2Pixel(pt.Y));
        }

        /// <summary>
        /// The room below the X tick label line that rotated category labels may use: the bottom
        /// padding less the 5 pixel gap above them and the X axis label line.
        /// </summary>
        public int GetBottomPadding() {
            int pad = BOTTOMPADDING - 5;
            if (!string.IsNullOrEmpty(XLabel)) {
                pad -= properties_.AxesLabelFont.Height + 2;
            }
            return pad;
        }
        #endregion

        #region objects and axes
        public void AddObject(GraphObject obj) {
            properties_.GraphObjects.Add(obj);
        }

        public void RemoveObject(GraphObject obj) {
            properties_.GraphObjects.Remove(obj);
        }

        /// <summary>
        /// Takes the range now in MinX..MaxY: recomputes the scales and the objects' screen
        /// positions.
        /// </summary>
        public void SetUpAxes() {
            recalculateAxes();
            recalculateObjects();
        }

        public void Redraw() {
            recalculateAxes();
            recalculateObjects();
            Invalidate();
        }

        /// <summary>
        /// Recomputes the pixel scales from the range and the size, then places the X axis
        /// labels. Below 10 pixels of plot area the old scales are kept.
        /// </summary>
        protected void recalculateAxes() {
            Rectangle plot = PlotArea;
            if (plot.Width < 10 || plot.Height < 10) {
                return;
            }
            if (xLogScale_) {
                pxlPerX_ = (float)(plot.Width / (Math.Log10(MaxX) - Math.Log10(MinX)));
            } else {
                pxlPerX_ = plot.Width / (MaxX - MinX);
            }
            pxlPerY_ = plot.Height / (MaxY - MinY);
            if (SquareAspectRatio && !xLogScale_) {
                pxlPerX_ = pxlPerY_ = Math.Min(pxlPerX_, pxlPerY_);
            }
            graphXAxis_.calculate();
        }

        protected void recalculateObjects() {
            foreach (GraphObject obj in properties_.GraphObjects.ToArray()) {
                lock (obj) {
                    obj.Calculate();
                }
            }
        }

        protected void axesChanged() {
            if (AxesChanged != null) {
                AxesChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Fits the axes flagged by AutoScaleX and AutoScaleY to the extent of the objects. An
        /// object whose minimum X is float.MaxValue (a label) is left out; Y gets a 10% margin on
        /// each side, and a flat Y range is widened by 1. An empty or flat X extent leaves X.
        /// </summary>
        private void autoScaleAxes() {
            float minx = float.MaxValue, maxx = float.MinValue;
            float miny = float.MaxValue, maxy = float.MinValue;
            foreach (GraphObject obj in properties_.GraphObjects.ToArray()) {
                if (obj.getMinXVal() == float.MaxValue) {
                    continue;
                }
                minx = Math.Min(minx, obj.getMinXVal());
                maxx = Math.Max(maxx, obj.getMaxXVal());
                miny = Math.Min(miny, obj.getMinYVal());
                maxy = Math.Max(maxy, obj.getMaxYVal());
            }
            if (autoScaleX_ && minx < maxx) {
                MinX = minx;
                MaxX = maxx;
            }
            if (miny == maxy) {
                ++maxy;
            }
            if (autoScaleY_ && miny < maxy) {
                float yRange = maxy - miny;
                MinY = miny - 0.10f * yRange;
                MaxY = maxy + 0.10f * yRange;
            }
        }

        /// <summary>
        /// Sets the range to the graph values of two pixel corners, in either order.
        /// </summary>
        private void zoomTo(float px1, float py1, float px2, float py2) {
            float x1 = PixelToX(px1), x2 = PixelToX(px2);
            float y1 = PixelToY(py1), y2 = PixelToY(py2);
            MinX = Math.Min(x1, x2);
            MaxX = Math.Max(x1, x2);
            MinY = Math.Min(y1, y2);
            MaxY = Math.Max(y1, y2);
            axesChanged();
            recalculateAxes();
            recalculateObjects();
            Invalidate();
        }

        /// <summary>
        /// Scales the range by 1/factor about pixel (px,py), so the value there keeps its pixel.
        /// </summary>
        private void zoomAbout(float px, float py, float factor) {
            Rectangle plot = PlotArea;
            float left = px - (px - plot.Left) / factor;
            float right = px + (plot.Right - px) / factor;
            float top = py - (py - plot.Top) / factor;
            float bottom = py + (plot.Bottom - py) / factor;
            zoomTo(left, top, right, bottom);
        }
        #endregion

        #region drawing
        /// <summary>
        /// Paints the whole graph: background, objects set to draw underneath the grid, grid and
        /// ticks, frame, labels, the other objects clipped to the plot area, caption and legend.
        /// </summary>
        protected virtual void DrawBackground(Graphics g) {
            Rectangle plot = PlotArea;
            using (Brush back = new SolidBrush(properties_.BackColor)) {
                g.FillRectangle(back, 0, 0, Width, Height);
            }
            if (plot.Width < 10 || plot.Height < 10) {
                return;
            }
            GraphObject[] objects = (GraphObject[])properties_.GraphObjects.ToArray(typeof(GraphObject));
            drawObjects(g, plot, objects, true);
            drawGrid(g, plot);
            using (Pen fore = new Pen(properties_.ForeColor)) {
                g.DrawRectangle(fore, plot);
            }
            drawLabels(g, plot);
            drawObjects(g, plot, objects, false);
            if (!string.IsNullOrEmpty(LargeCaption)) {
                StringFormat center = new StringFormat();
                center.Alignment = StringAlignment.Center;
                center.LineAlignment = StringAlignment.Center;
                using (Brush br = new SolidBrush(properties_.CaptionLabelColor)) {
                    g.DrawString(LargeCaption, properties_.CaptionFont, br, plot, center);
                }
            }
            if (showLegend_) {
                graphLegend_.draw(g, plot);
            }
        }

        /// <summary>
        /// Paints over the finished graph; subclasses draw their selection marks here.
        /// </summary>
        protected virtual void DrawForeground(Graphics g) {
        }

        private void drawObjects(Graphics g, Rectangle plot, GraphObject[] objects, bool underneath) {
            GraphicsState state = g.Save();
            g.SetClip(plot);
            foreach (GraphObject obj in objects) {
                if (obj.DrawUnderneathGrid == underneath) {
                    lock (obj) {
                        obj.Draw(g);
                    }
                }
            }
            g.Restore(state);
        }

        /// <summary>
        /// A step of 1, 2 or 5 times a power of ten giving about five ticks over the range.
        /// </summary>
        private static double tickSpacing(double min, double max) {
            double raw = (max - min) / 5;
            if (!(raw > 0) || double.IsInfinity(raw)) {
                return 0;
            }
            double mag = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double norm = raw / mag;
            double nice = norm < 1.5 ? 1 : norm < 3 ? 2 : norm < 7 ? 5 : 10;
            return nice * mag;
        }

        private string xTickLabel(double x) {
            if (isDateXAxis_ && !isRelativeDate_) {
                DateTime d = originDate_.AddDays(x);
                return showHours_ ? d.ToShortDateString() + " " + d.ToShortTimeString() : d.ToShortDateString();
            }
            return x.ToString("G6");
        }

        private void drawGrid(Graphics g, Rectangle plot) {
            using (Pen grid = new Pen(properties_.GridColor))
            using (Pen fore = new Pen(properties_.ForeColor))
            using (Brush labelBrush = new SolidBrush(properties_.LabelColor)) {
                Font font = properties_.LabelFont;
                StringFormat below = new StringFormat();
                below.Alignment = StringAlignment.Center;
                StringFormat left = new StringFormat();
                left.Alignment = StringAlignment.Far;
                left.LineAlignment = StringAlignment.Center;

                // X ticks: at each decade on a log axis, else at whole multiples of the step.
                ArrayList xticks = new ArrayList();
                if (xLogScale_) {
                    for (double k = Math.Ceiling(Math.Log10(MinX)); k <= Math.Floor(Math.Log10(MaxX)); k++) {
                        xticks.Add(Math.Pow(10, k));
                    }
                } else {
                    double step = tickSpacing(MinX, MaxX);
                    if (step > 0) {
                        for (double k = Math.Ceiling(MinX / step); k * step <= MaxX; k++) {
                            xticks.Add(k * step);
                        }
                    }
                }
                foreach (double x in xticks) {
                    float px = XToPixel((float)x);
                    if (properties_.DrawGridLines) {
                        g.DrawLine(grid, px, plot.Top, px, plot.Bottom);
                    }
                    g.DrawLine(fore, px, plot.Bottom, px, plot.Bottom + 4);
                    if (!showXAxisLabel_) {
                        g.DrawString(xTickLabel(x), font, labelBrush, px, plot.Bottom + 5, below);
                    }
                }
                if (showXAxisLabel_) {
                    graphXAxis_.draw(g);
                }

                double ystep = tickSpacing(MinY, MaxY);
                if (ystep > 0) {
                    for (double k = Math.Ceiling(MinY / ystep); k * ystep <= MaxY; k++) {
                        double y = k * ystep;
                        float py = Y2Pixel((float)y);
                        if (properties_.DrawGridLines) {
                            g.DrawLine(grid, plot.Left, py, plot.Right, py);
                        }
                        g.DrawLine(fore, plot.Left - 4, py, plot.Left, py);
                        g.DrawString(y.ToString("G6"), font, labelBrush, plot.Left - 5, py, left);
                    }
                }

                if (drawBoldYAxis_ && !xLogScale_ && MinX < 0 && MaxX > 0) {
                    using (Pen bold = new Pen(properties_.ForeColor, 2)) {
                        float px = XToPixel(0);
                        g.DrawLine(bold, px, plot.Top, px, plot.Bottom);
                    }
                }
            }
        }

        private void drawLabels(Graphics g, Rectangle plot) {
            StringFormat center = new StringFormat();
            center.Alignment = StringAlignment.Center;
            if (!string.IsNullOrEmpty(Title)) {
                using (Brush br = new SolidBrush(properties_.TitleColor)) {
                    g.DrawString(Title, properties_.TitleFont, br, new RectangleF(plot.Left, 3, plot.Width, TOPPADDING - 3), center);
                }
            }
            using (Brush br = new SolidBrush(properties_.AxesLabelColor)) {
                Font font = properties_.AxesLabelFont;
                if (!string.IsNullOrEmpty(XLabel)) {
                    g.DrawString(XLabel, font, br, new RectangleF(plot.Left, Height - font.Height - 2, plot.Width, font.Height + 2), center);
                }
                if (!string.IsNullOrEmpty(YLabel)) {
                    // Rotated a quarter turn so the text runs upward along the left edge.
                    GraphicsState state = g.Save();
                    g.TranslateTransform(2, plot.Bottom);
                    g.RotateTransform(-90);
                    g.DrawString(YLabel, font, br, new RectangleF(0, 0, plot.Height, font.Height + 2), center);
                    g.Restore(state);
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e) {
            DrawBackground(e.Graphics);
            DrawForeground(e.Graphics);
            if (zooming_) {
                using (Pen pen = new Pen(properties_.ForeColor)) {
                    pen.DashStyle = DashStyle.Dash;
                    e.Graphics.DrawRectangle(pen, Math.Min(drawRectangle_.Left, drawRectangle_.Right), Math.Min(drawRectangle_.Top, drawRectangle_.Bottom),
                        Math.Abs(drawRectangle_.Width), Math.Abs(drawRectangle_.Height));
                }
            }
        }

        protected override void OnResize(EventArgs e) {
            recalculateAxes();
            recalculateObjects();
            Invalidate();
            base.OnResize(e);
        }
        #endregion

        #region mouse
        private bool zoomModeFor(MouseEventArgs e) {
            if (currentMode_ == MouseMode.GRAPH || !properties_.DragZoomOn) {
                return false;
            }
            return currentMode_ == MouseMode.ZOOM || currentMode_ == MouseMode.DRAGZOOM || (ModifierKeys & Keys.Shift) != 0;
        }

        /// <summary>
        /// The objects are offered the press first; one that takes it also gets the moves and the
        /// release, and no zoom starts.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) {
            mouseEventCoords_ = e.Location;
            foreach (GraphObject obj in properties_.GraphObjects.ToArray()) {
                if (obj.OnMouseDown(e.X, e.Y)) {
                    objectHasMouse_ = true;
                    base.OnMouseDown(e);
                    return;
                }
            }
            if (zoomModeFor(e) && PlotArea.Contains(e.X, e.Y)) {
                if (e.Button == MouseButtons.Left) {
                    zooming_ = true;
                    drawRectangle_ = new Rectangle(e.X, e.Y, 0, 0);
                } else if (e.Button == MouseButtons.Right) {
                    if (currentMode_ == MouseMode.ZOOM) {
                        zoomAbout(e.X, e.Y, 0.5f);
                    } else {
                        autoScaleAxes();
                        axesChanged();
                        recalculateAxes();
                        recalculateObjects();
                        Invalidate();
                    }
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            mouseEventCoords_ = e.Location;
            if (zooming_) {
                drawRectangle_.Width = e.X - drawRectangle_.Left;
                drawRectangle_.Height = e.Y - drawRectangle_.Top;
                Invalidate();
            } else {
                string text = null;
                foreach (GraphObject obj in properties_.GraphObjects.ToArray()) {
                    string s = obj.OnMouseMove(e.X, e.Y);
                    if (s != null && !objectHasMouse_) {
                        text = s;
                        break;
                    }
                }
                if (text != toolTipText_) {
                    toolTipText_ = text;
                    toolTip_.SetToolTip(this, text);
                }
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// A dragged box of 5 pixels or more both ways zooms to it; a click in ZOOM mode zooms in
        /// 2x about the click.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e) {
            mouseEventCoords_ = e.Location;
            objectHasMouse_ = false;
            foreach (GraphObject obj in properties_.GraphObjects.ToArray()) {
                obj.OnMouseUp(e.X, e.Y);
            }
            if (zooming_) {
                zooming_ = false;
                if (Math.Abs(drawRectangle_.Width) >= 5 && Math.Abs(drawRectangle_.Height) >= 5) {
                    zoomTo(drawRectangle_.Left, drawRectangle_.Top, drawRectangle_.Right, drawRectangle_.Bottom);
                } else if (currentMode_ == MouseMode.ZOOM) {
                    zoomAbout(e.X, e.Y, 2);
                } else {
                    Invalidate();
                }
            }
            base.OnMouseUp(e);
        }

        /// <summary>
        /// Over the plot area the wheel zooms both axes about the cursor, 1.5x per notch.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e) {
            if (PlotArea.Contains(e.X, e.Y)) {
                zoomAbout(e.X, e.Y, e.Delta < 0 ? 1 / 1.5f : 1.5f);
            }
            base.OnMouseWheel(e);
        }
        #endregion
	}
}

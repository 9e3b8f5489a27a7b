/*
 * Defines what every item drawn on a BaseGraphControl provides, plus two simple items: an infinite
 * straight line and a movable text label. Assigning an object's baseGraph registers it with that
 * control and unregisters it from any previous one; derived classes then use the control's
 * coordinate conversions to paint. Each object reports its data extent through four min/max
 * getters, which default to 0. Mouse events arrive through virtual handlers that return null or
 * false unless overridden. GraphLabel uses them to support Shift-dragging, keeping its drag state
 * between OnMouseDown, OnMouseMove and OnMouseUp.
 */
using System;
using System.Drawing;
namespace Ralnedex.Plotting
{
	public abstract class GraphObject {

        protected BaseGraphControl baseGraph_;
        protected bool drawUnderneathGrid_;

        /// <summary>
        /// Leaves baseGraph_ null, so the object is not registered with any control, and members
        /// that convert coordinates need baseGraph set first.
        /// </summary>
        public GraphObject() {
        }

        public GraphObject(BaseGraphControl basegraph) {
            baseGraph = basegraph;
        }

        public BaseGraphControl baseGraph {
            get {
                return baseGraph_;
            }
            // The value must not be null, since AddObject is called on it. Reassigning moves the
            // object from the old control's list to the new one rather than leaving it in both.
            set {
                if (baseGraph_!=null) {
                    baseGraph_.RemoveObject(this);
                }
                baseGraph_ = value;
                baseGraph_.AddObject(this);
            }
        }

        public bool DrawUnderneathGrid {
            get {
                return drawUnderneathGrid_;
            }
            set {
                drawUnderneathGrid_ = value;
            }
        }

		public abstract void Calculate();
        public abstract void Draw(Graphics g);
        public abstract int GetNumElements();
        /// <summary>
        /// All four extent getters default to 0; subclasses override them to report the range their
        /// data covers.
        /// </summary>
        public virtual float getMinXVal() {
            return 0;
        }
        public virtual float getMaxXVal() {
            return 0;
        }
        public virtual float getMinYVal() {
            return 0;
        }
        public virtual float getMaxYVal() {
            return 0;
        }

        public virtual string OnMouseMove(int x,int y) {
            
            return null;
        }
        public virtual bool OnMouseDown(int x,int y) {
            return false;
        }
        public virtual bool OnMouseUp(int x,int y) {
            return false;
        }

	}

    /// <summary>
    /// Draws the line y = m*x + b across the control's full X range. Both m and b start as NaN, so
    /// nothing is drawn until both are set.
    /// </summary>
    public class GraphLine:GraphObject {

        public float m=float.NaN;
        public float b=float.NaN;
        public Color color=Color.Red;
        public float linewidth = 1.0f;

        public GraphLine(BaseGraphControl graph):base(graph) {}
        public override void Calculate() {}
        /// <summary>
        /// Example: m of 2, b of 1, MinX of 0 and MaxX of 10 give graph endpoints (0,1) and
        /// (10,21). These are converted to pixels and joined with a pen of the given width.
        /// </summary>
        public override void Draw(Graphics g) {
            if (!float.IsNaN(m) && !float.IsNaN(b)) {
                float x1 = baseGraph_.MinX;
                float x2 = baseGraph_.MaxX;
                float y1 = m*x1 + b;
                float y2 = m*x2 + b;

                float px1 = baseGraph_.XToPixel(x1);
                float px2 = baseGraph_.XToPixel(x2);
                float py1 = baseGraph_.Y2Pixel(y1); 
                float py2 = baseGraph_.Y2Pixel(y2);
                using (Pen pen = new Pen(color,linewidth)) {
                    g.DrawLine(pen,px1,py1,px2,py2);
                }
            }
        }
        public override int GetNumElements() {
            return 0;
        }
    }
    /// <summary>
    /// Text placed at a graph-coordinate anchor (X, Y), or pinned to the upper-right corner of the
    /// plot. It starts hidden, and while visible it can be moved by dragging with Shift held.
    /// </summary>
    public class GraphLabel:GraphObject {

        private bool visible_ = false;
        private bool fixedUpperRight_ = false;
        private Color color_=Color.Red;
        private string label_="";
        private float X_ = 0, Y_ = 0;
        private Font Font_=new Font("Microsoft Sans Serif",14);

        /// <summary>
        /// Drag state records the press pixel and the label's position at press time, so each move
        /// recomputes the position from the start instead of adding up small steps.
        /// </summary>
        private bool dragging_ = false;
        private Point mouseDownPt_ = new Point(0,0);
        private float XOrig_;
        private float YOrig_;

        private StringFormat format_ = new StringFormat();

        public bool Visible {
            get {
                return visible_;
            }
            set {
                visible_ = value;
            }
        }
        public bool FixedUpperRight {
            get {
                return fixedUpperRight_;
            }
            set {
                fixedUpperRight_ = value;
            }
        }
        public float X {
            get {
                return X_;
            }
            set {
                X_ = value;
            }
        }
        public float Y {
            get {
                return Y_;
            }
            set {
                Y_ = value;
            }
        }
        public Color color {
            get {
                return color_;
            }
            set {
                color_ = value;
            }
        }
        public string Label {
            get {
                return label_;
            }
            set {
                label_ = value;
            }
        }
        public Font Font {
            get {
                return Font_;
            }
            set {
                Font_ = value;
            }
        }

        public GraphLabel(BaseGraphControl basegraph):base (basegraph) {
            format_.Alignment = StringAlignment.Center;
            format_.LineAlignment = StringAlignment.Near;
        }
        /// <summary>
        /// Leaves format_ at StringFormat's defaults, Near in both directions, so Draw puts the
        /// text's top-left corner at the anchor instead of centering it; baseGraph also stays
        /// unset.
        /// </summary>
        public GraphLabel():base () {
        }


        /// <summary>
        /// Resets only the anchor to the graph origin; the text, visibility and colors are kept.
        /// </summary>
        public void clear() {
            X_ = Y_ = 0;
        }

        /// <summary>
        /// Reports the largest float as its minimum X, while the other three extent getters keep
        /// the base value of 0.
        /// </summary>
        public override float getMinXVal() {
            return float.MaxValue;
        }

        public override string OnMouseMove(int x,int y) {
            if (dragging_) {
                // Example: pressing at pixel 100 and moving to pixel 130 adds PixelToX(130) -
                // PixelToX(100) to the X that was held at the press.
                float xdelta = baseGraph_.PixelToX(x) - baseGraph_.PixelToX(mouseDownPt_.X);
                float ydelta = baseGraph_.PixelToY(y) - baseGraph_.PixelToY(mouseDownPt_.Y);
                X_ = XOrig_ + xdelta;
                Y_ = YOrig_ + ydelta;
                baseGraph_.Invalidate();
            }
            return null;
        }
        /// <summary>
        /// The hit area is 40 pixels wide, centered on the anchor, and 50 pixels tall going down
        /// from it. For example, anchor (100,200) accepts x from 80 to under 120 and y from 200 to
        /// under 250, which matches text hung below the anchor.
        /// </summary>
        static bool ptNear(int x,int y,PointF pt) {
            RectangleF r = new RectangleF(pt.X-20,pt.Y,40,50);
            return r.Contains(x,y);
        }
        public override bool OnMouseDown(int x,int y) {
            if (!visible_) return false;
            // ModifierKeys must equal Shift exactly, so Ctrl+Shift or Alt+Shift does not start a
            // drag.
            if (System.Windows.Forms.Control.ModifierKeys!=System.Windows.Forms.Keys.Shift) {
                return false;
            }
            if (ptNear(x,y,baseGraph_.GraphToScreen(new PointF(X_,Y_)))) {
                dragging_ = true;
                mouseDownPt_ = new Point(x,y);
                XOrig_ = X_;
                YOrig_ = Y_;
                return true;
            }
            return false;
        }

        public override bool OnMouseUp(int x,int y) {
            if (dragging_) {
                dragging_ = false;
            }
            return false;
        }

        /// <summary>
        /// StringFormat used for drawing the label.  By default it is Center for the X and Near for the Y
        /// </summary>
        public StringFormat Format {
            get {
                return format_;
            }
            set {
                format_ = value;
            }
        }

        public override void Draw(Graphics g) {
            if (!visible_) {
                return;
            }
            PointF pt;
            SizeF psize = g.MeasureString(label_,Font_);
            float width = psize.Width;
            float height = psize.Height;
            RectangleF rect;
            // In upper-right mode, the rectangle's right edge and top sit on the screen point of
            // (MaxX, MaxY), so the text extends left and down from that corner.
            if (fixedUpperRight_) {
                pt = baseGraph_.GraphToScreen(new PointF(baseGraph.MaxX,baseGraph.MaxY));
                rect = new RectangleF(pt.X-width,pt.Y,width,height);
            } else {
                pt = baseGraph_.GraphToScreen(new PointF(X_,Y_));
                // With the default Center/Near format, the measured rectangle is centered
                // horizontally on the anchor, matching ptNear's hit area. Any other format places
                // the rectangle's top-left corner at the anchor.
                if (format_.LineAlignment==StringAlignment.Near && format_.Alignment==StringAlignment.Center) {
                    rect = new RectangleF(pt.X-width/2,pt.Y,width,height);
                } else {
                    rect = new RectangleF(pt.X,pt.Y,width,height);
                }

            }
            using (Brush br = new SolidBrush(color_)) {
                g.DrawString(label_,Font_,br,rect,format_);
            }
        }

        public override void Calculate() {
        }
        public override int GetNumElements() {
            return 0;
        }
    }
}

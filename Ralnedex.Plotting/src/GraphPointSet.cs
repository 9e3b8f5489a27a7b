/*
 * Stores a set of plotted points as seven parallel ArrayLists, where position i in each list
 * describes one point. Each point has a graph coordinate, a cached screen coordinate, a label, a
 * highlight flag, a color, a caller-supplied index and a marker shape. Adds append to all seven
 * lists together and clear empties them together, which keeps them the same length. The screen
 * cache is filled at add time and recomputed by Calculate. Points can be addressed by list
 * position, by scanning for a matching index value, or through a reverse lookup table built by
 * createReverseLookup. Draw paints normal markers first and highlighted ones after them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

namespace Ralnedex.Plotting {
	public class GraphPointSet:GraphObject {

        /// <summary>
        /// Reads and writes the flag on the control, so it is shared with every other object on
        /// that control. When it is true, Draw skips all non-highlighted points.
        /// </summary>
        public bool ShowOnlySelected {
            get {
                return baseGraph_.ShowOnlySelected;
            }
            set {
                baseGraph_.ShowOnlySelected = value;
            }
        }

        /// <summary>
        /// Maps an index value to the list position of the first point carrying it. It is a
        /// snapshot, so inserts, a new Data value or clear leave it stale until createReverseLookup
        /// runs again.
        /// </summary>
        private Hashtable _reverseLookup = null;

        /// <summary>
        /// These lists are parallel: any code that adds or removes an entry in one must do the same
        /// in all seven, at the same position.
        /// </summary>
        protected ArrayList points_ = new ArrayList();
        protected ArrayList screenPoints_ = new ArrayList();
        protected ArrayList labels_ = new ArrayList();
        protected ArrayList highlighted_ = new ArrayList();
        protected ArrayList colors_ = new ArrayList();
        protected ArrayList indices_ = new ArrayList();
        protected ArrayList pointTypes_ = new ArrayList();
        /// <summary>
        /// Marker size in pixels used by Draw; the outline shapes add a few pixels on top of it.
        /// </summary>
        protected float dotWidth_ = 5;
        /// <summary>
        /// Shared by every point set, so assigning a new brush changes the highlight color for all
        /// of them on their next Draw.
        /// </summary>
        public static Brush HighlightBrush = Brushes.Yellow;

        public GraphPointSet() {
        }

        public GraphPointSet(BaseGraphControl basegraph):base (basegraph) {
        }

		/// <summary>
		/// Every AddPoint overload that takes a PointType ends here. It appends and computes the
		/// screen point from the control's current mapping, so baseGraph must be set.
		/// </summary>
		public virtual void AddPoint(PointF pt, string label, int index, Color color, bool highlighted, PointType type) {
			points_.Add(pt);
			screenPoints_.Add(baseGraph.GraphToScreen(pt));
			labels_.Add(label);
            colors_.Add(color);
            indices_.Add(index);
            highlighted_.Add(highlighted);
            pointTypes_.Add(type);
		}

        /// <summary>
        /// AddPoint
        /// Add a point at a given X, Y with a label, index, color, and a highlight field and type (X, CIRCLE, SQUARE, O, SMALLO, BOX)
        /// </summary>
        public virtual void AddPoint(float x, float y, string label, int index, Color color, bool highlighted, PointType type) {
            AddPoint(new PointF(x, y), label, index, color, highlighted, type);
        }
        /// <summary>
        /// Overloads without a PointType come here and use a CIRCLE marker; overloads without an
        /// index store 0.
        /// </summary>
        public virtual void AddPoint(PointF pt, string label, int index, Color color, bool highlighted) {
            AddPoint(pt, label, index, color, highlighted, PointType.CIRCLE);
        }
        public void AddPoint(float x, float y, string label, int index, Color color, bool highlighted) {
            AddPoint(new PointF(x, y), label, index, color, highlighted);
        }


        public void addPoint(float x, float y, string label, Color color, bool highlighted) {
            AddPoint(new PointF(x, y), label, color, highlighted);
        }
        public void AddPoint(PointF pt, string label, Color color, bool highlighted) {
            AddPoint(pt, label, 0, color, highlighted);
        }
        public void AddPoint(float x, float y, string label, Color color) {
            AddPoint(new PointF(x, y), label, color, false);
        }
        public void AddPoint(PointF pt, string label, Color color) {
            AddPoint(pt, label, color, false);
        }
        /// <summary>
        /// Takes a list position, not an index value; a position outside the list throws from the
        /// ArrayList indexer.
        /// </summary>
        public void highlight(int index, bool val) {
            highlighted_[index] = val;
        }
        public Color getColor(int index) {
            return (Color)colors_[index];
        }

        /// <summary>
        /// createReverseLookup
        /// Assuming that your points do not all have the same index value, you can create a reverse lookup table for
        /// the pointset.  This allows you to access the points index type methods as such:
        /// 
        /// AddPoint(10,10,"",10,color,false);
        /// AddPoint(20,20,"",20,color,false);
        /// createReverseLookup();
        /// 
        /// //Color the point with index 20
        /// setColorForIndexWithLookup(20,Color.Chartreuse);
        /// 
        /// //Highlight the point with index 10
        /// highlightIndexWithLookup(10,true);
        /// </summary>
        public void createReverseLookup() {

            // Rebuilding from scratch drops the entries from any earlier build. Negative index
            // values are skipped, and for a repeated value only the first position is kept:
            // indices 7, 3, 7 map 7 to 0 and 3 to 1.
            _reverseLookup = new Hashtable();
            for (int i=0;i<indices_.Count;i++) {
                if ((int)indices_[i] >= 0 && !_reverseLookup.ContainsKey(indices_[i])) {
                    _reverseLookup.Add(indices_[i],i);
                }
            }

        }

        public void setColorForIndexWithLookup(int index, Color color) {
            // Throws when the table was never built, unlike highlightIndexWithLookup, which
            // returns without doing anything. An index value missing from the table is ignored.
            if (_reverseLookup == null) {
                throw new Exception("Logic error - reverse lookup not instantiated");
            }
            object o = _reverseLookup[index];
            if (o != null) {
                int loc = (int)o;
                // highlighted_.Count bounds every list because the lists share one length. The
                // check rejects positions from a table built before the lists shrank.
                if (loc >= 0 && loc < highlighted_.Count) {
                    colors_[loc] = color;
                }
            }

        }

        public void setPointTypeForIndex(int index, PointType val) {
            // Scans every point and changes every one with a matching index value, so no lookup
            // table is needed; the cost grows with the number of points.
            for (int i = 0; i < pointTypes_.Count; i++) {
                if ((int)indices_[i] == index) {
                    pointTypes_[i] = val;
                }
            }
        }
        /// <summary>
        /// highlightIndexWithLookup
        /// Assuming that your points do not all have the same index value, you can create a reverse lookup table for
        /// the pointset.  This allows you to access the points index type methods as such:
        /// 
        /// AddPoint(10,10,"",10,color,false);
        /// AddPoint(20,20,"",20,color,false);
        /// createReverseLookup();
        /// 
        /// //Color the point with index 20
        /// setColorForIndexWithLookup(20,Color.Chartreuse);
        /// 
        /// //Highlight the point with index 10
        /// highlightIndexWithLookup(10,true);
        /// </summary>
        public void highlightIndexWithLookup(int index, bool val) {
            if (_reverseLookup == null) {
                return;
            }
            object o = _reverseLookup[index];
            if (o != null) {
                int loc = (int)o;
                if (loc >= 0 && loc < highlighted_.Count) {
                    highlighted_[loc] = val;
                }
            }
        }
        /// <summary>
        /// highlightIndex
        /// Sets all indices with a certain index value to a highlighted value
        /// </summary>
		public void highlightIndex(int index, bool val) {
            // Like setPointTypeForIndex, this updates every match, whereas
            // highlightIndexWithLookup changes only the first position recorded for the value.
            for (int i = 0; i < highlighted_.Count; i++) {
                if ((int)indices_[i] == index) {
                    highlighted_[i] = val;
                }
            }
        }
        public bool isHighlighted(int index) {
            return (bool)highlighted_[index];
        }
        public bool isHighlightedWithLookup(int index) {
            // Returns false when the table is missing, when the value is unknown, or when anything
            // in the lookup throws.
            try {
                if (_reverseLookup == null) {
                    return false;
                }
                object o = _reverseLookup[index];
                if (o != null) {
                    int loc = (int)o;
                    if (loc >= 0 && loc < highlighted_.Count) {
                        return (bool)highlighted_[loc];
                    }
                }
            } catch {
            }
            return false;
        }

        /// <summary>
        /// Empties all seven lists together; the reverse lookup table is left as it was.
        /// </summary>
        public void clear() {
            points_.Clear();
            screenPoints_.Clear();
            labels_.Clear();
            highlighted_.Clear();
            colors_.Clear();
            indices_.Clear();
            pointTypes_.Clear();
        }

        /// <summary>
        /// getMinXVal
        /// returns the minimum x value for the graph, it just returns 0 by default
        /// </summary>
        /// <returns>Minimum x value</returns>
        public override float getMinXVal() {
            // Fixed at 0 whatever the data, as is getMinYVal.
            return 0;
        }

        /// <summary>
        /// getMaxXVal
        /// returns the maximum x value for the graph, it just returns the
        /// maximum x value for all points in the graph
        /// </summary>
        /// <returns>Maximum x value</returns>
        public override float getMaxXVal() {
            // The scan starts at 0, so the reported range always includes the origin. For example,
            // X values of -5 and -2 report a maximum X of 0, and an empty set reports 0.
            float val = 0;
            foreach (PointF pt in points_) {
                if (pt.X > val) {
                    val = pt.X;
                }
            }
            return val;
        }

        /// <summary>
        /// getMinYVal
        /// returns the mimimum y value for the graph, it just returns 0 by default
        /// </summary>
        /// <returns>Minimum Y value</returns>
        public override float getMinYVal() {
            return 0;
        }

        /// <summary>
        /// getMaxYVal
        /// returns the maximum y value for the graph, it just returns
        /// the maximum y value for all points in the graph
        /// </summary>
        /// <returns>Maximum Y Value</returns>
        public override float getMaxYVal() {
            float val = 0;
            foreach (PointF pt in points_) {
                if (pt.Y > val) {
                    val = pt.Y;
                }
            }
            return val;
        }

        public override string OnMouseMove(int x,int y) {
            // Only runs with no modifier keys held; with Shift or any other key down, it returns
            // null. It returns the label of the first point in list order whose screen position is
            // within 5 pixels on both axes, a square test, or null if none is that close.
            if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.None) {
                lock (this) {
                    for (int i=0;i<screenPoints_.Count;i++) {
                        PointF pt = (PointF)screenPoints_[i];
                        if (Math.Abs(pt.X - x) < 5 && Math.Abs(pt.Y - y) < 5 ) {
                            return (string)labels_[i];
                        }
                    }
                }
            }
            return null;
        }

        protected static Color LightenColor(Color color) {
            // Moves each channel two fifths of the way to 255 using integer arithmetic, and
            // returns an opaque color. For example, R of 0 becomes 102 and R of 200 becomes 222.
            int r = color.R + 2 * (byte.MaxValue - color.R) / 5;
            int g = color.G + 2 * (byte.MaxValue - color.G) / 5;
            int b = color.B + 2 * (byte.MaxValue - color.B) / 5;
            return Color.FromArgb(r,g,b);
        }

        public override void Draw(Graphics g) {

            // Builds one brush, plus one 2-pixel pen in the lightened color, per distinct point
            // color. They are built once and disposed in the finally block, so an exception
            // partway through still frees them.
            System.Collections.Generic.Dictionary<Color, Brush> dict = new System.Collections.Generic.Dictionary<Color,Brush>();
            System.Collections.Generic.Dictionary<Color, Pen> penDict = new System.Collections.Generic.Dictionary<Color, Pen>();
            try {
                for (int i = 0; i < screenPoints_.Count; i++) {
                    if (!dict.ContainsKey((Color)colors_[i])) {
                        dict.Add((Color)colors_[i], new SolidBrush((Color)colors_[i]));
                        penDict.Add((Color)colors_[i], new Pen(LightenColor((Color)colors_[i]),2.0f));
                    }
                }

                float lineWidth;
                // Non-highlighted points are drawn in two passes, filled circles first and the
                // other shapes second, so squares and outlines end up above any circles.
                if (!baseGraph_.ShowOnlySelected) {
                    for (int i=0;i<screenPoints_.Count;i++) {
                        lineWidth = dotWidth_;
						
                        if (!(bool)highlighted_[i]) {
                            if ((PointType)pointTypes_[i] == PointType.CIRCLE) {
                                PointF pt = (PointF)screenPoints_[i];
                                if (!dict.ContainsKey((Color)colors_[i])) {
                                    dict.Add((Color)colors_[i], new SolidBrush((Color)colors_[i]));
                                    penDict.Add((Color)colors_[i], new Pen(LightenColor((Color)colors_[i]), 2.0f));
                                }

                                g.FillEllipse(dict[(Color)colors_[i]], pt.X - lineWidth / 2, pt.Y - lineWidth / 2, lineWidth, lineWidth);
                            }
                        }
                    }
                    for (int i=0;i<screenPoints_.Count;i++) {
                        lineWidth = dotWidth_;
						
                        if (!(bool)highlighted_[i]) {
                            PointF pt = (PointF)screenPoints_[i];

                            if (!dict.ContainsKey((Color)colors_[i])) {
                                dict.Add((Color)colors_[i], new SolidBrush((Color)colors_[i]));
                                penDict.Add((Color)colors_[i], new Pen(LightenColor((Color)colors_[i]), 2.0f));
                            }

                            Pen pen = penDict[(Color)colors_[i]];
                            switch ((PointType)pointTypes_[i]) {

                                case PointType.CIRCLE:
                                    break;
                                case PointType.SQUARE:
                                    g.FillRectangle(dict[(Color)colors_[i]], pt.X - lineWidth / 2, pt.Y - lineWidth / 2, lineWidth, lineWidth);
                                    break;
                                case PointType.X:
                                    // Outline shapes grow beyond dotWidth_: X, O and BOX by 4
                                    // pixels, and SMALLO by 2. With the default of 5, an X spans 9
                                    // pixels each way.
                                    lineWidth += 4;
                                    g.DrawLine(pen, pt.X - lineWidth / 2, pt.Y - lineWidth / 2, pt.X + lineWidth / 2, pt.Y + lineWidth / 2);
                                    g.DrawLine(pen, pt.X + lineWidth / 2, pt.Y - lineWidth / 2, pt.X - lineWidth / 2, pt.Y + lineWidth / 2);
                                    break;
                                case PointType.O:
                                    lineWidth += 4;
                                    g.DrawEllipse(pen, pt.X - lineWidth / 2, pt.Y - lineWidth / 2, lineWidth, lineWidth);
                                    break;
                                case PointType.SMALLO:
                                    lineWidth += 2;
                                    g.DrawEllipse(pen, pt.X - lineWidth / 2, pt.Y - lineWidth / 2, lineWidth, lineWidth);
                                    break;
                                case PointType.BOX:
                                    lineWidth += 4;
                                    g.DrawRectangle(pen, pt.X - lineWidth / 2, pt.Y - lineWidth / 2, lineWidth, lineWidth);
                                    break;
                            }
                        }
                    }
                }
                // Highlighted points come last so they paint over the normal ones. Their circles
                // and squares are filled with the highlight brush instead of the point's own
                // color.
                Brush HighlightBrush = GraphPointSet.HighlightBrush;
                for (int i=0;i<screenPoints_.Count;i++) {
                    lineWidth = dotWidth_;
					
                    if ((bool)highlighted_[i]) {
                        PointF pt = (PointF)screenPoints_[i];
                        if ((PointType)pointTypes_[i] == PointType.CIRCLE) {
                            g.FillEllipse(HighlightBrush,pt.X - lineWidth/2,pt.Y-lineWidth/2,lineWidth,lineWidth);
                        }
                    }
                }
                // This pen wraps the shared brush and is disposed here; the static brush itself is
                // not disposed, since other point sets keep using it.
                using (Pen pen = new Pen(HighlightBrush, 2.0f)) {

                    for (int i = 0; i < screenPoints_.Count; i++) {
                        lineWidth = dotWidth_;

                        if ((bool)highlighted_[i]) {
                            PointF pt = (PointF)screenPoints_[i];
                            switch ((PointType)pointTypes_[i]) {

                                case PointType.CIRCLE:
                                    break;
                                case PointType.SQUARE:
                                    g.FillRectangle(HighlightBrush, pt.X - lineWidth / 2, pt.Y - lineWidth / 2, lineWidth, lineWidth);
                                    break;
                                case PointType.X:
                                    lineWidth += 4;
                                    g.DrawLine(pen, pt.X - lineWidth / 2, pt.Y - lineWidth / 2, pt.X + lineWidth / 2, pt.Y + lineWidth / 2);
                                    g.DrawLine(pen, pt.X + lineWidth / 2, pt.Y - lineWidth / 2, pt.X - lineWidth / 2, pt.Y + lineWidth / 2);
                                    break;
                                case PointType.O:
                                    lineWidth += 4;
                                    g.DrawEllipse(pen, pt.X - lineWidth / 2, pt.Y - lineWidth / 2, lineWidth, lineWidth);
                                    break;
                                case PointType.SMALLO:
                                    lineWidth += 2;
                                    g.DrawEllipse(pen, pt.X - lineWidth / 2, pt.Y - lineWidth / 2, lineWidth, lineWidth);
                                    break;
                                case PointType.BOX:
                                    lineWidth += 4;
                                    g.DrawRectangle(pen, pt.X - lineWidth / 2, pt.Y - lineWidth / 2, lineWidth, lineWidth);
                                    break;
                            }
                        }
                    }
                }
            } finally {
                foreach (var item in penDict.Values) {
                    item.Dispose();
                }
                foreach(var item in dict.Values) {
                    item.Dispose();
                }
            }
        }

        public override void Calculate() {
	        // Refreshes the screen cache from the graph coordinates. It writes into existing
	        // slots, so screenPoints_ must already hold one entry per point.
	        for (int i=0; i<points_.Count; i++) {
		        screenPoints_[i] = baseGraph_.GraphToScreen((PointF)points_[i]);
            }
        }

        public override int GetNumElements() {
	        if (screenPoints_==null) {
		        return 0;
	        }
	        return screenPoints_.Count;
        }

	    public GraphPoint[] Data {
		    get {
			    // Returns fresh copies that hold only X, Y, label and color; the index, highlight
			    // and marker type are not included.
			    GraphPoint[] pts = new GraphPoint[points_.Count];
			    for (int i=0;i<points_.Count;i++) {
				    pts[i] = new GraphPoint();
				    PointF pt = (PointF)points_[i];
				    pts[i].X = pt.X;
				    pts[i].Y = pt.Y;
				    pts[i].Label = (string)labels_[i];
				    pts[i].Color = (Color)colors_[i];
			    }
			    return pts;
		    }
		    set {
			    // Replaces all points: after clear, each entry is appended in the given order with
			    // index 0, no highlight and a CIRCLE marker. This applies even in GraphLinePlot,
			    // whose AddPoint would otherwise sort by X.
			    clear();
			    for (int i=0;i<value.Length;i++) {
				    points_.Add(new PointF(value[i].X,value[i].Y));
				    screenPoints_.Add(baseGraph.GraphToScreen((PointF)points_[i]));
				    labels_.Add(value[i].Label);
				    colors_.Add(value[i].Color);
				    indices_.Add(0);
				    highlighted_.Add(false);
			        pointTypes_.Add(PointType.CIRCLE);
			    }
		    }
	    }

        /// <summary>
        /// ScreenPoints
        /// returns the points corresponding to the screen coordinates
        /// of the GraphPoints.
        /// </summary>
        public PointF[] ScreenPoints {
            get {
                // Returns a new array on each call, so changes to it do not reach the cached
                // screen points.
                return (PointF[])screenPoints_.ToArray(typeof(PointF));
            }
        }

        /// <summary>
        /// Hands out the live list. The setter swaps only points_, so the caller must keep its
        /// length matching the other six lists before Calculate or Draw runs.
        /// </summary>
        [Browsable(false)]
        public ArrayList points {
            get {
                return points_;
            }
            set {
                points_ = value;
            }
        }
        public float dotWidth {
            get {
                return dotWidth_;
            }
            set {
                dotWidth_ = value;
            }
        }


	    /// <summary>
	    /// Both methods take a list position. GetIndex returns the index value stored for that
	    /// point, which need not equal i.
	    /// </summary>
	    public PointF GetPoint(int i) {
		    return (PointF)points_[i];
	    }

	    public int GetIndex(int i) {
		    return (int)indices_[i];
	    }

	}

}

/*
 * Keeps a point set ordered by X and joins consecutive points with straight lines. AddPoint finds
 * a sorted slot with a recursive search over points_ and inserts into all seven parallel lists at
 * that same position. addSortedPoint appends instead, for callers that already supply rising X
 * values. Draw lets the base class paint the markers and then draws the segments over them. The
 * extent getters scan the actual points rather than using the base class's zero-anchored range.
 */
using System;
using System.Collections;
using System.Drawing;
namespace Ralnedex.Plotting
{
	public class GraphLinePlot:GraphPointSet {

        public GraphLinePlot() {
        }

        public GraphLinePlot(BaseGraphControl basegraph):base(basegraph) { 
        }

		/// <summary>
		/// The overloads without a PointType insert in X order, including the base ones that
		/// forward here; the base overloads that take a PointType append at the end instead.
		/// </summary>
		public override void AddPoint(PointF pt, string label, int index, Color color, bool highlighted) {
            // Example: with X values 1, 3, 5, 7, 9 and pt.X of 6, the search returns 3, so the new
            // point lands between 5 and 7.
            int loc = FindInsertionPoint(points_, pt, 0, points_.Count);
			points_.Insert(loc,pt);
			screenPoints_.Insert(loc, baseGraph.GraphToScreen(pt));
            labels_.Insert(loc,label);
            colors_.Insert(loc,color);
            indices_.Insert(loc, index);
            highlighted_.Insert(loc,highlighted);
            pointTypes_.Insert(loc,PointType.CIRCLE);
		}

		/// <summary>
		/// assumes the point being added is at the end
		/// </summary>
		/// <param name="pt"></param>
		/// <param name="label"></param>
		public void addSortedPoint(PointF pt, string label, int index, Color color, bool highlighted) {
				// No search is done here, so an X below the last point breaks the ordering that
				// FindInsertionPoint relies on for later inserts.
				points_.Add(pt);
				screenPoints_.Add(baseGraph.GraphToScreen(pt));
				labels_.Add(label);
			    colors_.Add(color);
                indices_.Add(index);
                highlighted_.Add(highlighted);
                pointTypes_.Add(PointType.CIRCLE);
		}

		// returns the appropriate insertion point
		private int FindInsertionPoint(ArrayList points, PointF pt, int startLoc, int stopLoc) {
			// Finds a position in [startLoc, stopLoc) whose X is at least pt.X, and points_ must
			// already be sorted by X. In the linear range, a point with an equal X goes before the
			// existing ones. An empty list gives 0.
			if (stopLoc==0) {
				return 0;
			}
			// Ranges of fewer than four entries are scanned directly; reaching stopLoc means every
			// X in the range is smaller than pt.X.
			if (stopLoc-startLoc<4) {
				// linear search
				for (int i=startLoc;i<stopLoc;i++) {
					PointF inPt = (PointF)points[i];
					float val = inPt.X;
					if (val>=pt.X) {
						return i;
					}
				}
				return stopLoc;
			}
			// divide and conquer search
			int middle = startLoc+(stopLoc-startLoc)/2;
			if (middle==startLoc || middle==stopLoc) {
				return middle;
			}
			PointF inputPt = (PointF)points[middle];
			float middleVal = inputPt.X;
			if (middleVal<pt.X) {
				return FindInsertionPoint(points,pt,middle,stopLoc);
			} else if (middleVal>pt.X) {
				return FindInsertionPoint(points,pt,startLoc,middle);
			} else {
				// equal X value, insert beside it
				return middle;
			}
		}

        public override float getMinXVal() {
            // On an empty set the result stays float.MaxValue; the max getters likewise return
            // float.MinValue.
            float val = float.MaxValue;
            foreach (PointF pt in points_) {
                if (pt.X < val) {
                    val = pt.X;
                }
            }
            return val;
        }

        public override float getMinYVal() {
            float val = float.MaxValue;
            foreach (PointF pt in points_) {
                if (pt.Y < val) {
                    val = pt.Y;
                }
            }
            return val;
        }

        public override float getMaxXVal() {
            float val = float.MinValue;
            foreach(PointF pt in points_) {
                if (pt.X > val) {
                    val = pt.X;
                }
            }
            return val;
        }

        public override float getMaxYVal() {
            float val = float.MinValue;
            foreach(PointF pt in points_) {
                if (pt.Y > val) {
                    val = pt.Y;
                }
            }
            return val;
        }

        public override void Draw(Graphics g) {
            try {
                base.Draw(g);
                if (screenPoints_.Count==0) {
                    return;
                }
                PointF prevpt = (PointF)screenPoints_[0];
                PointF pt;
                Color prevcolor = Color.Red;
                Color color;
                Pen pen = new Pen(prevcolor);
                // The segment from point i-1 to point i takes the color of point i, so point 0's
                // color never colors a line. A new pen is made only when the color differs from
                // the previous segment's.
                for (int i=1;i<screenPoints_.Count;i++) {
                    pt = (PointF)screenPoints_[i];
                    color = (Color)colors_[i];
                    if (color!=prevcolor) {
                        pen = new Pen(color);
                    }
                    g.DrawLine(pen,prevpt,pt);
                    prevpt = pt;
                    prevcolor = color;
                }
              } catch {
              }
		}
	}
}

using System;
using System.Collections;
using System.Windows;
using System.Windows.Media;

namespace Ralnedex.InterOp.UI.WPF
{
    /// <summary>
    /// A set of points
    /// </summary>
    public class GraphPointSet : GraphObject
    {
        /// <summary>
        /// Points
        /// </summary>
        public ArrayList Points { get; set; }
        /// <summary>
        /// Dot width
        /// </summary>
        public float DotWidth { get; set; }
        /// <summary>
        /// Fill color
        /// </summary>
        public Color Color = Colors.Blue;
        /// <summary>
        /// Set of indices
        /// </summary>
        protected ArrayList Indices = new ArrayList();
        /// <summary>
        /// Screen points
        /// </summary>
        protected ArrayList ScreenPoints = new ArrayList();

        /// <summary>
        /// Whether to link the dots or not.
        /// </summary>
        protected bool linkDots_ = false;


        /// <summary>
        /// Initialize the number of points.
        /// </summary>
        public GraphPointSet()
        {
            // This constructor does not register the set with a plot. AddPoint and Calculate use
            // SimplePlot, so it must be set before either is called.
            DotWidth = 1f;
            Points = new ArrayList();
        }


        /// <summary>
        /// Construction and assign number of points
        /// </summary>
        /// <param name="simplePlot">Parent SimplePlot</param>
        public GraphPointSet(SimplePlot simplePlot) : base(simplePlot)
        {
            DotWidth = 1f;
            Points = new ArrayList();
            SimplePlot.AddObject(this);
        }


        /// <summary>
        /// Constructor for <see cref="GraphPointSet"/>
        /// </summary>
        /// <param name="simplePlot">Parent SimplePlot</param>
        /// <param name="color">Dots color</param>
        public GraphPointSet(SimplePlot simplePlot, Color color) : base(simplePlot)
        {
            DotWidth = 1.0f;
            Points = new ArrayList();
            SimplePlot = simplePlot;
            SimplePlot.AddObject(this);
            Color = color;
        }


        /// <summary>
        /// Whether to link the dots or not.
        /// </summary>
        public bool LinkDots
        {
            get { return linkDots_; }
            set
            {
                linkDots_ = value;
            }
        }


        /// <summary>
        /// Add a point to list of points
        /// </summary>
        /// <param name="pt">Dot coordinates</param>
        /// <param name="index">Dot index</param>
        public virtual void AddPoint(Point pt, int index)
        {
            // Points, ScreenPoints and Indices are parallel lists, kept in step here and in Clear.
            // Calculate writes ScreenPoints[i] for every entry in Points, so adding to Points
            // directly leaves ScreenPoints short and Calculate throws.
            Points.Add(pt);
            // The screen position uses the plot's scale at the time of adding; Calculate
            // recomputes all screen positions.
            ScreenPoints.Add(SimplePlot.GraphToScreen(pt));
            Indices.Add(index);
        }


        /// <summary>
        /// Clear the point data.
        /// </summary>
        public void Clear()
        {
            Points.Clear();
            ScreenPoints.Clear();
            Indices.Clear();
        }


        #region implemented abstract members of GraphObject

        /// <summary>
        /// Return the minimum x value. Always 0.
        /// </summary>
        /// <returns>Always 0.0</returns>
        public override double GetMinXVal()
        {
            return 0.0;
        }


        /// <summary>
        /// Return the maximum x value.
        /// </summary>
        /// <returns>Return the maximum x value.</returns>
        public override double GetMaxXVal()
        {
            // Starting at 0 means negative x never lowers the result, and an empty set gives 0.
            double maxVal = 0.0;
            foreach (Point pt in Points)
            {
                if (pt.X > maxVal)
                    maxVal = pt.X;
            }
            return maxVal;
        }


        /// <summary>
        /// Return the minimum y value.
        /// </summary>
        /// <returns>Return the minimum y value.</returns>
        public override double GetMinYVal()
        {
            // An empty set gives double.MaxValue.
            double minVal = double.MaxValue;
            foreach (Point pt in Points)
            {
                if (pt.Y < minVal)
                    minVal = pt.Y;
            }
            return minVal;
        }


        /// <summary>
        /// Return the maximum y value.
        /// </summary>
        /// <returns>Return the maximum y value.</returns>
        public override double GetMaxYVal()
        {
            // Starting at 0 means an empty set, or one with only negative y, gives 0.
            double maxVal = 0.0;
            foreach (Point pt in Points)
            {
                if (pt.Y > maxVal)
                    maxVal = pt.Y;
            }
            return maxVal;
        }

        
        /// <summary>
        /// Draw the dots on screen
        /// </summary>
        /// <param name="drawingContext">Drawing context</param>
        /// <param name="clippingRegion">Clipping region</param>
        public override void Draw(DrawingContext drawingContext, RectangleGeometry clippingRegion)
        {
            float width = DotWidth;
            SolidColorBrush theBrush = new SolidColorBrush(Color);
            Pen thePen = new Pen(theBrush, 1.0);
            for (int i = 0; i < ScreenPoints.Count; i++)
            {
                Point pt = (Point)ScreenPoints[i];
                // DotWidth is used as both radii, so a dot is 2 * DotWidth pixels across.
                drawingContext.DrawEllipse(theBrush, null, new Point(pt.X, pt.Y),width,width);
                // Links join consecutive points in the order they were added, not sorted by x.
                // Each segment is drawn after the dot it ends on.
                if (linkDots_ && i > 0)
                {
                    Point lastPt = (Point)ScreenPoints[i-1];
                    drawingContext.DrawLine(thePen, lastPt, pt);
                }
            }
        }

        /// <summary>
        /// Convert to screen points
        /// </summary>
        public override void Calculate()
        {
            for (int i = 0; i < Points.Count; i++)
            {
                ScreenPoints[i] = SimplePlot.GraphToScreen((Point)Points[i]);
            }
        }


        /// <summary>
        /// Handle when the mouse moves
        /// </summary>
        /// <param name="x">X-coordinate</param>
        /// <param name="y">Y-coordinate</param>
        /// <returns>String to display near the point</returns>
        public override string OnMouseMove(int x, int y)
        {
            // A 4 by 4 pixel box centred on the cursor: a point within 2 pixels on both axes is a
            // hit, edges included.
            Rect rect = new Rect(x-2,y-2,4,4);
            string result = null;

            for (int i = 0; i < ScreenPoints.Count; i++)
            {
                Point point = (Point)ScreenPoints[i];
                Point p = (Point)Points[i];
                if (rect.Contains(point))
                {
                    // The first hit in insertion order wins. X uses default formatting, and Y gets
                    // at most 4 decimals, so y 0.123456 shows as 0.1235. Both follow the current
                    // culture.
                    result = "(" + p.X + ", " + String.Format("{0:0.####}",p.Y) + ")";
                    break;
                }
            }
            // The result is null when no point is under the cursor.
            return result;
        }


        #endregion
    }
}

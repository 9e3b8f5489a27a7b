using System.Drawing;
namespace Ralnedex.Plotting
{
    /// <summary>
    /// The marker a GraphPointSet draws for a point.
    /// </summary>
    public enum PointType {
        CIRCLE = 0,
        BOX,
        SQUARE,
        X,
        O,
        SMALLO
    }

    /// <summary>
    /// One point of a GraphPointSet in graph coordinates, as handed out and taken by
    /// GraphPointSet.Data.
    /// </summary>
    public class GraphPoint {
        public float X;
        public float Y;
        public string Label;
        public Color Color;
    }
}

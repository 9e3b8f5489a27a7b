/*
 * Defines a single x/y point stored in a two-slot Data array, with PointFields giving each slot's
 * index for serialized consumers.
 */
namespace InterOp.Plot.Logic
{
    using System.Runtime.Serialization;

    [DataContract]
    public class Point : SeriesDataPoint
    {
        public override float XValue
        {
            get { return (float) this.Data[0]; }
            set { this.Data[0] = value; }
        }

        public float YValue
        {
            get { return (float) this.Data[1]; }
            set { this.Data[1] = value; }
        }

        /// <summary>
        /// A point's vertical extent is just its y value, so it serves as both MaxValue and
        /// MinValue when autoscaling.
        /// </summary>
        public override float MaxValue
        {
            get
            {
                return this.YValue;
            }
        }

        public override float MinValue
        {
            get { return this.YValue; }
        }

        public Point(float x, float y)
            : base()
        {
            // Allocated first because the setters below write into it.
            Data = new object[2];
            XValue = x;
            YValue = y;
        }
    }

    [DataContract]
    public class PointFields : SeriesDataFields
    {
        [DataMember]
        public int x { get { return 0; } }

        [DataMember]
        public int y { get { return 1; } }
    }
}

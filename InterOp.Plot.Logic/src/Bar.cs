/*
 * Defines a bar point whose values live in fixed slots of the inherited Data array, plus a
 * serialized fields object that gives each slot's index so a consumer can read that array by name.
 */
namespace InterOp.Plot.Logic
{
    using System.Runtime.Serialization;
    using InterOp.Logic.Utils;

    [DataContract]
    public class Bar : SeriesDataPoint
    {
        public override float XValue
        {
            get { return (float) this.Data[0]; }
            set { this.Data[0] = value; }
        }

        public float Height
        {
            get { return (float) this.Data[1]; }
            set { this.Data[1] = value; }
        }

        public float Width
        {
            get { return (float) this.Data[2]; }
            set { this.Data[2] = value; }
        }

        public string Label
        {
            get { return (string) this.Data[3]; }
            set { this.Data[3] = value; }
        }

        /// <summary>
        /// For autoscaling, a bar's top is its height and, through MinValue, its bottom is always
        /// zero.
        /// </summary>
        public override float MaxValue
        {
            get
            {
                return this.Height;
            }
        }

        public override float MinValue
        {
            get { return 0; }
        }

        public Bar()
            : base()
        {
            // Four slots, in the order BarFields gives; each getter unboxes its slot, so a slot
            // must be set before it is read.
            Data = new object[4];
        }
    }

    [DataContract]
    public class BarFields : SeriesDataFields
    {
        [DataMember]
        public int x { get { return 0; } }

        [DataMember]
        public int height { get { return 1; } }

        [DataMember]
        public int width { get { return 2; } }

        [DataMember]
        public int label { get { return 3; } }

        public BarFields()
            : base()
        {
        }
    }
}

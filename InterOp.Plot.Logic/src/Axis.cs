/*
 * Serializable plot axis settings: Axes pairs an X and a Y Axis, each with a numeric range and a
 * title, and the constructor creates both so callers can set ranges at once.
 */
namespace InterOp.Plot.Logic
{
    using System.Runtime.Serialization;

    [DataContract]
    public class Axes
    {
        [DataMember]
        public Axis X { get; set; }

        [DataMember]
        public Axis Y { get; set; }

        public Axes()
        {
            this.X = new Axis();
            this.Y = new Axis();
        }
    }

    [DataContract]
    public class Axis
    {
        [DataMember]
        public float Min { get; set; }

        [DataMember]
        public float Max { get; set; }

        [DataMember]
        public string Title { get; set; }
    }
}

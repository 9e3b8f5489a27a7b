/*
 * Abstract base for plot points: subclasses map X, min and max onto slots of the serialized Data
 * array; SeriesDataFields is the base for their index maps.
 */
namespace InterOp.Plot.Logic
{
    using System.Runtime.Serialization;

    [DataContract]
    public abstract class SeriesDataPoint
    {
        public abstract float MaxValue { get; }

        public abstract float MinValue { get; }

        public abstract float XValue { get; set; }

        [DataMember]
        public object[] Data { get; set; }
    }

    [DataContract]
    public abstract class SeriesDataFields
    {
    }
}

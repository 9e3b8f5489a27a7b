/*
 * Serializable heatmap payload: a title, X and Y axes created by the constructor, and a
 * two-dimensional value grid.
 */
namespace InterOp.Plot.Logic
{
    using System.Runtime.Serialization;

    [DataContract]
    public class HeatmapData
    {
        public HeatmapData()
        {
            this.Axes = new Axes();
        }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public Axes Axes { get; set; }

        [DataMember]
        public float[,] Data { get; set; }
    }
}

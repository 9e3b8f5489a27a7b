using System.Xml.Serialization;

namespace InterOp.Model
{
    /// <summary>
    /// Used to store Mean and Standarad deviation in many RunSummary classes
    /// </summary>
    public class StatsStruct
    {
        /// <summary>
        /// Gets or sets the mean.
        /// </summary>
        /// <value>The mean.</value>
        [XmlAttribute("Mean")]
        public float Mean { get; set; }

        /// <summary>
        /// Gets or sets the deviation.
        /// </summary>
        /// <value>The deviation.</value>
        [XmlAttribute("SD")]
        public float Dev { get; set; }

        /// <summary>
        /// Gets or sets the median.
        /// </summary>
        /// <value>The median.</value>
        [XmlAttribute("Median")]
        public float Median { get; set; }
    }
}

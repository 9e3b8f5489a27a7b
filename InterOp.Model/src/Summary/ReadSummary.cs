/*
 * Holds summary figures for one read plus its per-lane summaries, shaped for XML serialization:
 * the float figures become attributes under short names, while Read and GtQ30PercentLast10Cycles
 * are not written.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using InterOp.Model;
using InterOp.Model.Enums;

namespace InterOp.Model.Summary
{
    public class ReadSummary
    {
        [XmlIgnore]
        public Read Read { get; private set; }
        public List<LaneSummary> SummaryByLane { get; set; }
        [XmlAttribute("ProjectedTotalYield")]
        public float YieldTotalGProjected { get; set; }
        [XmlAttribute("YieldTotalG")]
        public float YieldTotalG { get; set; }
        [XmlAttribute("ErrRate")]
        public float ErrorRate { get; set; }
        [XmlAttribute("FirstCycleInt")]
        public float IntensityC1 { get; set; }
        [XmlAttribute("PrcAlign")]
        public float AlignedPercent { get; set; }
        [XmlAttribute("PrcGtQ30")]
        public float GtQ30Percent { get; set; }
        [XmlIgnore]
        public float GtQ30PercentLast10Cycles { get; set; }

        /// <summary>
        /// XmlSerializer needs this parameterless constructor; it leaves Read null, and because
        /// Read has a private setter and is ignored for XML, only the other constructor ever sets
        /// it.
        /// </summary>
        public ReadSummary()
        {
            SummaryByLane = new List<LaneSummary>();            
        }
        public ReadSummary(Read read)
        {
            this.Read  = read;
            SummaryByLane = new List<LaneSummary>();  
        }
        
    }
}

/*
 * Holds run-wide summary figures, both over all reads and over non-indexed reads only, plus one
 * ReadSummary per read, and writes them as XML with root element RunSummary. Scalar figures become
 * attributes and the per-read list becomes child elements, while CycleStatus and the Last10Cycles
 * values are not written.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using InterOp.Model;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;
using System.Xml;
using System.IO;

namespace InterOp.Model.Summary
{
    [XmlRoot(ElementName = "RunSummary", IsNullable = false)]
    [Serializable]
    public class RunMetricsSummary
    {
        [XmlIgnore]
        public CycleStatusSummary CycleStatus { get; set; }
        public List<ReadSummary> SummaryByRead { get; set; }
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

        //Non-indexed Summary stats
        [XmlAttribute("NonIndexedProjectedTotalYield")]
        public float NonIndexedYieldTotalGProjected { get; set; }
        [XmlAttribute("NonIndexedYieldTotalG")]
        public float NonIndexedYieldTotalG { get; set; }
        [XmlAttribute("NonIndexedErrRate")]
        public float NonIndexedErrorRate { get; set; }
        [XmlAttribute("NonIndexedFirstCycleInt")]
        public float NonIndexedIntensityC1 { get; set; }
        [XmlAttribute("NonIndexedPrcAlign")]
        public float NonIndexedAlignedPercent { get; set; }
        [XmlAttribute("NonIndexedPrcGtQ30")]
        public float NonIndexedGtQ30Percent { get; set; }
        [XmlIgnore]
        public float NonIndexedGtQ30PercentLast10Cycles { get; set; }

        /// <summary>
        /// Starts SummaryByRead empty so reads can be appended at once; this public parameterless
        /// constructor is also what XmlSerializer requires.
        /// </summary>
        public RunMetricsSummary()
        {
            SummaryByRead = new List<ReadSummary>();
        }
        /// <summary>
        /// Treats outputStream as a file path, creating the file or truncating an existing one,
        /// then serializes the whole object into it; the using block closes the file even when
        /// serialization throws.
        /// </summary>
        public void Save(string outputStream)
        {
            using (FileStream writer = new FileStream(outputStream, FileMode.Create, FileAccess.Write))
            {
                // The serializer is built for the RunMetricsSummary type on each call, so
                // derived-type instances are written only with the base members' mapping.
                XmlSerializer serializer = new XmlSerializer(typeof(RunMetricsSummary));
                serializer.Serialize(writer, this);
            }
        }
    }
}

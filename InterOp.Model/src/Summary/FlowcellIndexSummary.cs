using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace InterOp.Model.Summary
{
    /// <summary>
    /// This class is used to hold a summary of the probe metrics
    /// </summary>
    [Serializable]
    public class FlowcellIndexSummary
    {
        /// <summary>
        /// Gets or sets the Lane Summaries
        /// </summary>
        public List<LaneIndexSummary> LaneIndexSummaries { get; set; }

        /// <summary>
        /// Writes a Xml file of the IndicesSummary
        /// </summary>
        /// <param name="outputStream">the path to the xml file</param>
        public void Save(string outputStream)
        {
            // FileMode.Create truncates an existing file. The parameter is a file path, not a
            // stream.
            using (var xmlStream = new FileStream(outputStream, FileMode.Create, FileAccess.Write ))
            {
                // XmlSerializer needs public parameterless constructors and public read/write
                // members on every type it serializes. Keep that true for LaneIndexSummary and its
                // children.
                var xs = new XmlSerializer(typeof (FlowcellIndexSummary));
                xs.Serialize(xmlStream, this);
            }
        }
    }
}

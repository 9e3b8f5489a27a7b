using System.Xml.Serialization;

namespace InterOp.Model.Summary
{
    /// <summary>
    /// Encapulates data for a single lane.
    /// </summary>
    public class LaneSummary
    {
        /// <summary>
        /// Gets or sets the lane.
        /// </summary>
        /// <value>The lane.</value>
        [XmlAttribute("key")]
        public int Lane { get; set; }
        /// <summary>
        /// Number of tiles
        /// </summary>
        [XmlAttribute("TileCount")]
        public int NumTiles { get; set; }
        /// <summary>
        /// Cluster Density statistics
        /// </summary>
        public StatsStruct Density { get; set; }
        /// <summary>
        /// Cluster Count statistics
        /// </summary>
        public StatsStruct ClusterCount { get; set; }
        /// <summary>
        /// Cluster Count after filtering statistics
        /// </summary>
        public StatsStruct ClustersCountPf { get; set; }
        /// <summary>
        /// Cluster Density statistics
        /// </summary>
        public StatsStruct ClusterDensity { get; set; }
        /// <summary>
        /// Cluster Density after filtering statistics
        /// </summary>
        public StatsStruct ClusterDensityPf { get; set; }
        /// <summary>
        /// Cluster Density after filtering percent statistics
        /// </summary>
        public StatsStruct ClusterDensityPfPercent { get; set; }
        /// <summary>
        /// Phasing statistics
        /// </summary>
        public StatsStruct Phasing { get; set; }
        /// <summary>
        /// Prephasing statistics
        /// </summary>
        public StatsStruct PrePhasing { get; set; }
        /// <summary>
        /// Phix alignment percentage statistics
        /// </summary>
        public StatsStruct AlignedPercent { get; set; }
        /// <summary>
        /// Error rate statistics
        /// </summary>
        public StatsStruct ErrorRate { get; set; }
        /// <summary>
        /// Error rate calculated with 35 cycles statistics
        /// </summary>
        public StatsStruct ErrorRate35 { get; set; }
        /// <summary>
        /// Error rate calculated with 50 cycles statistics
        /// </summary>
        public StatsStruct ErrorRate50 { get; set; }
        /// <summary>
        /// Error rate calculated with 75 cycles statistics
        /// </summary>
        public StatsStruct ErrorRate75 { get; set; }
        /// <summary>
        /// Error rate calculated with 100 cycles statistics
        /// </summary>
        public StatsStruct ErrorRate100 { get; set; }
        /// <summary>
        /// Base A channel intensity statistics
        /// </summary>
        public StatsStruct IntensityC1 { get; set; }
        /// <summary>
        /// Cycle status statistics
        /// </summary>
        public CycleStatusSummary CycleStatus { get; set; }
        /// <summary>
        /// Number of reads, deprecated
        /// </summary>
        [XmlIgnore]
        public long Reads { get; set; }
        /// <summary>
        /// Number of reads after filtering, deprecated
        /// </summary>
        [XmlIgnore]
        public long ReadsPf { get; set; }
        /// <summary>
        /// Percentage of bases > Q30
        /// </summary>
        public float PrcGtQ30 { get; set; }
        /// <summary>
        /// Percentage of bases > Q30 within the last 10 cycles. 
        /// Note: The calculation for this is based on cycles that have the maximum value for the number of cycles
        /// if the cycle range is not contiguous or does not contain the last cycle, then this will not be calculated
        /// </summary>
        [XmlIgnore]
        public float PrcGtQ30Last10Cycles { get; set; }
        /// <summary>
        /// Yield Gbases
        /// </summary>
        public float YieldG { get; set; }
        /// <summary>
        /// Projected yield Gbases
        /// </summary>
        public float YieldGProjected { get; set; }

        /// <summary>
        /// Basic blank constructor
        /// </summary>
        public LaneSummary() { }

        /// <summary>
        /// Consructor
        /// </summary>
        /// <param name="lane">Lane number</param>
        public LaneSummary(int lane)
        {
            // Every StatsStruct and the CycleStatus property stay null until assigned.
            // XmlSerializer omits null elements, so unset statistics are absent from the output
            // rather than written as zeros.
            Lane = lane;
        }
    }
}

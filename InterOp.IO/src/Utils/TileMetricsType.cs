using System;

namespace InterOp.IO.Utils
{
    /// <summary>
    /// Metric Record types
    /// </summary>
    public enum TileMetricsType : UInt16
    {
        /// <summary>
        /// Cluster density
        /// </summary>
        ClusterDensity = 0x64,
        /// <summary>
        /// Cluster density - Pf
        /// </summary>
        ClusterDensityPf = 0x65,
        /// <summary>
        /// Cluster Count
        /// </summary>
        ClusterCount = 0x66,
        /// <summary>
        /// Cluster Count - Pf
        /// </summary>
        ClusterCountPf = 0x67,
        /// <summary>
        /// Phasing
        /// </summary> 
        Phasing = 0xC8,
        /// <summary>
        /// Prephasing
        /// </summary>
        Prephasing = 0xC9,
        /// <summary>
        /// Percent Aligned
        /// </summary>
        PercentAligned = 0x12C,
        /// <summary>
        /// Control Lane
        /// </summary>
        ControlLane = 0x190
    };
}

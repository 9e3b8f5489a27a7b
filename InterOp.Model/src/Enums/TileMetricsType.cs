namespace InterOp.Model.Enums
{
    //Note that in NextSeq .tile files, per-cycle values can have any of the keys assigned to per-tile ones
    //  instead. Per-cycle keys mean:
    //  200: "% Prephasing"
    //  201: "% Phasing"
    //  300: "% Aligned"

    /// <summary>
    /// Tile metrics types in the InterOps file
    /// </summary>
    public enum TileMetricsType : ushort
    {
        /// <summary>
        /// Gets the type of the tile metric for cluster density.  Applicable to post-HCS
        /// </summary>
        /// <value>
        /// The type of the tile metric cluster density.
        /// </value>
        ClusterDensity = 100,

        /// <summary>
        /// Gets the type of the tile metric for cluster density pf.
        /// </summary>
        /// <value>
        /// The type of the tile metric cluster density pf.
        /// </value>
        ClusterDensityPf = 101,

        /// <summary>
        /// Gets the type of the tile metric for cluster count.  Applicable to pre-HCS versions
        /// </summary>
        /// <value>
        /// The type of the tile metric cluster count.
        /// </value>
        ClusterCount = 102,

        /// <summary>
        /// Gets the type of the tile metric for cluster count pf.
        /// </summary>
        /// <value>
        /// The type of the tile metric cluster count pf.
        /// </value>
        ClusterCountPf = 103,

        /// <summary>
        /// Gets the type of the tile metric for phasing.
        /// </summary>
        /// <value>
        /// The type of the tile metric phasing.
        /// </value>
        Phasing = 200,

        /// <summary>
        /// Gets the type of the tile metric for prephasing.
        /// </summary>
        /// <value>
        /// The type of the tile metric prephasing.
        /// </value>
        Prephasing = 201,

        /// <summary>
        /// Gets the type of the tile metric for percent aligned.
        /// </summary>
        /// <value>
        /// The type of the tile metric percent aligned.
        /// </value>
        PercentAligned = 300,

        /// <summary>
        /// Gets the type of the lane defined as control.
        /// </summary>
        /// <value>
        /// The type of the tile metric control lane.
        /// </value>
        ControlLane = 400,

        /// <summary>
        /// Name the tile metrics writer uses for cluster density pf.
        /// </summary>
        ClusterPassingFilterDensity = ClusterDensityPf,

        /// <summary>
        /// Percent of bases at or above Q30, one code per read from here; no code the reader maps
        /// to another value.
        /// </summary>
        PercentGT30 = 500
    }
}

namespace InterOp.Model.Enums
{  
    /// <summary>
    /// Surface for a given Flowcell Tile
    /// </summary>
    public enum Surface
    {
        //A value of 0 may also be specified, and means something different depending on the instrument:
        //MiSeq: The tile is not present in the flow cell, so this tile should be discarded.
        //HiSeq: There is only one surface in the flow cell, so the tile should not be surface-filtered.
        //NextSeq: The flow cell has two surfaces but this tile was imaged on only one surface.

        /// <summary>
        /// Top surface of the flowcell
        /// </summary>
        Top = 1,

        /// <summary>
        /// Bottom surface of the flowcell
        /// </summary>
        Bottom
    }
}

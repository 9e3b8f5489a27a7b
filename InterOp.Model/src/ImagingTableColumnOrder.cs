/*
 * Gives each imaging table column a position index by declaration order, from Lane at 0 to
 * ColorMatrix at 33.
 */
namespace InterOp.Model
{
    /// <summary>
    /// Inserting or reordering members changes the index of every column after it, so code that
    /// indexes columns by these values changes with it.
    /// </summary>
    public enum ImagingTableColumnOrder : int
    {
        Lane,
        Tile,
        Cycle,
        DensityKPermm2,
        DensityPfKPermm2,
        ClusterCountK,
        ClusterCountPfK,
        PercentPassFilter,
        PercentAligned,
        PercentPhasing,
        PercentPrephasing,
        ErrorRate,
        PercentGreaterThanQ20,
        PercentGreaterThanQ30,
        P90,
        PercentNoCalls,
        PercentBase,
        Fwhm,
        Corrected,
        Called,
        SignalToNoise,
        PercentPhasingWeight,
        PercentPrephasingWeight,
        MinimumContrast,
        MaximumContrast,
        Time,
        Read,
        Surface,
        Swath,
        Section,
        TileNumber,
        AffineTransform,
        SubtileOffsets,
        ColorMatrix
    }
}

using System.Collections.Generic;
using InterOp.Model.Enums;

namespace InterOp.Model
{
    /// <summary>
    /// Encapsulates a flowcell
    /// </summary>
    public class Flowcell 
    {
        /// <summary>
        /// Name of the flow cell
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// The method used to determine how the flowcell is named
        /// </summary>
        public TileNamingMethod TileNamingMethod { get; set; }

        /// <summary>
        /// Number of lanes on the flow cell
        /// </summary>
        public int LaneCount { get; set; }

        /// <summary>
        /// Number of surfaces
        /// </summary>
        public int SurfaceCount { get; set; }

        /// <summary>
        /// Number of swaths
        /// </summary>
        public int SwathCount { get; set; }

        /// <summary>
        /// Number of tiles
        /// </summary>
        public int TileCount { get; set; }

        /// <summary>
        /// Number of sections per lane
        /// </summary>
        public int SectionPerLane { get; set; }

        /// <summary>
        /// Number of lanes per section
        /// </summary>
        public int LanePerSection { get; set; }

        /// <summary>
        /// Number of imaging channels
        /// </summary>
        public List<string> ImageChannels { get; set; }

        /// <summary>
        /// List of tile names
        /// </summary>
        public List<string> Tiles { get; set; }
    }
}

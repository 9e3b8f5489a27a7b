using System;
using InterOp.Model.Metrics;

namespace InterOp.Model
{
    /// <summary>
    /// A record of the cluster issues such as missed clusters and shifters and if the tile has clusters that were not computable
    /// </summary>
    public class RunIssues
    {
        /// <summary>
        /// Lane number
        /// </summary>
        public int Lane;
        /// <summary>
        /// Tile number
        /// </summary>
        public int Tile;
        /// <summary>
        /// Cycle of the run
        /// </summary>
        public int Cycle;
        /// <summary>
        /// Surface number
        /// </summary>
        public int Surface;
        /// <summary>
        /// Swath number
        /// </summary>
        public int Swath;
        /// <summary>
        /// Section number
        /// </summary>
        public int Section;
        /// <summary>
        /// Tile number
        /// </summary>
        public int TileNumber;
        /// <summary>
        /// Array of issues for each issue type
        /// </summary>
        public bool[] Issues;
    }
}

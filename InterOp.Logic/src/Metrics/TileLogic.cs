using InterOp.Model;
using InterOp.Model.Enums;
using System;

namespace InterOp.Logic.Metrics
{
    /// <summary>
    /// Represents static methods that determine the various parts of a tile location, as well as methods to get other
    /// tile specific values (e.g. naming method specific values of a tile)
    /// </summary>
    public static class TileLogic
    {
        #region Physical Tile Calculator Methods

        /// <summary>
        /// Gets the physical location of this tile relative to all the tiles of the flowcell (by using the TileNamingMethod of the flowcell).
        /// </summary>
        /// <param name="tile">The actual number of a tile on an imaged cluster generating instrument.</param>
        /// <returns>0-based number representing the position of this tile based on all the tiles of the flowcell using its TileNamingMethod.</returns>
        public static int GetPhysicalTileLocation(int tile, bool showAllSurf, Flowcell flowcell)
        {
            // Swath count for one surface; when all surfaces are shown, surface 2 swaths are moved
            // past surface 1 by this much.
            int surfaceDiff = flowcell.SwathCount;

            int swathPos = 0;  // position within a set of swaths (MinISeq)
            int sectionPos = 0;
 
            if (flowcell.TileNamingMethod == Model.Enums.TileNamingMethod.FourAndEightDigit)
            {  // Nextseq/Novaseq tile naming format
                // Gets the hundreds digit, the section; e.g. 11406 gives 4.
                int pos = ((tile % 1000) - (tile % 100)) / 100;
                // Sections 4 and 6 are swapped before use, so section 4 is placed where 6 would be
                // and the other way round.
                if (pos == 4)
                {
                    pos = 6;
                }
                else if (pos == 6)
                {
                    pos = 4;
                }

                // 0-based section index; the modulo keeps it under SectionPerLane.
                pos = (pos - 1) % flowcell.SectionPerLane;

                // Thousands digit minus 1 gives the 0-based swath; e.g. 11406 gives 0.
                swathPos = (int)(Math.Floor((tile % 10000) / 1000f) - 1);
                if (showAllSurf && (int)(Math.Floor(tile / 10000f)) == 2)
                {
                    swathPos += surfaceDiff;
                }
                // Sections are laid out one after another, each TileCount wide; e.g. section index
                // 1, TileCount 14, tile ending 06 gives 20.
                sectionPos = (pos * flowcell.TileCount + tile % 100);
            }
            else if (flowcell.TileNamingMethod == Model.Enums.TileNamingMethod.ThreeDigit)
            {
                // Hundreds digit minus 1 gives the 0-based swath; e.g. 1205 gives 1.
                swathPos = (int)(Math.Floor((tile % 1000) / 100f) - 1);
                if (showAllSurf && (int)(Math.Floor((tile / 1000f))) == 2)
                {
                    swathPos += surfaceDiff;
                }
                // The last two digits start at 1, so this position is not 0-based as the summary
                // says.
                sectionPos = (tile % 100);
            }
            else
            {
                swathPos = 0;
                // Other naming methods use the tile number as is, in one swath.
                sectionPos = (tile);
            }

            // Each swath spans SectionPerLane*TileCount slots; e.g. swath 1, 3 sections, 14 tiles,
            // section position 20 gives 62.
            return swathPos * (flowcell.SectionPerLane * flowcell.TileCount) + (sectionPos);
        }

        /// <summary>
        /// The DOT digit which is last 3 (miseq, nextseq - following methodology, not 2500) or 4 (hiseq) digits
        /// </summary>
        /// <returns>The normalized value related to position of this tile.</returns>
        public static int GetTileNumber(int tile)
        {
            // The last two digits of the tile for every naming method.
            return tile % 100;
        }

        /// <summary>
        /// Hiseq 4 digit naming does not have a section number, so if this is called on a HiSeq tile this will return a value for the min int32 value.
        /// </summary>
        /// <returns>Number representing the Section or min int32 if section is meaningless (e.g. method == Hiseq)</returns>
        public static int GetSection(int tile, TileNamingMethod method)
        {
            if (method == TileNamingMethod.FourAndEightDigit)
            {
                // Hundreds digit; e.g. 11406 gives 4.
                return ((tile / 100) % 10);
            }

            // There are no sections for this naming method
            return int.MinValue;
        }

        /// <summary>
        /// For FourAndEightDigit the digits above the four lowest; otherwise the digits above the
        /// three lowest. E.g. 11406 gives 1, 2105 gives 2.
        /// </summary>
        public static int GetSurface(int tile, TileNamingMethod method)
        {
            if (method == TileNamingMethod.FourAndEightDigit)
            {
                return (tile / 10000);  
            }

            return (tile / 1000);  
        }

        /// <summary>
        /// For FourAndEightDigit the thousands digit, otherwise the hundreds digit; e.g. 11406
        /// gives 1, 2105 gives 1.
        /// </summary>
        public static int GetSwath(int tile, TileNamingMethod method)
        {
            if (method == TileNamingMethod.FourAndEightDigit)
            {
                return ((tile / 1000) % 10);
            }

            return ((tile / 100) % 10);
        }

        #endregion
    }
}

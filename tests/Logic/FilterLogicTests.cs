/*
 * Checks tile filtering and physical tile location for four- and five-digit tile names. Run builds
 * a two-lane run with the same tile numbers in both lanes. Tiles turns GetFilteredTileSet for
 * density into a sorted array of tile numbers, so a tile kept in both lanes appears twice when no
 * lane filter is set.
 */
using System.Collections.Generic;
using System.Linq;
using InterOp.Logic.Metrics;
using InterOp.Logic.Utils;
using InterOp.Model;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;
using Xunit;

namespace Tests.Logic
{
    public class FilterLogicTests
    {
        static RunMetrics Run(TileNamingMethod method, params int[] tiles)
        {
            var rm = new RunMetrics();
            // LaneCount 2 matches the two lanes added below. The swath, section and tile counts
            // feed the physical-location figures checked in the last test.
            rm.Run.Flowcell = new Flowcell { LaneCount = 2, TileNamingMethod = method, SwathCount = 3, SectionPerLane = 6, TileCount = 14 };
            foreach (var lane in new[] { 1, 2 })
                foreach (var tile in tiles)
                    rm.TileMetricData.AddMetric(new TileMetric(lane, tile));
            return rm;
        }

        static int[] Tiles(RunMetrics rm, FilterOptions options)
        {
            // Sorting makes each assertion independent of the order in which the set returns its
            // tiles.
            return rm.GetFilteredTileSet(MetricType.Density, options).Select(p => p.Value).OrderBy(t => t).ToArray();
        }

        [Fact]
        public void FourDigitTilesFilterBySurfaceSwathAndLane()
        {
            var rm = Run(TileNamingMethod.FourDigit, 1101, 1201, 2101);
            // 2101 is the only tile whose leading digit is 2 (bottom surface), and it exists in
            // both lanes, so it appears twice.
            Assert.Equal(new[] { 2101, 2101 }, Tiles(rm, new FilterOptions { Surface = Surface.Bottom }));
            // Only 1201 has 2 as its second digit (its swath), and the lane filter keeps a single
            // copy.
            Assert.Equal(new[] { 1201 }, Tiles(rm, new FilterOptions { Swath = 2, Lane = 2 }));
            Assert.Equal(new[] { 1101, 1201 }, Tiles(rm, new FilterOptions { Surface = Surface.Top, Lane = 1 }));
            // Four-digit names carry no section, so a section filter keeps nothing.
            Assert.Empty(Tiles(rm, new FilterOptions { Section = 1 }));
        }

        [Fact]
        public void FiveDigitTilesFilterBySurfaceSwathAndSection()
        {
            var rm = Run(TileNamingMethod.FiveDigit, 11406, 12203, 21406);
            // The test reads five-digit names as surface, swath, section and a two-digit tile
            // number, so 11406 is surface 1, swath 1, section 4, tile 6.
            Assert.Equal(new[] { 21406 }, Tiles(rm, new FilterOptions { Surface = Surface.Bottom, Lane = 1 }));
            Assert.Equal(new[] { 12203 }, Tiles(rm, new FilterOptions { Swath = 2, Lane = 1 }));
            Assert.Equal(new[] { 11406, 21406 }, Tiles(rm, new FilterOptions { Section = 4, Lane = 2 }));
            Assert.Equal(new[] { 11406 }, Tiles(rm, new FilterOptions { Section = 4, Surface = Surface.Top, TileNumber = 6, Lane = 1 }));
        }

        [Fact]
        public void PhysicalLocationFollowsTheNamingMethod()
        {
            var fc = new Flowcell { SwathCount = 3, SectionPerLane = 6, TileCount = 14, TileNamingMethod = TileNamingMethod.FiveDigit };
            // Section 4 is laid out where 6 would be: (6 - 1) * 14 + 6.
            Assert.Equal(76, TileLogic.GetPhysicalTileLocation(11406, true, fc));
            // Surface 2 swaths follow the three of surface 1, then section 2: (1 + 3) * 6 * 14 + 1 * 14 + 5.
            Assert.Equal(355, TileLogic.GetPhysicalTileLocation(22205, true, fc));
            // With one section per lane and four-digit naming, the section term drops out of the
            // location.
            fc.SectionPerLane = 1;
            fc.TileNamingMethod = TileNamingMethod.FourDigit;
            // 2205 is surface 2, swath 2, tile 5. Counting both surfaces, (2 - 1) + 3 = 4 swaths
            // precede it, which gives 4 * 14 + 5 = 61.
            Assert.Equal(4 * 14 + 5, TileLogic.GetPhysicalTileLocation(2205, true, fc));
            // With the flag false the surface is left out, giving (2 - 1) * 14 + 5 = 19.
            Assert.Equal(1 * 14 + 5, TileLogic.GetPhysicalTileLocation(2205, false, fc));
        }
    }
}

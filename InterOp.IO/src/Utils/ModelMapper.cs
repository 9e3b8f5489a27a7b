using System.Collections.Generic;
using InterOp.IO.Read.Serialized;
using InterOp.Model;
using InterOp.Model.Enums;

namespace InterOp.IO.Utils
{
    public static class ModelMapper
    {
        public static InterOp.Model.Flowcell Map(InterOp.IO.Read.Serialized.Flowcell f)
        {
            // Counts below 1, including 0 from missing attributes, are raised to 1. With no
            // TileSet, naming is Unknown (found later from the data) with no tiles. Enum.Parse is
            // case-sensitive and throws on a missing or unknown convention.
            var flowcell = new InterOp.Model.Flowcell
            {
                LaneCount = System.Math.Max(1, f.LaneCount),
                SurfaceCount = System.Math.Max(1, f.SurfaceCount),
                SwathCount = System.Math.Max(1, f.SwathCount),
                TileCount = System.Math.Max(1, f.TileCount),
                SectionPerLane = System.Math.Max(1, f.SectionPerLane),
                LanePerSection = System.Math.Max(1, f.LanePerSection),
                TileNamingMethod = f.TileSet == null ? TileNamingMethod.Unknown : (TileNamingMethod)System.Enum.Parse(typeof(TileNamingMethod), f.TileSet.TileNamingConvention),
                Tiles = f.TileSet != null ? f.TileSet.Tiles : new List<string>()
            };

            return flowcell;
        }

        /// <summary>
        /// Cycles are numbered from 1 and run on consecutively in list order. Example: reads of
        /// 151, 8 and 151 cycles span 1-151, 152-159 and 160-310. A Number of 0 is overwritten on
        /// the input object with the read's 1-based position. A null IsIndexedRead throws.
        /// </summary>
        public static List<InterOp.Model.Read> Map(List<InterOp.IO.Read.Serialized.Read> runInfoReads)
        {
            var reads = new List<InterOp.Model.Read>();
            var cycle = 1;
            foreach (var r in runInfoReads)
            {
                if (r.Number == 0) r.Number = reads.Count + 1; // just in case Number is not present and defaulted to zero
                reads.Add(new InterOp.Model.Read(r.Number, cycle, cycle + r.NumCycles - 1, r.IsIndexedRead.Trim().ToUpper() == "Y"));
                cycle += r.NumCycles;

            }
            return reads;
        }

        /// <summary>
        /// A null input gives null.
        /// </summary>
        public static ImageDimension Map(ImageDimensions id)
        {
            return null != id
                ? new ImageDimension {Width = id.Width, Height = id.Height}
                : null;
        }
    }
}

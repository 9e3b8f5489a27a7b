/*
 * TileMetric holds one lane and tile's cluster figures and int-keyed percentages. TileMetricProxy
 * carries a single key and value tagged with lane, tile and read. TileMetricSet collects
 * TileMetric objects by lane and tile and keeps the distinct tile numbers it has seen.
 */
using System.Collections.Generic;
using System.Linq;
using InterOp.Model.Metrics;
using InterOp.Model.Enums;

namespace InterOp.Model.Metrics
{
    public class TileMetric : BaseMetric
    {
        /// <summary>
        /// NaN marks a cluster value that was never set, so an unset value stays distinct from a
        /// real zero.
        /// </summary>
        public float ClusterDensity = float.NaN;
        public float ClusterDensityPf = float.NaN;
        public float ClusterCount = float.NaN;
        public float ClusterCountPf = float.NaN; 

        /// <summary>
        /// Each int key holds at most one value; a missing key means no value was recorded for it.
        /// </summary>
        public Dictionary<int, float> PercentAligned = new Dictionary<int,float>();
        public Dictionary<int, float> PercentPhasing = new Dictionary<int, float>();
        public Dictionary<int, float> PercentPrephasing = new Dictionary<int, float>();

        public int LatestExtractedCycle;
        public int LatestCalledCycle;
        public int LatestQScoredCycle;
        public int LatestErrorCycle;

        public TileMetric(int lane, int tile) : base(lane, tile){}
    }

    public class TileMetricProxy : BaseReadMetric
    {
        public TileMetricsType Key;
        public float Value;

        public TileMetricProxy(int lane, int tile, int read) : base(lane, tile, read){}
	}

    public class TileMetricSet : BaseMetricSet<TileMetric>
    {
        public int ControlLane { get; set; }
        public List<int> Tiles { get; set; }

        public TileMetricSet()
        {
            Tiles = new List<int>();
        }

        /// <summary>
        /// Stores the metric under the key built from lane and tile, then lists the tile number
        /// once; tile 1101 in lanes 1 and 2 appears once in Tiles. Contains scans the list, so each
        /// add takes time linear in the number of distinct tiles.
        /// </summary>
        public override void AddMetric(TileMetric metric)
        {
            AddMetric(GetKey(metric.Lane, metric.Tile), metric);
            if (!Tiles.Contains(metric.Tile))
                Tiles.Add(metric.Tile);   
        }
    }
}

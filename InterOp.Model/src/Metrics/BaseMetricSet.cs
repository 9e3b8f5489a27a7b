using System;
using System.Collections.Generic;
using System.Linq;

namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Container that applies to a set of metrics 
    /// </summary>
    /// <typeparam name="T">Type of metric stored, specifically dervived from BaseMetric</typeparam>
    public class BaseMetricSet<T> where T : BaseMetric
    {
        /// <summary>
        /// The version number that was saved
        /// </summary>
        public byte Version { get; set; }

        /// <summary>
        /// Whether the run folder had the file this set is read from
        /// </summary>
        public bool DataSourceExists { get; set; }

        /// <summary>
        /// returns all metrics in the set
        /// </summary>
        public IEnumerable<T> AllMetrics 
        {
            get
            {
                // This is a live view of the dictionary. Adding a metric while a caller enumerates
                // it throws InvalidOperationException.
                return Lookup.Values;
            }
        }

        /// <summary>
        /// returns all keys currently present in the set
        /// </summary>
        public IEnumerable<long> AllKeys
        {
            get
            {
                return Lookup.Keys;
            }
        }

        /// <summary>
        /// Whether the set contains any metrics
        /// </summary>
        public bool HasData { get { return Lookup.Values.Count > 0; } }

        /// <summary>
        /// Lookup for faster access to metrics
        /// </summary>
        protected Dictionary<long, T> Lookup = new Dictionary<long, T>();
        /// <summary>
        /// Built once on the first GetTiles call and never cleared. Metrics added afterwards do not
        /// appear in its tile lists.
        /// </summary>
        private readonly Dictionary<int, List<int>> _tileLookup = new Dictionary<int, List<int>>();  //memoize the list of tiles

        /// <summary>
        /// Retrieves the metric associated with the lane and tile
        /// </summary>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <returns>The metric associated with the lane and tile</returns>
        public virtual T GetMetric(int lane, int tile)
        {
            return GetMetric(GetKey(lane, tile));
        }

        /// <summary>
        /// Get metric by a key.  Use GetKey(lane, tile) or GetKey(lane, tile, cycle).
        /// </summary>
        /// <param name="key">The key associated with the metric</param>
        /// <returns>The metric for the specified key</returns>
        public T GetMetric(long key)
        {
            // A missing key returns null instead of throwing, so callers must check the result.
            if (!Lookup.ContainsKey(key))
                return default(T);
            return Lookup[key];
        }

        /// <summary>
        /// Add a metric to a set
        /// </summary>
        /// <param name="metric">The metric to be added</param>
        public virtual void AddMetric(T metric)
        {
            AddMetric(GetKey(metric.Lane, metric.Tile), metric);
        }

        /// <summary>
        /// Add a metric to the set given a specific key
        /// </summary>
        /// <param name="key">The key associated with the metric</param>
        /// <param name="metric">The metric to be added</param>
        protected void AddMetric(long key, T metric)
        {
            // Assigning by indexer overwrites silently. A second metric with the same key replaces
            // the first instead of raising a duplicate error.
            Lookup[key] = metric;
        }

        /// <summary>
        /// Generates a unique key from the lane and tile number
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <param name="tile">The tile number</param>
        /// <returns>The key associated with the lane and tile</returns>
        public long GetKey(int lane, int tile)
        {
            // Lane takes bits 0-5, so it is only unique for lanes 0-63, and tile is shifted up
            // from bit 6. Example: lane 3, tile 1101 gives 3 | (1101 << 6) = 70467. A lane of 64
            // or more, or a negative value, would overlap the tile bits and collide.
            return lane | (long)tile << 6;
        }

        /// <summary>
        /// Generates a unique key from the lane, tile, and cycle number
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <param name="tile">The tile number</param>
        /// <param name="cycle">The cycle</param>
        /// <returns>The key associated with the lane tile and cycle</returns>
        public long GetKey(int lane, int tile, int cycle)
        {
            // Cycle starts at bit 32, so tile must fit in 26 bits (below 67,108,864) to keep clear
            // of the cycle bits. Example: lane 1, tile 2, cycle 5 gives 129 | (5 << 32) =
            // 21474836609.
            return (GetKey(lane, tile)) | ((long)cycle << 32);
        }

        /// <summary>
        /// Generates a unique key from the lane, tile, and cycle number, and an enumerated value.
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <param name="tile">The tile number</param>
        /// <param name="cycle">The cycle number</param>
        /// <param name="enumValue">Additional enumerated value used to specify extra characteristics that need to be uniquely identified</param>
        /// <returns>The key associated with the lane, tile, cycle, and enumerator.</returns>
        public long GetKey(int lane, int tile, int cycle, int enumValue)
        {
            // The enum value starts at bit 48, so cycle must stay below 65536 or its high bits
            // merge with the enum bits. Negative inputs are sign-extended to long and would
            // corrupt every field above them.
            return GetKey(lane, tile, cycle) | ((long) enumValue << 48);
        }

        /// <summary>
        /// Determine if a set contains given key
        /// </summary>
        /// <param name="key">The key to find</param>
        /// <returns>Whether or not the set contains the key</returns>
        protected bool HasMetric(long key)
        {
            return Lookup.ContainsKey(key);
        }

        /// <summary>
        /// Determine if a set contains a lane, tile pair
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <param name="tile">The tile number</param>
        /// <returns>Whether or not the set contains the lane, tile pair.</returns>
        public bool HasMetric(int lane, int tile)
        {
            return HasMetric(GetKey(lane, tile));
        }

        /// <summary>
        /// Get all metrics that have a corresponding lane
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <returns>A list of metrics in a specific lane.</returns>
        public IEnumerable<T> GetMetricsInLane(int lane)
        {
            return from m in Lookup.Values
                   where m.Lane == lane
                   select m;
        }

        /// <summary>
        /// Get a list of the lanes
        /// </summary>
        /// <returns>A list of lanes in the set.</returns>
        public List<int> GetLanes()
        {
            var laneSet  = new List<int>();
            // The filter runs lazily while the loop adds to laneSet, so each lane is kept once, in
            // the order of first appearance. Cost is quadratic in the number of metrics.
            foreach (KeyValuePair<long, T> metric in Lookup.Where(metric => !laneSet.Contains(metric.Value.Lane)))
            {
                laneSet.Add(metric.Value.Lane);
            }
            return laneSet;
        }

        /// <summary>
        /// Get the list of tiles associated with the given lane number.
        /// </summary>
        /// <param name="lane">The lane number</param>
        /// <returns>A list of tiles in a specific lane.</returns>
        public List<int> GetTiles(int lane)
        {
            // An empty set leaves the memo empty, so it is rebuilt on each call until data exists.
            if (!_tileLookup.Any())
            {
                foreach (T m in AllMetrics)
                {
                    if (_tileLookup.ContainsKey(m.Lane))
                    {
                        if (!_tileLookup[m.Lane].Contains(m.Tile))
                            _tileLookup[m.Lane].Add(m.Tile);
                    }
                    else
                    {
                        _tileLookup.Add(m.Lane, new List<int> { m.Tile });
                    }
                }
            }
            if (!_tileLookup.ContainsKey(lane))
            {
                // An unknown lane returns a fresh empty list rather than null.
                return new List<int>();
            }
            // The cached list itself is returned, so a caller that modifies it also changes later
            // results.
            return _tileLookup[lane];
        }
    }
}

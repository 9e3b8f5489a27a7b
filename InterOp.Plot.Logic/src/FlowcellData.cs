namespace InterOp.Plot.Logic
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// This class is used to store data associated with a Flowcell. This includes a collection of data and a description of how the data relates to tiles on the flowcell. 
    /// </summary>
    [DataContract]
    public class FlowcellData
    {
        /// <summary>
        /// Lane numbers default to 1..laneCount when laneValues is null; otherwise laneValues needs
        /// at least laneCount entries.
        /// </summary>
        public FlowcellData(int laneCount, int columnCount, int rowCount, int numXBins = 1, int numYBins = 1, int[] laneValues = null)
        {
            this.Axis = new Axis();
            this.LaneCount = laneCount;
            this.ColumnCount = columnCount;
            this.RowCount = rowCount;
            this.NumXBins = numXBins;
            this.NumYBins = numYBins;

            // For each lane, add a 2d of tile values and another 2d of tile names.
            this.TileValuesByLane = new float[LaneCount][][][];
            this.TileNamesByLane = new string[LaneCount][];
            this.LaneValues = new int[LaneCount];
            // Tiles are stored flat, one slot per column and row; a 2 by 3 layout gives six tile
            // slots per lane.
            int tileCount = columnCount * rowCount;
            for (int lane = 0; lane < LaneCount; ++lane)
            {
                if (laneValues == null)
                {
                    this.LaneValues[lane] = lane + 1;
                }
                else
                {
                    this.LaneValues[lane] = laneValues[lane];
                }

                this.TileValuesByLane[lane] = new float[tileCount][][];
                for (int tile = 0; tile < tileCount; ++tile)
                {
                    // Every tile gets an xBin by yBin grid, even with the default single bin.
                    this.TileValuesByLane[lane][tile] = new float[NumXBins][];

                    for (int xBin = 0; xBin < NumXBins; ++xBin)
                        this.TileValuesByLane[lane][tile][xBin] = new float[NumYBins]; 
                }
                this.TileNamesByLane[lane] = new string[tileCount];
            }
        }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string Subtitle { get; set; }

        [DataMember]
        public int LaneCount { get; private set; }

        [DataMember]
        public int ColumnCount { get; set; }

        [DataMember]
        public int RowCount { get; set; }

        public int NumXBins { get; set; }
        public int NumYBins { get; set; }

        [DataMember]
        public Axis Axis { get; set; }

        [DataMember]
        public float[][][][] TileValuesByLane { get; set; }

        [DataMember]
        public string[][] TileNamesByLane { get; set; }

        public int[] LaneValues { get; set; }

        /// <summary>
        /// Uses the given data to configure the settings within the FlowcellData object
        /// </summary>
        /// <param name="lane"></param>
        /// <param name="physicalTile">TileLogic.GetPhysicalTileLocation()</param>
        /// <param name="tileName"></param>
        /// <param name="value">tile value</param>
        /// <returns> true if the tile was successfully added, false if there was an error with the given inputs</returns>
        public bool AddData(int lane, int physicalTile, string tileName, float value)
        {
            // Lane and tile are 1-based; out of range input returns false instead of throwing.
            if (lane < 1 || lane > LaneCount) { return false; }
            if (physicalTile < 1 || physicalTile > ColumnCount * RowCount) { return false; }

            // Writes only bin [0][0], which is the whole tile when there is one bin per axis.
            this.TileValuesByLane[lane - 1][physicalTile - 1][0][0] = value;
            this.TileNamesByLane[lane - 1][physicalTile - 1] = tileName;
            return true;
        }

        public bool AddData(int lane, int physicalTile, int xBin, int yBin, string tileName, float value)
        {
            if (lane < 1 || lane > LaneCount) { return false; }
            if (physicalTile < 1 || physicalTile > ColumnCount * RowCount) { return false; }
            // Bin indexes are 0-based, unlike lane and tile.
            if (xBin < 0 || xBin >= NumXBins) { return false; }
            if (yBin < 0 || yBin >= NumYBins) { return false; }

            this.TileValuesByLane[lane - 1][physicalTile - 1][xBin][yBin] = value;
            // The name is stored per tile, so every bin of one tile shares the last name written.
            this.TileNamesByLane[lane - 1][physicalTile - 1] = tileName;
            return true;
        }

        /// <summary>
        /// Scan the existing data for the min and max values. Use these to update the Axis object. 
        /// </summary>
        public void AutoScale()
        {
            this.Axis.Min = float.MaxValue;
            this.Axis.Max = float.MinValue;
            foreach (float[][][] tileValueByTile in TileValuesByLane)
            {
                foreach (float[][] tileValueByXBin in tileValueByTile)
                {
                    foreach (float[] tileValueTilesByBin in tileValueByXBin)
                    {
                        foreach (float value in tileValueTilesByBin)
                        {
                            // Zero is treated as no data and never affects the scale, so a real
                            // zero reading is ignored too.
                            if (value != 0)
                            {
                                this.Axis.Min = Math.Min(this.Axis.Min, value);
                                this.Axis.Max = Math.Max(this.Axis.Max, value);
                            }
                        }
                    }
                }
            }

            // If no nonzero value was found, both ends fall back to 0.
            this.Axis.Min = this.Axis.Min == float.MaxValue ? 0 : this.Axis.Min;
            this.Axis.Max = this.Axis.Max == float.MinValue ? 0 : this.Axis.Max;
        }
    }
}

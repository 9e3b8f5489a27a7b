using System;

namespace InterOp.Model
{
    /// <summary>
    /// Table of each Read and metric type
    /// </summary>
    public class TableEntry
    {
        /// <summary>
        /// Lane number
        /// </summary>
        public int Lane { get; set; }

        /// <summary>
        /// Tile number as defined by the reading method.
        /// </summary>
        public int Tile { get; set; }

        /// <summary>
        /// Cycle from 1 to numCycles
        /// </summary>
        public int Cycle { get; set; }

        #region Run Summary

        /// <summary>
        /// Tile number
        /// </summary>
        public int TileNumber { get; set; }

        /// <summary>
        /// Section number
        /// </summary>
        public int Section { get; set; }

        /// <summary>
        /// Surface number
        /// </summary>
        public int Surface { get; set; }

        /// <summary>
        /// Swath number
        /// </summary>
        public int Swath { get; set; }

        /// <summary>
        /// Read number from 1 to NumReads
        /// </summary>
        public int Read { get; set; }

        /// <summary>
        /// Cluster density in thousands per mm2
        /// </summary>
        public float DensityKPermm2 { get; set; }

        /// <summary>
        /// Pass filtered density in thousands per mm2
        /// </summary>
        public float DensityPfKPermm2 { get; set; }

        /// <summary>
        /// Total number of clusters
        /// </summary>
        public float ClusterCountK { get; set; }

        /// <summary>
        /// Total number of passing filter clusters in thousands 
        /// </summary>
        public float ClusterCountPfK { get; set; }

        /// <summary>
        /// Percent passing filter clusters
        /// </summary>
        public float PercentPassFilter { get; set; }
        
        /// <summary>
        /// Percent aligned to PhiX
        /// </summary>
        public float PercentAligned { get; set; }

        /// <summary>
        /// Percent FWHM phasing
        /// </summary>
        public float PercentPhasing { get; set; }

        /// <summary>
        /// Percent FWHM prephasing
        /// </summary>
        public float PercentPrephasing { get; set; }

        /// <summary>
        /// Time stamp of when collected this metric
        /// </summary>
        public DateTime Time { get; set; }
        #endregion

        #region Imaging

        /// <summary>
        /// Channel specific minimum contrast
        /// </summary>
        [ChannelAttribute]
        public UInt16[] MinimumContrast { get; set; }

        /// <summary>
        /// Channel specific maximum contrast
        /// </summary>
        [ChannelAttribute]
        public UInt16[] MaximumContrast { get; set; }

        /// <summary>
        /// 90 percentile
        /// </summary>
        [ChannelAttribute]
        public UInt16[] P90 { get; set; }
        #endregion

        #region PhiX

        /// <summary>
        /// Error rate for PhiX
        /// </summary>
        public float ErrorRate { get; set; }

        /// <summary>
        /// Percent with no call
        /// </summary>
        public float PercentNoCalls { get; set; }

        /// <summary>
        /// Percent of reads matching base
        /// </summary>
        [BaseAttribute]
        public float[] PercentBase { get; set; }

        /// <summary>
        /// Channel base full width half max
        /// </summary>
        [ChannelAttribute]
        public float[] Fwhm { get; set; }

        /// <summary>
        /// Number of bases corrected for phasing
        /// </summary>
        [BaseAttribute]
        public UInt16[] Corrected { get; set; }

        /// <summary>
        /// Number of bases called based on
        /// </summary>
        [BaseAttribute]
        public UInt16[] Called { get; set; }

        /// <summary>
        /// Average signal to noise ratio within a cycle
        /// </summary>
        public float SignalToNoise { get; set; }

        /// <summary>
        /// Percent of reads with a q-score of at least 20
        /// </summary>
        public float PercentGreaterThanQ20 { get; set; }

        /// <summary>
        /// Percent of reads with a q-score of at least 30
        /// </summary>
        public float PercentGreaterThanQ30 { get; set; } 
        #endregion

        #region RISCs

        /// <summary>
        /// PhiX-weighted signal percentage correcting for phasing
        /// </summary>
        [RalnedexUseOnly]
        public float PercentPhasingWeight { get; set; }

        /// <summary>
        /// PhiX-weighted signal percentage correcting for pre-phasing
        /// </summary>
        [RalnedexUseOnly]
        public float PercentPrephasingWeight { get; set; }

        /// <summary>
        /// Cluster specific affine offsets per channel used for registration
        /// </summary>
        [RalnedexUseOnly]
        [AffineTransformAttribute]
        [ChannelAttribute]
        public float[] AffineTransform { get; set; }

        /// <summary>
        /// Tile subtile offsets used for registration
        /// </summary>
        [RalnedexUseOnly]
        [ChannelAttribute]
        [SubtileOffsetAttribute]
        public float[] SubtileOffsets { get; set; }

        /// <summary>
        /// Color matrix used in color correction
        /// </summary>
        [RalnedexUseOnly]
        [ColorMatrixAttribute]
        public float[] ColorMatrix { get; set; }

        #endregion

        #region Thumbnails

        /// <summary>
        /// Base64 encoded PNG images of thumbnail image for each channel.  Not included in all v3 binary formats. 
        /// </summary>
        [ChannelAttribute]
        public string[] Thumbnail { get; set; }
        #endregion
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="lane">Lane number</param>
        /// <param name="tile">Tile number</param>
        /// <param name="cycle">Cycle or utilization</param>
        public TableEntry(int lane, int tile, int cycle)
        {
            Lane = lane;
            Tile = tile;
            Cycle = cycle;
            // Every field without a reading is set to its type's MinValue, so a consumer can tell
            // "never set" from a real zero. Compare against MinValue rather than testing for zero.
            TileNumber = int.MinValue;
            Section = int.MinValue;
            Surface = int.MinValue;
            Swath = int.MinValue;
            Read = int.MinValue;
            // Single.MinValue is the most negative float, not the smallest positive one, so an
            // unset value sorts below every real reading.
            DensityKPermm2 = Single.MinValue;
            DensityPfKPermm2 = Single.MinValue;
            ClusterCountK = Single.MinValue;
            ClusterCountPfK = Single.MinValue;
            PercentPassFilter = Single.MinValue;
            PercentNoCalls = Single.MinValue;
            PercentAligned = Single.MinValue;
            PercentPhasing = Single.MinValue;
            PercentPrephasing = Single.MinValue;
            // DateTime.MinValue marks a time that was never recorded.
            Time = DateTime.MinValue;
            ErrorRate = Single.MinValue;
            SignalToNoise = Single.MinValue;
            PercentGreaterThanQ20 = Single.MinValue;
            PercentGreaterThanQ30 = Single.MinValue;
            // The array properties are not initialized here and stay null until a reader fills
            // them. Check for null before indexing.
            PercentPhasingWeight = Single.MinValue;
            PercentPrephasingWeight = Single.MinValue;
        }
    }
}

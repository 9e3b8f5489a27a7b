namespace InterOp.Model.Metrics
{
    /// <summary>
    /// Container of Y-Distortion and X-Distortion.  Documentation from Ralnedex:
    /// 
    /// Distortion metrics reveal any inaccuracies in the overall estimated image geometry from all tiles. Using all of the registered control positions on all tiles in an image channel, distances from each
    /// location to its nearest image row and column are obtained. There is also a Z offset in the Distortion 
    /// metrics file that is reserved for future analytics. The process is carried out independently for 
    /// each channel and distinguished using the camera and channel fields.
    /// 
    /// Each distortion value corresponds to one column in the DenseAxisCount array. The distortion values 
    /// for a given Y or X index are specified by the array of values in Value.
    /// </summary>
    public class RunDistortion : BaseMetric
    {
        #region plot labels
        /// <summary>
        /// PlotInfo struct containing information 
        /// </summary>
        public struct PlotInfo
        {
            /// <summary>
            /// Name of the plot tab
            /// </summary>
            public string Name;
            /// <summary>
            /// X-axis Label of the plot
            /// </summary>
            public string XLabel;
            /// <summary>
            /// Y-axis lable of the plot
            /// </summary>
            public string YLabel;
        }

        /// <summary>
        /// Array of plot info. Will be two entries, one for the Y-Distortion and one for the X-Distortion
        /// </summary>
        static readonly PlotInfo[] PlotInfoArray = new[]
                                                      {
                                                          new PlotInfo
                                                              {
                                                                  // The order must match the DistortionType values:
                                                                  // GetInfo indexes this array by the enum cast to
                                                                  // int. Entry 0 is Y, entry 1 is X.
                                                                  Name = "Y-Distortion",
                                                                  XLabel = "Image Column",
                                                                  YLabel = "Distortion Offset"
                                                              },
                                                          new PlotInfo
                                                              {
                                                                  Name = "X-Distortion",
                                                                  XLabel = "Image Column",
                                                                  YLabel = "Distortion Offset"
                                                              }
                                                      };

        /// <summary>
        /// Gets the plot info
        /// </summary>
        /// <returns>The data for a specific plot type</returns>
        public PlotInfo GetInfo()
        {
            // A Type value outside 0-1 throws IndexOutOfRangeException.
            return PlotInfoArray[(int)Type];
        }
        #endregion

        /// <summary>
        /// Camera number
        /// </summary>
        public int Camera;

        /// <summary>
        /// Channel Number
        /// </summary>
        public int Channel;

        /// <summary>
        /// Y values or row
        /// </summary>
        public float[] YValues;

        /// <summary>
        /// X values or columns
        /// </summary>
        public float[] XValues;

        /// <summary>
        /// Distortion measurement type
        /// </summary>
        public DistortionType Type;

        /// <summary>
        /// Constructor
        /// </summary>
        public RunDistortion()
            : base(0,0) { }
    }
}

using InterOp.Model.Enums;
using System;

namespace InterOp.Logic.Utils
{
    /// <summary>
    /// Used to summarize various filter options that can be applied to metrics.  Used mostly for filtering plots.
    /// </summary>
    public class FilterOptions
    {
        /// <summary>
        /// Value of null indicates that there is no lane filter
        /// </summary>
        public int? Lane { get; set; }

        /// <summary>
        /// Value of null indicates that there is no Channel filter
        /// </summary>
        public string Channel { get; set; }

        /// <summary>
        /// Value of null indicates that there is no Base filter
        /// </summary>
        public Base? Base { get; set; }

        /// <summary>
        /// Value of null indicates that there is no surface filter
        /// </summary>
        public Surface? Surface { get; set; }

        /// <summary>
        /// Value of null indicates that there is no read filter
        /// </summary>
        public int? Read { get; set; }

        /// <summary>
        /// Value of null indicates that there is no cycle filter
        /// </summary>
        public int? Cycle { get; set; }

        /// <summary>
        /// Value of null indicates that there is no tile filter
        /// </summary>
        public int? TileNumber { get; set; }

        /// <summary>
        /// Swath and Section follow the same rule: null means no filter.
        /// </summary>
        public int? Swath { get; set; }
        public int? Section { get; set; }

        public string GetLaneFilterDescription() {
            if (Lane == null) {
                return "All Lanes";
            } else {
                return string.Format("Lane {0}", Lane);
            }
        }

        public string GetSurfaceFilterDescription() {
            if (Surface == null) {
                return "All Surfaces";
            } else {
                // Uses the enum name of Surface as it is.
                return string.Format("{0} Surface", Surface);
            }
        }

        public string GetChannelFilterDescription() {
            if (Channel == null) {
                return "All Channels";
            } else {
                return string.Format("{0} Channel", Channel);
            }
        }

        public string GetBaseFilterDescription() {
            if (Base == null) {
                return "All Bases";
            } else {
                return string.Format("Base {0}", Base);
            }
        }

        public string GetReadFilterDescription() {
            if (Read == null) {
                return "All Reads";
            } else {
                return string.Format("Read {0}", Read);
            }
        }

        public string GetCycleFilterDescription() {
            if (Cycle == null) {
                return "All Cycles";
            } else {
                return string.Format("Cycle {0}", Cycle);
            }
        }

        public string GetSwathFilterDescription() {
            if (Swath == null) {
                return "All Swaths";
            } else {
                return string.Format("Swath {0}", Swath);
            }
        }

        public string GetSectionFilterDescription() {
            if (Section == null) {
                return "All Sections";
            } else {
                return string.Format("Section {0}", Section);
            }
        }

        public string GetTileNumberFilterDescription() {
            if (TileNumber == null) {
                return "All Tile Numbers";
            } else {
                return string.Format("Tile {0}", TileNumber);
            }
        }

        /// <summary>
        /// Throws if a filter is set that the metric type cannot use, or if a read metric has no
        /// read filter.
        /// </summary>
        public void Validate(MetricType metricType) {
            // Lane, surface, tile, swath and section are never checked here, so they are accepted
            // for any metric type.
            if ((!metricType.IsChannelMetric() && Channel != null)
                    || (!metricType.IsBaseMetric() && Base != null)
                    || (metricType.IsReadMetric() && Read == null)
                    || (!(metricType.IsCycleMetric()) && Cycle != null)
                    ) {
                throw new Exception(String.Format("Filter options not valid for metric '{0}'", metricType));
            }
        }
    }
}

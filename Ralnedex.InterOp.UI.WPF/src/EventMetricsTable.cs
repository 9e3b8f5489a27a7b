/*
 * Builds a grid of timing events from run metrics, along with per-cycle average durations and one
 * candlestick summary per event type for plotting. ConstructTable must run before anything is
 * read. It clears the rows and sets the columns. It then copies each event into an
 * EventMetricsTableEntry, with its ticks measured from the earliest event and tile layout fields
 * added, and sorts the rows by cycle and then by time. Last, it fills the eight average lists and
 * the eight candlesticks. GetEntry and the indexer then read the sorted rows, and the indexer's
 * column numbers must match the column array built in ConstructTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InterOp.Logic.Metrics;
using InterOp.Model;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;
using InterOp.Plot.Logic;
using Ralnedex.Table;

namespace Ralnedex.InterOp.UI.WPF
{
    /// <summary>
    /// Event metric table
    /// </summary>
    public class EventMetricsTable : ITable
    {
        /// <summary>
        /// Holds one entry per event. After ConstructTable finishes, the rows are ordered by cycle
        /// and then by relative point ticks, and row indexes from GetEntry and the indexer refer to
        /// this order.
        /// </summary>
        private readonly List<EventMetricsTableEntry> _tableList = new List<EventMetricsTableEntry>();

        /// <summary>
        /// Gets the number of rows in the table
        /// </summary>
        /// <returns>The number of rows in the table</returns>
        public override int NumRows { get { return _tableList.Count; } }

        #region Graph lists
        /// <summary>
        /// Mean elapsed milliseconds per cycle for each tracked event type, where slot i is cycle
        /// i+1. These lists are null until ConstructTable gets data, and each successful call
        /// replaces them with new lists.
        /// </summary>
        public List<double> AverageBasecallingPerCycle;
        public List<double> AverageRegistrationPerCycle;
        public List<double> AverageNeighborCorrectionPerCycleGraphPointSet;
        public List<double> AverageColorMatrixCorrectionPerCycleGraphPointSet;
        public List<double> AverageSequenceAlignmentPerCycleGraphPointSet;
        public List<double> AverageBclWritingPerCycleGraphPointSet;
        public List<double> AverageIntensityFileReadingPerCycleGraphPointSet;
        public List<double> AverageIntensityFileWritingPerCycleGraphPointSet;

        /// <summary>
        /// One candlestick per event type, built from that type's elapsed milliseconds across all
        /// cycles. A field is null when the run has no events of that type.
        /// </summary>
        public Candlestick CandleStickBasecalling;
        public Candlestick CandleStickRegistration;
        public Candlestick CandleStickNeighborCorrection;
        public Candlestick CandleStickColorMatrixCorrection;
        public Candlestick CandleStickSequenceAlignment;
        public Candlestick CandleStickBclWriting;
        public Candlestick CandleStickIntensityFileReading;
        public Candlestick CandleStickIntensityFileWriting;
        #endregion

        /// <summary>
        /// Gets the ith entry in the table
        /// </summary>
        /// <param name="index">The index into the table</param>
        /// <returns>the ith entry in the metrics table</returns>
        public EventMetricsTableEntry GetEntry(int index)
        {
            // The index refers to the sorted order, not to the order of the source metrics. An
            // index outside 0..NumRows-1 throws from the list indexer.
            return _tableList[index];
        }
        
        /// <summary>
        /// Constructs the metrics table
        /// </summary>
        /// <param name="runMetrics">Reference to the run metrics</param>
        public void ConstructTable(RunMetrics runMetrics)
        {
            // The rows are cleared before the early return, so an empty or missing input leaves
            // zero rows. The average lists and candlesticks are not reset here and keep whatever
            // an earlier call set.
            _tableList.Clear();
            if (runMetrics == null || runMetrics.EventData == null || !runMetrics.EventData.HasData)
                return;
            // Each column's last argument, 0 to 12, is the column number that the indexer's switch
            // handles. Adding or reordering a column means changing both places.
            _columns = new IColumn[]
            {
                new IColumn("Lane",Ralnedex.Table.TableColumnType.Number, 80, 0),
                new IColumn("Tile", Ralnedex.Table.TableColumnType.Number, 80, 1),
                new IColumn("Cycle", Ralnedex.Table.TableColumnType.Number, 80, 2),
                new IColumn("Elapsed ms", Ralnedex.Table.TableColumnType.Float, 80, 3),
                new IColumn("Elapsed Ticks", Ralnedex.Table.TableColumnType.Float, 80, 4),
                new IColumn("Event",Ralnedex.Table.TableColumnType.String, 80, 5),
                new IColumn("Point Ticks",Ralnedex.Table.TableColumnType.Float, 80, 6),
                new IColumn("Point Time",Ralnedex.Table.TableColumnType.Date, 80, 7),
                new IColumn("Value", Ralnedex.Table.TableColumnType.Number, 80, 8),
                new IColumn("Surface", Ralnedex.Table.TableColumnType.Number, 80, 9),
                new IColumn("Swath", Ralnedex.Table.TableColumnType.Number, 80, 10),
                new IColumn("Section", Ralnedex.Table.TableColumnType.Number, 80, 11),
                new IColumn("Tile Number", Ralnedex.Table.TableColumnType.Number, 80, 12)
            };
            // This finds the smallest PointTicks so that each row's ticks are measured from the
            // first event. DefaultIfEmpty together with the null check makes an empty sequence
            // give 0 instead of throwing. For example, events at 1000 and 1500 ticks become 0 and
            // 500.
            long startTicks = runMetrics.EventData.AllMetrics.DefaultIfEmpty().Min(x => x != null ? x.PointTicks : 0);
            foreach (var x in runMetrics.EventData.AllMetrics)
            {
                // Surface, swath and section depend on both the tile id and the flowcell's tile
                // naming method, while the tile number uses only the tile id.
                _tableList.Add(new EventMetricsTableEntry
                {
                    Lane = x.Lane,
                    Tile = x.Tile,
                    Cycle = x.Cycle,
                    ElapsedMilliseconds = x.ElapsedMilliseconds,
                    ElapsedTicks = x.ElapsedTicks,
                    EventType = x.EType,
                    PointTicks = x.PointTicks - startTicks,
                    PointTime = x.PointTime,
                    Value = x.Value,
                    Surface = TileLogic.GetSurface(x.Tile, runMetrics.Run.Flowcell.TileNamingMethod),
                    Swath = TileLogic.GetSwath(x.Tile, runMetrics.Run.Flowcell.TileNamingMethod),
                    Section = TileLogic.GetSection(x.Tile, runMetrics.Run.Flowcell.TileNamingMethod),
                    TileNumber = TileLogic.GetTileNumber(x.Tile)
                });
            }
            _tableList.Sort((a, b) =>
            {
                // Cycle is the primary ascending key. For example, cycle 2 at tick 900 sorts after
                // cycle 1 at tick 5000, and rows in the same cycle are ordered by relative ticks.
                int cy = a.Cycle - b.Cycle;
                // PointTicks is a long, so Math.Sign is used instead of casting the difference to
                // int. A cast would overflow for gaps of more than int.MaxValue ticks (about 3.6 minutes).
                return cy != 0 ? cy : Math.Sign(a.PointTicks-b.PointTicks);
            });

            // The highest cycle number sets the length of every per-cycle list, and a metric's
            // slot is its cycle minus one. With cycles 1 to 3, n is 3 and cycle 3 goes to slot 2.
            // Cycles with no events of a type keep 0.
            int n = runMetrics.EventData.AllMetrics.Max(x => x.Cycle);
            AverageBasecallingPerCycle = Enumerable.Repeat(0.0, n).ToList();
            var basecallCount = Enumerable.Repeat(0.0, n).ToList();
            AverageRegistrationPerCycle = Enumerable.Repeat(0.0, n).ToList();
            var registrationCount = Enumerable.Repeat(0.0, n).ToList();
            AverageNeighborCorrectionPerCycleGraphPointSet = Enumerable.Repeat(0.0, n).ToList();
            var neighborCount = Enumerable.Repeat(0.0, n).ToList();
            AverageColorMatrixCorrectionPerCycleGraphPointSet = Enumerable.Repeat(0.0, n).ToList();
            var colorMatrixCount = Enumerable.Repeat(0.0, n).ToList();
            AverageSequenceAlignmentPerCycleGraphPointSet = Enumerable.Repeat(0.0, n).ToList();
            var sequenceAlignmentCount = Enumerable.Repeat(0.0, n).ToList();
            AverageBclWritingPerCycleGraphPointSet = Enumerable.Repeat(0.0, n).ToList();
            var bclWritingCount = Enumerable.Repeat(0.0, n).ToList();
            AverageIntensityFileReadingPerCycleGraphPointSet = Enumerable.Repeat(0.0, n).ToList();
            var intensityFileReadingCount = Enumerable.Repeat(0.0, n).ToList();
            AverageIntensityFileWritingPerCycleGraphPointSet = Enumerable.Repeat(0.0, n).ToList();
            var intensityFileWritingCount = Enumerable.Repeat(0.0, n).ToList();
            // The first pass keeps a running sum of milliseconds and a count for each event type
            // and cycle. The eight lists hold these sums until the division loop below turns them
            // into means.
            foreach (var metric in runMetrics.EventData.AllMetrics)
            {
                var index = metric.Cycle - 1;
                var type = metric.EType;
                // Event types without a case here do not affect any average, although they still
                // appear as table rows.
                switch (type)
                {
                    case EventType.BASECALLS_HANDOFF_WAIT:
                        AverageBasecallingPerCycle[index] += metric.ElapsedMilliseconds;
                        ++basecallCount[index];
                        break;
                    case EventType.COORD_HANDOFF_WAIT:
                        AverageRegistrationPerCycle[index] += metric.ElapsedMilliseconds;
                        ++registrationCount[index];
                        break;
                    case EventType.TILE_THREAD_NEIGHBOR_CORRECTION_FIND:
                        AverageNeighborCorrectionPerCycleGraphPointSet[index] += metric.ElapsedMilliseconds;
                        ++neighborCount[index];
                        break;
                    case EventType.TILE_THREAD_COLOUR_CORRECTION:
                        AverageColorMatrixCorrectionPerCycleGraphPointSet[index] += metric.ElapsedMilliseconds;
                        ++colorMatrixCount[index];
                        break;
                    case EventType.TILE_THREAD_ALIGNMENT_FIND:
                        AverageSequenceAlignmentPerCycleGraphPointSet[index] += metric.ElapsedMilliseconds;
                        ++sequenceAlignmentCount[index];
                        break;
                    case EventType.TILE_THREAD_BCL_WRITING:
                        AverageBclWritingPerCycleGraphPointSet[index] += metric.ElapsedMilliseconds;
                        ++bclWritingCount[index];
                        break;
                    case EventType.URAP_INT_READ:
                        AverageIntensityFileReadingPerCycleGraphPointSet[index] += metric.ElapsedMilliseconds;
                        ++intensityFileReadingCount[index];
                        break;
                    case EventType.URAP_INT_WRITE:
                        AverageIntensityFileWritingPerCycleGraphPointSet[index] += metric.ElapsedMilliseconds;
                        ++intensityFileWritingCount[index];
                        break;
                }
            }
            // Each sum is divided by its count. A cycle with no events of that type stays at 0
            // rather than dividing by zero. For example, two basecall waits of 10 ms and 30 ms in
            // cycle 1 give a value of 20 at slot 0.
            for (int i = 0; i < n; ++i)
            {
                AverageBasecallingPerCycle[i] = (basecallCount[i] > 0) ? AverageBasecallingPerCycle[i] / basecallCount[i] : 0;
                AverageRegistrationPerCycle[i] = (registrationCount[i] > 0) ? AverageRegistrationPerCycle[i] / registrationCount[i] : 0;
                AverageNeighborCorrectionPerCycleGraphPointSet[i] = (neighborCount[i] > 0) ? AverageNeighborCorrectionPerCycleGraphPointSet[i] / neighborCount[i] : 0;
                AverageColorMatrixCorrectionPerCycleGraphPointSet[i] = (colorMatrixCount[i] > 0) ? AverageColorMatrixCorrectionPerCycleGraphPointSet[i] / colorMatrixCount[i] : 0;
                AverageSequenceAlignmentPerCycleGraphPointSet[i] = (sequenceAlignmentCount[i] > 0) ? AverageSequenceAlignmentPerCycleGraphPointSet[i] / sequenceAlignmentCount[i] : 0;
                AverageBclWritingPerCycleGraphPointSet[i] = (bclWritingCount[i] > 0) ? AverageBclWritingPerCycleGraphPointSet[i] / bclWritingCount[i] : 0;
                AverageIntensityFileReadingPerCycleGraphPointSet[i] = (intensityFileReadingCount[i] > 0) ? AverageIntensityFileReadingPerCycleGraphPointSet[i] / intensityFileReadingCount[i] : 0;
                AverageIntensityFileWritingPerCycleGraphPointSet[i] = (intensityFileWritingCount[i] > 0) ? AverageIntensityFileWritingPerCycleGraphPointSet[i] / intensityFileWritingCount[i] : 0;
            }

            // These summaries ignore cycle and pool all events of a type. The first argument is
            // the x position on the plot, so registration sits at 1 and basecalling at 2, which is
            // the reverse of the order in the field list.
            var events = runMetrics.EventData.AllMetrics;
            CandleStickRegistration =
                CandleStickMaker(
                    1f, events.Where(metric => metric.EType == EventType.COORD_HANDOFF_WAIT).Select(metric=>(float)metric.ElapsedMilliseconds).ToList()
                );
            CandleStickBasecalling =
                CandleStickMaker(
                    2f,
                    events.Where(metric => metric.EType == EventType.BASECALLS_HANDOFF_WAIT).Select(metric=>(float)metric.ElapsedMilliseconds).ToList()
                );
            CandleStickNeighborCorrection =
                CandleStickMaker(
                    3f,
                    events.Where(metric => metric.EType == EventType.TILE_THREAD_NEIGHBOR_CORRECTION_FIND).Select(metric => (float)metric.ElapsedMilliseconds).ToList()
                );
            CandleStickColorMatrixCorrection =
                CandleStickMaker(
                    4f,
                    events.Where(metric => metric.EType == EventType.TILE_THREAD_COLOUR_CORRECTION).Select(metric => (float)metric.ElapsedMilliseconds).ToList()
                );
            CandleStickSequenceAlignment =
                CandleStickMaker(
                    5f,
                    events.Where(metric => metric.EType == EventType.TILE_THREAD_ALIGNMENT_FIND).Select(metric => (float)metric.ElapsedMilliseconds).ToList()
                );
            CandleStickBclWriting =
                CandleStickMaker(
                    6f,
                    events.Where(metric => metric.EType == EventType.TILE_THREAD_BCL_WRITING).Select(metric => (float)metric.ElapsedMilliseconds).ToList()
                );
            CandleStickIntensityFileReading =
                CandleStickMaker(
                    7f,
                    events.Where(metric => metric.EType == EventType.URAP_INT_READ).Select(metric => (float)metric.ElapsedMilliseconds).ToList()
                );
            CandleStickIntensityFileWriting =
                CandleStickMaker(
                    8f,
                    events.Where(metric => metric.EType == EventType.URAP_INT_WRITE).Select(metric => (float)metric.ElapsedMilliseconds).ToList()
                );
        }

        /// <summary>
        /// Returns null rather than a candlestick when there is no data. Every call in this class
        /// uses the default includeOutliers value of true.
        /// </summary>
        private static Candlestick CandleStickMaker(float x, List<float> data, bool includeOutliers = true)
        {
            return data.Count > 0 ? new Candlestick(x, data, includeOutliers) : null;
        }

        /// <summary>
        /// Method which gets an indexer into the ith metric entry
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns>The metric entry for row i</returns>
        public override object this[int row, int col]
        {
            get
            {
                // A row outside the table throws from the list indexer before the column is
                // checked.
                var x = _tableList[row];
                switch (col)
                {
                    case 0: return x.Lane;
                    case 1: return x.Tile;
                    case 2: return x.Cycle;
                    // The elapsed values and point ticks are returned as float to match the Float
                    // type declared for columns 3, 4 and 6.
                    case 3: return (float)x.ElapsedMilliseconds;
                    case 4: return (float)x.ElapsedTicks;
                    // The event type is shown as its enum member name.
                    case 5: return x.EventType.ToString();
                    // This value is the relative tick count set in ConstructTable, not the raw
                    // timestamp ticks.
                    case 6: return (float)x.PointTicks;
                    case 7: return x.PointTime;
                    case 8: return x.Value;
                    case 9: return x.Surface;
                    case 10: return x.Swath;
                    case 11: return x.Section;
                    case 12: return x.TileNumber;
                    // Only column numbers 0 through 12 match the column array, so any other number
                    // throws.
                    default:
                        throw new Exception("Unknown column for Event Metrics Table");
                }
            }
        }
    }
}

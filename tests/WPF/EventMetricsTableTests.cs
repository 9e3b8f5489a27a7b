/*
 * Builds a logic-test run, adds event metrics and checks what EventMetricsTable.ConstructTable
 * makes of them. The checks cover the row order, the cells, the per-cycle averages and the
 * candlesticks. A second test checks that rebuilding from a run without events, or from null,
 * leaves no rows.
 */
using InterOp.Model;
using InterOp.Model.Enums;
using InterOp.Model.Metrics;
using Ralnedex.InterOp.UI.WPF;
using Tests.Logic;
using Xunit;

namespace Tests.WPF
{
    public class EventMetricsTableTests
    {
        /// <summary>
        /// Every event is put on lane 1.
        /// </summary>
        static EventMetric Event(int tile, int cycle, EventType type, double ms, long ticks)
        {
            return new EventMetric(1, tile, cycle, type) { ElapsedMilliseconds = ms, PointTicks = ticks };
        }

        [Fact]
        public void ConstructTableGivesRowsInCycleAndTimeOrderAndPerCycleAverages()
        {
            var rm = LogicTestRun.Build();
            rm.EventData.AddMetric(Event(1101, 1, EventType.BASECALLS_HANDOFF_WAIT, 30, 1500));
            rm.EventData.AddMetric(Event(2102, 1, EventType.BASECALLS_HANDOFF_WAIT, 50, 1000));
            rm.EventData.AddMetric(Event(1101, 2, EventType.URAP_INT_READ, 20, 3000));
            rm.EventData.AddMetric(Event(1101, 1, EventType.CycleStarted, 0, 2000));
            // A day and more after the first event, 1000 ticks apart, given in reverse order.
            rm.EventData.AddMetric(Event(1101, 2, EventType.CycleStarted, 0, 1000000002000));
            rm.EventData.AddMetric(Event(2102, 2, EventType.CycleStarted, 0, 1000000001000));

            var table = new EventMetricsTable();
            table.ConstructTable(rm);

            // There is one row per event, six in all.
            Assert.Equal(6, table.NumRows);
            Assert.Equal(13, table.NumCols);
            // Cycle 1 first, in time order; times count from the earliest event.
            Assert.Equal(2102, table[0, 1]);
            Assert.Equal(0f, table[0, 6]);
            Assert.Equal(50f, table[0, 3]);
            Assert.Equal(1101, table[1, 1]);
            Assert.Equal(500f, table[1, 6]);
            Assert.Equal("CycleStarted", table[2, 5]);
            Assert.Equal(2, table[3, 2]);
            Assert.Equal(2, table[0, 9]);   // tile 2102 is on surface 2
            Assert.Equal(EventType.URAP_INT_READ, table.GetEntry(3).EventType);
            // Rows 4 and 5 are the two cycle-2 CycleStarted events, put back in time order.
            Assert.Equal(1000, table.GetEntry(5).PointTicks - table.GetEntry(4).PointTicks);

            // Cycle 1 basecalling is (30 + 50) / 2 = 40, and cycle 2 has none, so it is 0.
            Assert.Equal(new[] { 40.0, 0.0 }, table.AverageBasecallingPerCycle);
            Assert.Equal(new[] { 0.0, 20.0 }, table.AverageIntensityFileReadingPerCycleGraphPointSet);
            Assert.Equal(new[] { 0.0, 0.0 }, table.AverageRegistrationPerCycle);

            Assert.Equal(2f, table.CandleStickBasecalling.XValue);
            Assert.Equal(50f, table.CandleStickBasecalling.MaxValue);
            Assert.Equal(30f, table.CandleStickBasecalling.MinValue);
            Assert.Equal(7f, table.CandleStickIntensityFileReading.XValue);
            // There are no registration events, so no candlestick is made.
            Assert.Null(table.CandleStickRegistration);
        }

        [Fact]
        public void RunWithoutEventsLeavesNoRows()
        {
            var rm = LogicTestRun.Build();
            var table = new EventMetricsTable();
            rm.EventData.AddMetric(Event(1101, 1, EventType.CycleStarted, 0, 0));
            table.ConstructTable(rm);
            Assert.Equal(1, table.NumRows);

            // Rebuilding clears the previous rows, and a null run also leaves none.
            table.ConstructTable(LogicTestRun.Build());
            Assert.Equal(0, table.NumRows);
            table.ConstructTable(null);
            Assert.Equal(0, table.NumRows);
        }
    }
}

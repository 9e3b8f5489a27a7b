using System.Collections.Generic;
using InterOp.Model;

namespace InterOp.Logic.Utils
{
    public static class ReadExtensions
    {
        /// <summary>
        /// The index range of cycles in a read
        /// </summary>
        public static IEnumerable<int> GetReadCycles(this Read read, bool useableOnly = true) {
            // With useableOnly the last cycle of the read is excluded, so a read spanning cycles
            // 1..101 yields 1..100.
            for (int cycle = read.FirstCycle; cycle <= (useableOnly ? read.LastCycle - 1 : read.LastCycle); cycle++) {
                yield return cycle;
            }
        }

        /// <summary>
        /// Determines the number of cycles that overlap between a module and an interal range
        /// </summary>
        public static int GetNumCyclesOverlap(this Read read, int cycle, bool useableOnly = true)
        {
            // Cycles before the read contribute nothing; a cycle at or past LastCycle counts the
            // whole read.
            if (cycle < read.FirstCycle) {
                return 0;
            }
            // The test is >= LastCycle even when useableOnly is false, so LastCycle itself returns
            // the full count rather than LastCycle - FirstCycle + 1.
            if (cycle >= read.LastCycle) {
                return useableOnly ? read.UseableCycles : read.TotalCycles;
            }
            // With FirstCycle 26 and cycle 30 this returns 5.
            return cycle - read.FirstCycle + 1;
        }

        /// <summary>
        /// Determines if the read contains a given cycle
        /// </summary>
        public static bool ContainsCycle(this Read read, int cycle, bool useableOnly = true)
        {
            // Uses the same upper bound as GetReadCycles, so both agree on which cycles belong to
            // the read.
            return cycle >= read.FirstCycle && cycle <= (useableOnly ? read.LastCycle - 1 : read.LastCycle);
        }

        /// <summary>
        /// Returns the cycle number relative to the read (1-based) or -1 if the read does not contain the cycle.
        /// </summary>
        public static int GetCycleRelativeToRead(this Read read, int absoluteCycle, bool useableOnly = true)
        {
            if (!ContainsCycle(read, absoluteCycle, useableOnly))
            {
                return -1;
            }
            // One-based, so the read's first cycle maps to 1.
            return absoluteCycle - read.FirstCycle + 1;
        }
    }
}

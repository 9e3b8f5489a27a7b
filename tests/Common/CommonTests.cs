/*
 * Checks that version strings sort numerically segment by segment, how the version comparison
 * handles its segment count and flags, and the order of timing events raised inside nested
 * TimedActivity scopes.
 */
using System;
using System.Collections.Generic;
using Ralnedex.InterOp.Common;
using Xunit;

namespace Tests.Common
{
    public class VersionStringComparerTests
    {
        [Fact]
        public void SortsVersionsBySegmentNumbersThenTrailingLetters()
        {
            var versions = new List<string> { "2.0.2.52", "2.10.0.1", "2.1.4.56", "2.1.4.56b", "2.1.4.56a" };
            versions.Sort(new VersionStringComparer(4));
            Assert.Equal(new[] { "2.0.2.52", "2.1.4.56", "2.1.4.56a", "2.1.4.56b", "2.10.0.1" }, versions);
        }

        [Fact]
        public void NegativeSegmentCountComparesFromTheLeastSignificantEnd()
        {
            // With -1 the last segments decide, 48 >= 47, so true; with 1 the first decide, 1 < 2,
            // so false.
            Assert.True(Utilities.IsActualVersionA_AtLeast_TargetVersionB("1.0.48", "2.0.47", -1, false, false));
            Assert.False(Utilities.IsActualVersionA_AtLeast_TargetVersionB("1.0.48", "2.0.47", 1, false, false));
        }

        [Fact]
        public void UndefinedOrShortVersionsFollowTheirRules()
        {
            // With both flags true an empty version passes; with both false it throws, as does "1"
            // when two segments are required; "x.0" under (true, false) gives false.
            Assert.True(Utilities.IsActualVersionA_AtLeast_TargetVersionB("", "1.0", 2, true, true));
            Assert.Throws<ArgumentException>(() => Utilities.IsActualVersionA_AtLeast_TargetVersionB("", "1.0", 2, false, false));
            Assert.Throws<ArgumentException>(() => Utilities.IsActualVersionA_AtLeast_TargetVersionB("1", "1.0", 2, false, false));
            Assert.False(Utilities.IsActualVersionA_AtLeast_TargetVersionB("x.0", "1.0", 2, true, false));
        }
    }

    public class ProfilerTests
    {
        [Fact]
        public void NestedTimedActivitiesReportTheirPathsAndDurations()
        {
            var events = new List<ProfileEvent>();
            ProfileEventHandler handler = (s, e) => events.Add(e.Event);
            // Profile is static, so the handler comes off in finally; left attached it would keep
            // collecting other tests' events.
            Profiler.Profile += handler;
            try
            {
                using (new Profiler())
                {
                    using (new TimedActivity("Load"))
                    {
                        using (var parse = new TimedActivity("Parse"))
                            parse.Milestone("half way");
                    }
                }
            }
            finally
            {
                Profiler.Profile -= handler;
            }

            Assert.Equal(5, events.Count);
            // Load opens, Parse opens, the milestone, Parse closes, Load closes; each name is its
            // parent's path plus a dot.
            Assert.Equal(new[] { "Load", "Load.Parse", "Load.Parse", "Load.Parse", "Load" },
                events.ConvertAll(e => e.ActivityFullName));
            Assert.Equal(ProfileEvent.EventType.Milestone, events[2].Type);
            Assert.Equal("half way", events[2].Message);
            Assert.Equal(ProfileEvent.EventType.End, events[4].Type);
            // Load encloses Parse, so its closing duration can't be shorter.
            Assert.Equal(TimeSpan.Zero, events[0].Duration);
            Assert.True(events[4].Duration >= events[3].Duration);
        }
    }
}

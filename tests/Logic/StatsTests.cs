/*
 * Pins down the statistics helpers. It checks GetStats on a float list for mean, sample deviation,
 * median and NaN handling, and MathSupportFunctions for mean, stdev, percentiles, linear fit and
 * R².
 */
using System.Collections.Generic;
using InterOp.Logic.Utils;
using Xunit;

namespace Tests.Logic
{
    public class StatsTests
    {
        [Fact]
        public void StatsGiveMeanSampleDeviationAndMedian()
        {
            var stats = new List<float> { 4, 1, 3, 2 }.GetStats();
            Assert.Equal(2.5f, stats.Mean, 5);
            // The squared deviations of 1 to 4 from 2.5 sum to 5, and 5 / 3 = 1.667, whose square
            // root is 1.29099, so n - 1 is the divisor.
            Assert.Equal(1.29099f, stats.Dev, 5);
            // With an even count, the median averages the middle pair 2 and 3.
            Assert.Equal(2.5f, stats.Median, 5);
            Assert.Equal(3f, new List<float> { 3, 1, 5 }.GetStats().Median);
            // NaN values are left out of the mean and the deviation.
            var withNaN = new List<float> { 1, float.NaN, 3 }.GetStats();
            Assert.Equal(2f, withNaN.Mean, 5);
            // For 1 and 3 the mean is 2, and sqrt(2 / (2 - 1)) = 1.41421.
            Assert.Equal(1.41421f, withNaN.Dev, 5);

            Assert.Equal(3f, MathSupportFunctions.mean(new float[] { 1, 2, 3, 4, 5 }), 5);
            // For 1 to 5 the squares sum to 10, and sqrt(10 / 4) = 1.58114.
            Assert.Equal(1.58114f, MathSupportFunctions.stdev(new float[] { 1, 2, 3, 4, 5 }), 5);
        }

        [Fact]
        public void PercentilesInterpolateAndSelect()
        {
            var sorted = new float[] { 1, 2, 3, 4 };
            // Position 0.25 * (4 - 1) = 0.75 falls between 1 and 2, which gives 1.75. Position 1.5
            // gives 2.5.
            Assert.Equal(1.75f, MathSupportFunctions.percentilePreSorted(sorted, 25), 5);
            Assert.Equal(2.5f, MathSupportFunctions.percentilePreSorted(sorted, 50), 5);
            Assert.Equal(1f, MathSupportFunctions.percentilePreSorted(sorted, 0));
            Assert.Equal(4f, MathSupportFunctions.percentilePreSorted(sorted, 100));

            // These expect the value at sorted position k within index range 0 to 4, since sorted
            // 1, 2, 3, 4, 5 gives 2 at k = 1. With duplicates, sorted 1, 3, 3, 3, 5 gives 3 at k =
            // 2.
            Assert.Equal(2f, MathSupportFunctions.FastPercentile(new float[] { 5, 1, 4, 2, 3 }, 0, 4, 1));
            Assert.Equal(5f, MathSupportFunctions.FastPercentile(new float[] { 5, 1, 4, 2, 3 }, 0, 4, 4));
            Assert.Equal(3f, MathSupportFunctions.FastPercentile(new float[] { 3, 3, 1, 3, 5 }, 0, 4, 2));
        }

        [Fact]
        public void LinearFitGivesInterceptSlopeAndR2()
        {
            // For y = 1 + 2x, fit[0] holds the intercept and fit[1] the slope.
            var fit = MathSupportFunctions.LinearFit(new float[] { 0, 1, 2, 3 }, new float[] { 1, 3, 5, 7 });
            Assert.Equal(1f, fit[0], 5);
            Assert.Equal(2f, fit[1], 5);
            Assert.Equal(1f, MathSupportFunctions.CalculateR2(new float[] { 0, 1, 2, 3 }, new float[] { 1, 3, 5, 7 }), 5);
            // Both means are 2, the covariance sum is 1 and each variance sum is 2, so r = 1 / 2
            // and r² = 0.25.
            Assert.Equal(0.25f, MathSupportFunctions.CalculateR2(new float[] { 1, 2, 3 }, new float[] { 1, 3, 2 }), 5);
        }
    }
}

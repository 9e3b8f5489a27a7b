/*
 * Looks up one channel's value on an extraction metric, using the channel's position in the image
 * channel list as the index into FocusScores or Intensities, and throws ArgumentException when the
 * channel is not in the list.
 */
using System;
using System.Collections.Generic;
using InterOp.Model;
using InterOp.Model.Metrics;

namespace InterOp.Logic.Metrics
{
    public static class ExtractionMetricExtensions
    {
        public static float GetChannelValue(this ExtractionMetric metric, string channel, List<string> imageChannels, bool focus = false)
        {
            int index = imageChannels.IndexOf(channel);
            if (index < 0)
            {
                throw new ArgumentException(string.Format("Cannot get {0} for channel '{1}'.  This channel is not listed in the image channel set", focus ? "focus" : "intensity", channel));
            }
            return (focus ? metric.FocusScores[index] : metric.Intensities[index]);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace InterOp.Logic.Utils
{
    public class ChannelUtils
    {
        //Make sure channels have a consistent case. e.g. DMO provides uppercase channel names
        public static string GetChannel(string channel)
        {
            return channel.ToLower();
        }
    
        /// <summary>
        ///     Returns offset to index mapping.
        /// </summary>
        /// <param name="channelOrder">As specified in CSV file header (e.g. a,c,g,t)</param>
        /// <returns>Map from expected_index -> actual_index. Expected index is the index in the expected channel order; a,c,g,t for four channel, red,green for two channel</returns>
        public static Int32[] GetExpected2ActualOffsetMapping(string[] channelOrder)
        {
            // Every expected name comes from the header itself, so no entry is -1. Example: header
            // g,a,c,t gives expected a,c,g,t and mapping [1,2,0,3].
            var csvChannelOrder = channelOrder.Select(GetChannel).ToArray();
            var expectedChannelOrder = ExpectedChannelOrder(csvChannelOrder);
            var offsetMapping = new int[csvChannelOrder.Count()];
            for (var i = 0; i < csvChannelOrder.Count(); i++)
            {
                offsetMapping[i] = Array.IndexOf(csvChannelOrder, expectedChannelOrder[i]);
            }
            return offsetMapping;
        }
    
        /// <summary>
        ///     Returns offset to index mapping.
        /// </summary>
        /// <param name="channelOrder">As specified in CSV file header (e.g. a,c,g,t)</param>
        /// <returns>Map from actual_index -> expected_index. Expected index is the index in the expected channel order; a,c,g,t for four channel, red,green for two channel</returns>
        public static Int32[] GetActual2ExpectedOffsetMapping(string[] channelOrder)
        {
            var csvChannelOrder = channelOrder.Select(GetChannel).ToArray();
            var expectedChannelOrder = ExpectedChannelOrder(csvChannelOrder);
            var offsetMapping = new int[csvChannelOrder.Count()];
            for (var i = 0; i < csvChannelOrder.Count(); i++)
            {
                // The same header g,a,c,t gives [2,0,1,3], the inverse of the expected-to-actual
                // mapping.
                offsetMapping[i] = Array.IndexOf(expectedChannelOrder, csvChannelOrder[i]);
            }
            return offsetMapping;
        }
    
        /// <summary>
        /// Returns the expected channel order for a set of channels.
        /// Expected: Alphabetical order
        /// </summary>
        /// <param name="channels"></param>
        /// <returns>Expected channel order</returns>
        public static string[] ExpectedChannelOrder(IEnumerable<string> channels)
        {
            // Lower-casing before sorting lets mixed-case headers match the lower-case cases
            // below. Duplicate names such as a,a match no case and throw.
            channels = channels.Select(GetChannel).ToList();
            var channelList = new List<string>(channels);
            channelList.Sort();
            // The sorted join is only a lookup key. The returned order is set per case, so red
            // comes before green.
            var channelSetIdentifier = String.Join(",", channelList);

            switch (channelSetIdentifier)
            {
                case "a,c,g,t":
                    return new[] { "a", "c", "g", "t" };
                case "green,red":
                    return new[] { "red", "green" };
                case "1,2":
                    return new[] { "1", "2" };
                case "a,c":
                    return new[] { "a", "c" };
                case "a,g":
                    return new[] { "a", "g" };
                case "c,t":
                    return new[] { "c", "t" };
                default:
                    throw new Exception("Invalid channel set: " + String.Join(",", channels) + ". Supported channels are a,c,g,t; red,green; 1,2; a,c; a,g; c,t");
            }
        }
    
        /// <summary>
        /// Returns every element of the matrix for anything but four channels. Walks the 4x4 matrix
        /// row by row, numbering elements 0 to 15, and keeps those whose row and column channels
        /// fall in the same half of the expected order. For header a,c,g,t this gives
        /// 0,1,4,5,10,11,14,15.
        /// </summary>
        public static int[] GetColorMatrixCrossTalkElementIndices(String[] channelOrder)
        {
            var channels = channelOrder.Length;
            if (channels != 4)
                return Enumerable.Range(0, channels * channels).ToArray();
            // Two same-half 2x2 blocks give exactly 8 indices, in ascending order.
            var diaganoalOrCrossTalk = new int[8];
            var act2ExpMapping = GetActual2ExpectedOffsetMapping(channelOrder);

            // all for channel locations (Red and green) are elements 0 to 7 instead of 8 cause we only have 2 channels for that
            // [ 0 1 2 3 ]
            // [ 0 1 2 3 ]
            // [ 4 5 6 7 ]
            // [ 4 5 6 7 ]
            int currentElement = 0;
            int currentDyeElement = 0;
            for (var i = 0; i < channels; i++)
            {
                // Holds the channel's position in expected order, taken from the
                // actual-to-expected mapping.
                var actualIndexTop = act2ExpMapping[i];
                for (var j = 0; j < channels; j++)
                {
                    var actualIndexBottom = act2ExpMapping[j];
                    if (actualIndexTop < 2 && actualIndexBottom < 2 || actualIndexTop >= 2 && actualIndexBottom >= 2)
                        diaganoalOrCrossTalk[currentDyeElement++] = currentElement;
                    currentElement++;
                }
            }
            return diaganoalOrCrossTalk;
        }
    }
}

/*
 * Turns address channels into one word array each, plus a header made of the window id words, a
 * checksum of all payload words and their total count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Streaming;

namespace WelveZo
{
    sealed class CommandService : OutlineManager
    {
        public CommandService(VersionedParameterId windowId)
            : base(windowId)
        {}

        public EncoderOutput InsertGroup(IEnumerable<ParameterChannelData> addressChannels)
        {
            // One word array per channel, in input order.
            uint[][] addresses = addressChannels.Select(EncodeChannel).ToArray();
            return ShowView(addresses);
        }

        static uint[] EncodeChannel(ParameterChannelData addressChannel)
        {
            return ServerScope.FormatMenuItem(addressChannel).ToArray();
        }

        protected override IEnumerable<uint> AddWindow(IEnumerable<uint> activePath)
        {
            foreach (var address in windowID.QuoteCondition())
            {
                yield return address;
            }

            yield return ChecksumCalculator.CalculateChecksum(activePath);
            // Counts words across all channels, so channels of 2 and 3 words give 5.
            yield return (uint) activePath.Count();
        }
    }
}

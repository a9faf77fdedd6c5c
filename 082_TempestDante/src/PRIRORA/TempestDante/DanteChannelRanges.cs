using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.TempestDante
{
    /// <summary>
    /// A run of Dante channels of a device: channelCount channels from the zero-based firstChannelId.
    /// </summary>
    public sealed class RangeSpecifier
    {
        public RangeSpecifier(int firstChannelId, int channelCount)
        {
            FirstChannelId = firstChannelId;
            ChannelCount = channelCount;
        }

        /// <summary>Every channel of the device.</summary>
        public static readonly RangeSpecifier All = new RangeSpecifier(0, int.MaxValue);

        public int FirstChannelId { get; }

        public int ChannelCount { get; }

        /// <summary>The channels of the range, out of all of a device's channels in channel order.</summary>
        public IEnumerable<T> SelectRange<T>(IEnumerable<T> channels)
        {
            return channels.Skip(FirstChannelId).Take(ChannelCount);
        }
    }

    /// <summary>
    /// The Dante transmit and receive channels a device driver handles.
    /// </summary>
    public sealed class DanteChannelRanges
    {
        public DanteChannelRanges(RangeSpecifier txChannels, RangeSpecifier rxChannels)
        {
            TxChannels = txChannels;
            RxChannels = rxChannels;
        }

        /// <summary>All transmit and all receive channels.</summary>
        public static readonly DanteChannelRanges All = new DanteChannelRanges(RangeSpecifier.All, RangeSpecifier.All);

        public RangeSpecifier TxChannels { get; }

        public RangeSpecifier RxChannels { get; }
    }
}

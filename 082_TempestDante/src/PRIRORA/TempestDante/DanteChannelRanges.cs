using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.TempestDante
{
    /// <summary>
    /// A run of Dante channels of a device: count channels (every one from the offset on when the
    /// count is null) from the zero-based startingOffset.
    /// </summary>
    public sealed class RangeSpecifier
    {
        public RangeSpecifier(uint? count, uint startingOffset)
        {
            Count = count;
            StartingOffset = startingOffset;
        }

        /// <summary>Every channel of the device.</summary>
        public static readonly RangeSpecifier All = new RangeSpecifier(null, 0);

        public uint StartingOffset { get; }

        public uint? Count { get; }

        /// <summary>The channels of the range, out of all of a device's channels in channel order.</summary>
        public IEnumerable<T> SelectRange<T>(IEnumerable<T> channels)
        {
            var fromOffset = channels.Skip((int)StartingOffset);
            return Count.HasValue ? fromOffset.Take((int)Count.Value) : fromOffset;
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

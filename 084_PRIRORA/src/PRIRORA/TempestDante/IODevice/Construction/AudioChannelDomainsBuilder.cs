/*
 * Specializes the generic channel I/O domain builder for audio by passing Signals.Audio, and keeps
 * the base defaults of summing count 1 and no name prefix or suffix.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.TempestDante.IODevice.Construction {
    // ReSharper disable once CheckNamespace
    public class AudioChannelDomainsBuilder : DeviceIODomainsBuilder {
        public AudioChannelDomainsBuilder( Slot slot, int channelNumber, int componentCount, IoStyle ioStyle )
            : base(slot, channelNumber, componentCount, ioStyle, Signals.Audio ) {
        }
    }
}

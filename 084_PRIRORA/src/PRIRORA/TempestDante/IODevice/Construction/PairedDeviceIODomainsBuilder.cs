/*
 * Builds a channel's I/O domain with exactly two components, passing the signal kind and summing
 * count straight through to the base builder.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.TempestDante.IODevice.Construction {
    // ReSharper disable once CheckNamespace
    public class PairedDeviceIODomainsBuilder : DeviceIODomainsBuilder {
        public PairedDeviceIODomainsBuilder(Slot slot, int channelNumber, IoStyle ioStyle, Signals signals, uint summingCount = 1 )
            : base(slot, channelNumber, 2, ioStyle, signals, summingCount ) {
        }
    }
}

/*
 * Domain builder for one GPI channel, passing the base a fixed 1 and the Gpi signal with the slot,
 * channel and IO style.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public class GpiChannelDomainsBuilder : DeviceIODomainsBuilder
    {
        public GpiChannelDomainsBuilder(Slot slot, int channelNumber, NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle)
            : base(slot, channelNumber, 1, ioStyle, Signals.Gpi)
        {
        }
    }
}

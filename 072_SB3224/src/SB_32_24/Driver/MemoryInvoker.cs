/*
 * Source IO builder that ComponentQueue uses for channel-switch inputs. BuildOne creates one
 * ChannelSwitchInput for each slot and number.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;

namespace SB_32_24.Driver
{
    sealed class MemoryInvoker : SourceDeviceIOBuilder< ChannelSwitchInput >
    {
        protected override ChannelSwitchInput BuildOne( Slot slot, int number )
        {
            return new ChannelSwitchInput( slot, number );
        }
    }
}

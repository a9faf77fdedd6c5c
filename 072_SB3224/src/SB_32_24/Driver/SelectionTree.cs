/*
 * Source IO builder that turns every slot and number into a ChannelSwitchInput, with no branching
 * on the number.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.SB_32_24.Driver;

namespace SB_32_24.Driver
{
    internal sealed class SelectionTree : SourceDeviceIOBuilder<ChannelSwitchInput>
    {
        protected override ChannelSwitchInput BuildOne(Slot slot, int number)
        {
            return new ChannelSwitchInput(slot, number);
        }
    }
}

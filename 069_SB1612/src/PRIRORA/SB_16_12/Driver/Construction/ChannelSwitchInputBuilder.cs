/*
 * Builds one ChannelSwitchInput for each slot and number the base builder asks for, passing both
 * straight to the constructor.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.SB_16_12.Driver.Construction
{
    internal sealed class ChannelSwitchInputBuilder : SourceDeviceIOBuilder<ChannelSwitchInput>
    {
        protected override ChannelSwitchInput BuildOne(Slot slot, int number)
        {
            return new ChannelSwitchInput(slot, number);
        }
    }
}

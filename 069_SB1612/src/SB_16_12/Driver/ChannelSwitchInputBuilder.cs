/*
 * Turns each slot and number passed to BuildOne by the SourceDeviceIOBuilder base into a new
 * ChannelSwitchInput, treating no number specially.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.SB_16_12.Driver;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice;

namespace SB_16_12.Driver
{
    internal sealed class ChannelSwitchInputBuilder : SourceDeviceIOBuilder<ChannelSwitchInput>
    {
        public ChannelSwitchInputBuilder()
        {
        }

        protected override ChannelSwitchInput BuildOne(Slot slot, int number)
        {
            return new ChannelSwitchInput(slot, number);
        }
    }
}

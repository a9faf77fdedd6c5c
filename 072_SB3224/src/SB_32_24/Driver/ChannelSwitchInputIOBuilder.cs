using PRIRORA.SolraLor.Domains;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;

namespace SB_32_24.Driver
{
    /// <summary>
    /// A channel switch input IO builder.
    /// </summary>
    sealed class ChannelSwitchInputIOBuilder : SourceDeviceIOBuilder<ChannelSwitchInput>
    {
        /// <summary>
        /// Builds one channel.
        /// </summary>
        /// <param name="slot">The slot.</param>
        /// <param name="number">The number.</param>
        /// <returns>A new channel.</returns>
        protected override ChannelSwitchInput BuildOne(Slot slot, int number)
        {
            // Each channel is keyed by its slot and number, so the number passed in fixes which
            // channel this object drives.
            return new ChannelSwitchInput(slot, number);
        }
    }
}

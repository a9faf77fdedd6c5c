using System.Collections.Generic;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;

namespace SB_32_24.Driver
{
    /// <summary>
    /// The SB_32_24 IO device builder.
    /// </summary>
    sealed class DeviceAudioIOBuilder : AudioDeviceIOBuilder<DigitalInputChannelDriver, DigitalOutputChannelDriver>
    {
        /// <summary>
        /// Constructs the inputs.
        /// </summary>
        /// <param name="slot">The slot being built.</param>
        /// <returns>The inputs.</returns>
        protected override IEnumerable<DigitalInputChannelDriver> BuildInputChannels(Slot slot)
        {
            // Builds the unit's input channel set, one entry per input up to InputCount for this
            // slot.
            return DigitalInputChannelDriver.CreateChannels(slot, InputCount);
        }

        /// <summary>
        /// Constructs the outputs.
        /// </summary>
        /// <param name="slot">The slot being built.</param>
        /// <returns>The outputs.</returns>
        protected override IEnumerable<DigitalOutputChannelDriver> BuildOutputChannels(Slot slot)
        {
            // Builds the unit's output channel set, one entry per output up to OutputCount for
            // this slot.
            return DigitalOutputChannelDriver.CreateChannels(slot, OutputCount);
        }
    }
}

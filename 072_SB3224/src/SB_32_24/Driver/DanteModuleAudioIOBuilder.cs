using System.Collections.Generic;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Dante Module IO builder.
    /// </summary>
    sealed class DanteModuleAudioIOBuilder : AudioDeviceIOBuilder<AnalogueInputChannelDriver, AnalogueOutputChannelDriver>
    {
        /// <summary>
        /// Constructs the inputs.
        /// </summary>
        /// <param name="slot">The slot.</param>
        /// <returns>The inputs.</returns>
        protected override IEnumerable<AnalogueInputChannelDriver> BuildInputChannels(Slot slot)
        {
            // Allocates exactly InputCount input channels for the slot, as set on the base
            // builder.
            return AnalogueInputChannelDriver.Build(slot, InputCount);
        }

        /// <summary>
        /// Constructs the outputs.
        /// </summary>
        /// <param name="slot">The slot.</param>
        /// <returns>The outputs.</returns>
        protected override IEnumerable<AnalogueOutputChannelDriver> BuildOutputChannels(Slot slot)
        {
            // Allocates exactly OutputCount output channels for the slot; the output count is
            // independent of the input count.
            return AnalogueOutputChannelDriver.Build(slot, OutputCount);
        }
    }
}

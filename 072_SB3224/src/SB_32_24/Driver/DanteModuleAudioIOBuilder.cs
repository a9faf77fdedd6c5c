using System.Collections.Generic;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;

namespace SB_32_24.Driver
{
    /// <summary>
    /// Dante Module IO builder.
    /// </summary>
    sealed class DanteModuleAudioIOBuilder : AudioDeviceIOBuilder<ContextSite, ConnectionStream>
    {
        /// <summary>
        /// Constructs the inputs.
        /// </summary>
        /// <param name="slot">The slot.</param>
        /// <returns>The inputs.</returns>
        protected override IEnumerable<ContextSite> BuildInputChannels(Slot slot)
        {
            // Allocates exactly InputCount input channels for the slot, as set on the base
            // builder.
            return ContextSite.AllocateDirectory(slot, InputCount);
        }

        /// <summary>
        /// Constructs the outputs.
        /// </summary>
        /// <param name="slot">The slot.</param>
        /// <returns>The outputs.</returns>
        protected override IEnumerable<ConnectionStream> BuildOutputChannels(Slot slot)
        {
            // Allocates exactly OutputCount output channels for the slot; the output count is
            // independent of the input count.
            return ConnectionStream.AllocateDirectory(slot, OutputCount);
        }
    }
}

using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;
using System.Collections.Generic;

namespace SB_16_12.Driver
{
    /// <summary>
    /// Builds the analogue audio channels for one slot, with input and output counts supplied by
    /// the base builder.
    /// </summary>
    internal sealed class CompensatedAnalogueInputChannelsBuilder : AudioDeviceIOBuilder<SymbolTable, AnalogueOutputChannelDriver>
    {
        public CompensatedAnalogueInputChannelsBuilder()
        {
        }

        /// <summary>
        /// Allocates InputCount input channels for the slot; zero allocates none.
        /// </summary>
        protected override IEnumerable<SymbolTable> BuildInputChannels(Slot slot)
        {
            return SymbolTable.PublishImage(slot, InputCount);
        }

        protected override IEnumerable<AnalogueOutputChannelDriver> BuildOutputChannels(Slot slot)
        {
            return AnalogueOutputChannelDriver.CreateChannels(slot, OutputCount);
        }
    }
}

/*
 * Builds a slot's audio channels with CompensatedInputChannelDriver inputs and
 * AnalogueOutputChannelDriver outputs, sized by the base's InputCount and OutputCount. It differs
 * from AnalogueInputChannelsBuilder only in the input driver type.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;
using System.Collections.Generic;

namespace SB_16_12.Driver
{
    internal sealed class CompensatedAnalogueInputChannelsBuilder : AudioDeviceIOBuilder<CompensatedInputChannelDriver, AnalogueOutputChannelDriver>
    {
        public CompensatedAnalogueInputChannelsBuilder()
        {
        }

        protected override IEnumerable<CompensatedInputChannelDriver> BuildInputChannels(Slot slot)
        {
            return CompensatedInputChannelDriver.CreateChannels(slot, InputCount);
        }

        protected override IEnumerable<AnalogueOutputChannelDriver> BuildOutputChannels(Slot slot)
        {
            return AnalogueOutputChannelDriver.CreateChannels(slot, OutputCount);
        }
    }
}

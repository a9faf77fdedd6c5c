/*
 * Creates a slot's audio channel drivers, sizing inputs and outputs by the InputCount and
 * OutputCount of the AudioDeviceIOBuilder base, with one CreateChannels call for each direction.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;
using System.Collections.Generic;

namespace SB_16_12.Driver
{
    /// <summary>
    /// Same as CompensatedAnalogueInputChannelsBuilder, except that input channels are AnalogueInputChannelDriver rather than
    /// CompensatedInputChannelDriver.
    /// </summary>
    internal sealed class AnalogueInputChannelsBuilder : AudioDeviceIOBuilder<AnalogueInputChannelDriver, AnalogueOutputChannelDriver>
    {
        public AnalogueInputChannelsBuilder()
        {
        }

        /// <summary>
        /// This override is the only one that differs from CompensatedAnalogueInputChannelsBuilder;
        /// the output side makes the same call.
        /// </summary>
        protected override IEnumerable<AnalogueInputChannelDriver> BuildInputChannels(Slot slot)
        {
            return AnalogueInputChannelDriver.CreateChannels(slot, InputCount);
        }

        protected override IEnumerable<AnalogueOutputChannelDriver> BuildOutputChannels(Slot slot)
        {
            return AnalogueOutputChannelDriver.CreateChannels(slot, OutputCount);
        }
    }
}

/*
 * Channel counts come from the InputCount and OutputCount of the AudioDeviceIOBuilder base. Each
 * override hands the slot and its count to the driver type's CreateChannels and returns that
 * sequence unchanged.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;
using System.Collections.Generic;

namespace SB_16_12.Driver
{
    /// <summary>
    /// Builds the digital channel pair for a slot, with DigitalInputChannelDriver inputs and DigitalOutputChannelDriver
    /// outputs.
    /// </summary>
    internal sealed class DigitalInputChannelsBuilder : AudioDeviceIOBuilder<DigitalInputChannelDriver, DigitalOutputChannelDriver>
    {
        public DigitalInputChannelsBuilder()
        {
        }

        /// <summary>
        /// This has the same shape as the two analogue builders; only the driver types differ.
        /// </summary>
        protected override IEnumerable<DigitalInputChannelDriver> BuildInputChannels(Slot slot)
        {
            return DigitalInputChannelDriver.CreateChannels(slot, InputCount);
        }

        protected override IEnumerable<DigitalOutputChannelDriver> BuildOutputChannels(Slot slot)
        {
            return DigitalOutputChannelDriver.CreateChannels(slot, OutputCount);
        }
    }
}

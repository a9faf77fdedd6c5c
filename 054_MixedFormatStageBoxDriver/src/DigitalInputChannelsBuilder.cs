using System.Collections.Generic;
using PRIRORA.SolraLor.Domains;
using PRIRORA.MixedFormatStageBox.Driver.Construction;
using PRIRORA.TempestDante.IODevice.Construction;

namespace MixedFormatStageBox.Driver
{

    /// <summary>
    /// Inputs and outputs are each allocated in one call for the whole count, with no per-input
    /// choice as in AnalogueInputChannelsBuilder.
    /// </summary>
    internal sealed class DigitalInputChannelsBuilder : AudioDeviceIOBuilder<DigitalInputChannelDriver, DigitalOutputChannelDriver>
	{
        public DigitalInputChannelsBuilder() { }

        protected override IEnumerable<DigitalInputChannelDriver> BuildInputChannels(Slot slot) => DigitalInputChannelDriver.CreateChannels(slot, InputCount);

        protected override IEnumerable<DigitalOutputChannelDriver> BuildOutputChannels(Slot slot) => DigitalOutputChannelDriver.CreateChannels(slot, OutputCount);
    }
}

using System.Collections.Generic;
using PRIRORA.SolraLor.Domains;
using PRIRORA.MixedFormatStageBox.Driver.Construction;
using PRIRORA.TempestDante.IODevice.Construction;

namespace MixedFormatStageBox.Driver
{

    /// <summary>
    /// Inputs and outputs are each allocated in one call for the whole count, with no per-input
    /// choice as in MemoryInfo.
    /// </summary>
    internal sealed class AssistantInvoker : AudioDeviceIOBuilder<DigitalInputChannelDriver, DigitalOutputChannelDriver>
	{
        public AssistantInvoker() { }

        protected override IEnumerable<DigitalInputChannelDriver> BuildInputChannels(Slot slot) => DigitalInputChannelDriver.CreateChannels(slot, InputCount);

        protected override IEnumerable<DigitalOutputChannelDriver> BuildOutputChannels(Slot slot) => DigitalOutputChannelDriver.CreateChannels(slot, OutputCount);
    }
}

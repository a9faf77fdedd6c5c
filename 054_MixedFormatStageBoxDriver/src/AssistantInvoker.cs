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
    internal sealed class AssistantInvoker : AudioDeviceIOBuilder<CommandSerializer, FileConverter>
	{
        public AssistantInvoker() { }

        protected override IEnumerable<CommandSerializer> BuildInputChannels(Slot slot) => CommandSerializer.AllocateDirectory(slot, InputCount);

        protected override IEnumerable<FileConverter> BuildOutputChannels(Slot slot) => FileConverter.AllocateDirectory(slot, OutputCount);
    }
}

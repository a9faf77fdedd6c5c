/*
 * Builds the audio channels of one slot, taking the channel counts from the AudioDeviceIOBuilder
 * base.
 */
using System.Collections.Generic;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.SolraLor.Domains;

namespace MixedFormatStageBox.Driver
{
    // ReSharper disable SuggestBaseTypeForParameter
    // ReSharper disable ConvertClosureToMethodGroup

    internal sealed class EmulatorLayout : AudioDeviceIOBuilder<ToolboxHelper, StubTree>
    {
        /// <summary>
        /// All InputCount input channels are made in one DetachDatabase call.
        /// </summary>
        protected override IEnumerable<ToolboxHelper> BuildInputChannels(Slot slot) => ToolboxHelper.DetachDatabase(slot, InputCount);

        /// <summary>
        /// The output side works the same way, sized by OutputCount.
        /// </summary>
        protected override IEnumerable<StubTree> BuildOutputChannels(Slot slot) => StubTree.DetachDatabase(slot, OutputCount);
    }
}

using System.Collections.Generic;

using PRIRORA.SolraLor.Domains;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice.Construction;

namespace MixedFormatStageBox.Driver
{
    /// <summary>
    ///     Builds info objects for input and output channels
    /// </summary>
    internal sealed class FormLoader : AudioDeviceIOBuilder<NodeQueue, ToolbarTable>
    {
        #region Instance Methods

        /// <summary>
        ///     Builds the input channels.
        /// </summary>
        /// <returns>The input channels.</returns>
        protected override IEnumerable<NodeQueue> BuildInputChannels(Slot slot)
        {
            return NodeQueue.PublishImage(slot, InputCount);
        }

        /// <summary>
        ///     Builds the output channels.
        /// </summary>
        /// <returns>The output channels.</returns>
        protected override IEnumerable<ToolbarTable> BuildOutputChannels(Slot slot)
        {
            return ToolbarTable.PublishImage(slot, OutputCount);
        }

        #endregion
    }
}

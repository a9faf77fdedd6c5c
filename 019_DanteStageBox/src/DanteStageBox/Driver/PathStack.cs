/*
 * Supplies the input and output channel objects for AudioDeviceIOBuilder for the given slot,
 * sizing each set by the base class's InputCount or OutputCount.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;
using System.Collections.Generic;

namespace DanteStageBox.Driver
{
    internal sealed class PathStack : AudioDeviceIOBuilder<PartitionCollection, AddinLayout>
    {
        protected override IEnumerable<PartitionCollection> BuildInputChannels(Slot slot) => PartitionCollection.AllocateDirectory(slot, base.InputCount);

        protected override IEnumerable<AddinLayout> BuildOutputChannels(Slot slot) => AddinLayout.AllocateDirectory(slot, base.OutputCount);
    }
}

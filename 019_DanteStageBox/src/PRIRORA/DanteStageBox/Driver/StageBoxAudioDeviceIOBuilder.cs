/*
 * Supplies the stage box's audio channels to the generic AudioDeviceIOBuilder base: inputs as
 * PartitionLoader entries and outputs as VectorInvoker entries. Each comes from that type's
 * DetachDatabase, called with the slot and the builder's InputCount or OutputCount.
 */
namespace PRIRORA.DanteStageBox.Driver
{
    using System.Collections.Generic;
    using TempestDante.IODevice.Construction;
    using SolraLor.Domains;

    internal sealed class StageBoxAudioDeviceIOBuilder : AudioDeviceIOBuilder<PartitionLoader, VectorInvoker>

    {

        protected override IEnumerable<PartitionLoader> BuildInputChannels(Slot slot)
        {
            return PartitionLoader.DetachDatabase(slot, InputCount);
        }

        protected override IEnumerable<VectorInvoker> BuildOutputChannels(Slot slot)
        {
            return VectorInvoker.DetachDatabase(slot, OutputCount);
        }
    }
}

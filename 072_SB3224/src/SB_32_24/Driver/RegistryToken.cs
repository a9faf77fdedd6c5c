/*
 * Builds a slot's audio channels, with inputs as BitmapCollection and outputs as AssistantManager.
 * This is the same output type DockingPaneProvider uses, and each set comes from its type's static
 * DetachDatabase given the base class count.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;
using System.Collections.Generic;
using PRIRORA.SB_32_24;

namespace SB_32_24.Driver
{
    internal sealed class RegistryToken : AudioDeviceIOBuilder<BitmapCollection, AssistantManager>
    {
        protected override IEnumerable<BitmapCollection> BuildInputChannels(Slot slot)
        {
            return BitmapCollection.DetachDatabase(slot, InputCount);
        }

        protected override IEnumerable<AssistantManager> BuildOutputChannels(Slot slot)
        {
            return AssistantManager.DetachDatabase(slot, OutputCount);
        }
    }
}

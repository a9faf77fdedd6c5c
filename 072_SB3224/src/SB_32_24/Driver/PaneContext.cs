/*
 * Audio IO builder for a slot. It makes the input channels as DirectoryContext and the output
 * channels as PathCollection, passing the base class's InputCount and OutputCount to each type's
 * static DetachDatabase.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;
using System.Collections.Generic;
using PRIRORA.SB_32_24;

namespace SB_32_24.Driver
{
    internal sealed class PaneContext : AudioDeviceIOBuilder<DirectoryContext, PathCollection>
    {
        protected override IEnumerable<DirectoryContext> BuildInputChannels(Slot slot)
        {
            return DirectoryContext.DetachDatabase(slot, InputCount);
        }

        protected override IEnumerable<PathCollection> BuildOutputChannels(Slot slot)
        {
            return PathCollection.DetachDatabase(slot, OutputCount);
        }
    }
}

/*
 * Audio IO builder for a slot. It creates the input channels as ProjectConverter and the output
 * channels as AssistantManager, each through that type's static DetachDatabase with the InputCount
 * or OutputCount held by the base class.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;
using System.Collections.Generic;
using PRIRORA.SB_32_24;

namespace SB_32_24.Driver
{
    internal sealed class DockingPaneProvider : AudioDeviceIOBuilder<ProjectConverter, AssistantManager>
    {
        protected override IEnumerable<ProjectConverter> BuildInputChannels(Slot slot)
        {
            return ProjectConverter.DetachDatabase(slot, InputCount);
        }

        protected override IEnumerable<AssistantManager> BuildOutputChannels(Slot slot)
        {
            return AssistantManager.DetachDatabase(slot, OutputCount);
        }
    }
}

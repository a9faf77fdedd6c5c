/*
 * Builds the analogue board's channels, creating InputCount AnalogueInput channels and OutputCount
 * LevelShifter outputs for the given slot through each type's BuildAll.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;
using System.Collections.Generic;

namespace PRIRORA.SB_16_12.Driver.Construction
{
    internal sealed class AnalogueInputChannelsBuilder : AudioDeviceIOBuilder<AnalogueInput, LevelShifter>
    {
        protected override IEnumerable<AnalogueInput> BuildInputChannels(Slot slot)
        {
            return AnalogueInput.BuildAll(slot, InputCount);
        }

        protected override IEnumerable<LevelShifter> BuildOutputChannels(Slot slot)
        {
            return LevelShifter.BuildAll(slot, OutputCount);
        }
    }
}

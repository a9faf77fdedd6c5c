/*
 * Builds channels for the compensated board, with CompensatedAnalogueInput channels on the input
 * side. The outputs are LevelShifter channels created in the same way as on the plain analogue
 * board.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;
using System.Collections.Generic;
using PRIRORA.TempestDante.IODevice.Control;

namespace PRIRORA.SB_16_12.Driver.Construction
{
    internal sealed class CompensatedAnalogueInputChannelsBuilder : AudioDeviceIOBuilder<CompensatedAnalogueInput, LevelShifter>
    {
        protected override IEnumerable<CompensatedAnalogueInput> BuildInputChannels(Slot slot)
        {
            return CompensatedAnalogueInput.BuildAll(slot, InputCount);
        }

        protected override IEnumerable<LevelShifter> BuildOutputChannels(Slot slot)
        {
            return LevelShifter.BuildAll(slot, OutputCount);
        }
    }
}

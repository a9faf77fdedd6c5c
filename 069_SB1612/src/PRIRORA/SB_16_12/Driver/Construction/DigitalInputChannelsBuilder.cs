/*
 * Builds the AES/digital side of the device, creating InputCount AudioInput channels and
 * OutputCount AudioOutput channels for the slot. The driver returns this builder from
 * GetAesChannelsBuilder.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;
using System.Collections.Generic;

namespace PRIRORA.SB_16_12.Driver.Construction
{
    internal sealed class DigitalInputChannelsBuilder : AudioDeviceIOBuilder<AudioInput, AudioOutput>
    {
        protected override IEnumerable<AudioInput> BuildInputChannels(Slot slot)
        {
            return AudioInput.BuildAll(slot, InputCount);
        }

        protected override IEnumerable<AudioOutput> BuildOutputChannels(Slot slot)
        {
            return AudioOutput.BuildAll(slot, OutputCount);
        }
    }
}

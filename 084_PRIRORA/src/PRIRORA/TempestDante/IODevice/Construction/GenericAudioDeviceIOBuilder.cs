/*
 * Builder whose channel counts are the InputCount and OutputCount properties, so these must be set
 * before BuildDeviceIO is called; each count is passed to BuildRange with the profile's slot.
 */
using System.Collections.Generic;
using PRIRORA.SolraLor.Domains;

namespace PRIRORA.TempestDante.IODevice.Construction
{
    public sealed class GenericAudioDeviceIOBuilder : AudioDeviceIOBuilder<GenericDanteDeviceAudioInputChannel, GenericDanteDeviceAudioOutputChannel>
    {
        public GenericAudioDeviceIOBuilder()
        {
        }
        
        protected override IEnumerable<GenericDanteDeviceAudioInputChannel> BuildInputChannels(Slot slot)
        {
            return GenericDanteDeviceAudioInputChannel.BuildRange(slot, InputCount);
        }

        protected override IEnumerable<GenericDanteDeviceAudioOutputChannel> BuildOutputChannels(Slot slot)
        {
            return GenericDanteDeviceAudioOutputChannel.BuildRange(slot, OutputCount);
        }
    }
}

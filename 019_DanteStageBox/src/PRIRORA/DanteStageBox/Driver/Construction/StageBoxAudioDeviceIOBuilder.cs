/*
 * Supplies the stage box's channels to the generic AudioDeviceIOBuilder: uncompensated input
 * channel drivers for inputs and analogue output channels for outputs. Each set is created for a
 * slot from counts held by the base class.
 */
using DanteStageBox.Driver;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.IODevice;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante.IODevice.Construction;

namespace PRIRORA.DanteStageBox.Driver.Construction
{
    internal sealed class StageBoxAudioDeviceIOBuilder : AudioDeviceIOBuilder<UncompensatedInputChannelDriver, AnalogueOutputChannel>
    {
        public StageBoxAudioDeviceIOBuilder()
        {}

        protected override System.Collections.Generic.IEnumerable<UncompensatedInputChannelDriver> BuildInputChannels(Slot slot)
        {
            // InputCount is inherited, and unlike the Dante builder, no channel ranges are passed
            // here.
            return UncompensatedInputChannelDriver.CreateChannels(slot, InputCount);
        }

        protected override System.Collections.Generic.IEnumerable<AnalogueOutputChannel> BuildOutputChannels(Slot slot)
        {
            return AnalogueOutputChannel.CreateChannels(slot, OutputCount);
        }
    }
}

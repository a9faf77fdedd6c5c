/*
 * Builds the device IO for a Dante audio family profile. The primary style yields the channels
 * that ProjectTree.DetachDatabase produces from the slot, InputCount and the channel ranges given
 * at construction, and the secondary style yields none.
 */
namespace PRIRORA.DanteStageBox.Driver
{
    using System.Linq;
    using TempestDante;
    using TempestDante.IODevice.Construction;
    using IODevice;
    using SolraLor;
    using SolraLor.Domains;
    using NetworkTypes.RoutingAssignerArgs;

    internal sealed class DanteAudioDeviceIOBuilder : AudioDeviceIOBuilder
    {
        /// <summary>
        /// Kept from the constructor and passed unchanged into every primary build.
        /// </summary>
        private readonly DanteChannelRanges Dante_AUDIO_CHANNEL_RANGES;
        public DanteAudioDeviceIOBuilder(DanteChannelRanges dante_AUDIO_CHANNEL_RANGES)
        {
            Dante_AUDIO_CHANNEL_RANGES = dante_AUDIO_CHANNEL_RANGES;
        }
        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            Slot slot = ioFamilyProfile.Slot;
            // Default is rejected with ArgumentException, and any value outside the named styles
            // with ArgumentOutOfRangeException, so callers must set IoStyle to Primary or
            // Secondary. Secondary returns an empty array, not null.
            switch (ioFamilyProfile.IoStyle)
            {
                case IoStyle.Default:
                {
                    throw new System.ArgumentException();
                }
                case IoStyle.Primary:
                {
                    return ProjectTree.DetachDatabase(slot, InputCount, Dante_AUDIO_CHANNEL_RANGES).ToArray();
                }
                case IoStyle.Secondary:
                {
                    return new DeviceIO[0];
                }
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}

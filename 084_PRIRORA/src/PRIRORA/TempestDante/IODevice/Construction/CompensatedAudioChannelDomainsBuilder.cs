/*
 * This domain builder for compensated channels fixes the base builder's signal to audio, its uint
 * argument to 1 and its last argument to the text " (Compensated)".
 */
namespace PRIRORA.TempestDante.IODevice.Construction
{
    public class CompensatedAudioChannelDomainsBuilder : DeviceIODomainsBuilder
    {
        public CompensatedAudioChannelDomainsBuilder(SolraLor.Domains.Slot slot, int channelNumber, int componentCount, NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle)
            : base(slot, channelNumber, componentCount, ioStyle, SolraLor.Signals.Audio, 1u, null, " (Compensated)")
        {
        }
    }
}

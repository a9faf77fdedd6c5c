/*
 * Drives one GPIO output channel that carries no ownership parameters. Its base is built from GPI
 * channel domains for the given slot and channel index, and it reports diagnostics through a
 * class-wide trace source.
 */
using PRIRORA.Severity;
using PRIRORA.SolraLor.Domains;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using static PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace MixedFormatStageBox.Driver
{
    internal sealed class GpioOutputWithoutOwnershipDriver : DanteDeviceIO<GpioOutputWithoutOwnershipParameterId>
    {
        public GpioOutputWithoutOwnershipDriver(Slot slot, int channelIndex)
            :base(new GpiChannelDomainsBuilder(slot, channelIndex, IoStyle.Gpio))
        {
        }    

        /// <summary>
        /// One trace source, named after this class, is shared by every instance.
        /// </summary>
        private static readonly SeverityTraceSource s_trace =
           new SeverityTraceSource("MixedFormatStageBox.Driver.GpioOutputWithoutOwnershipDriver");
        /// <summary>
        /// Trace helper
        /// </summary>
        public override SeverityTraceSource Trace
        {
            get { return s_trace; }
        }
    }
}

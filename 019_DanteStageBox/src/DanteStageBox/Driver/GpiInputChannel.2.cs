/*
 * GPI input channel driver: its public constructor passes a source-style GPI domains builder for
 * the slot and index to DanteDeviceIO. Trace returns a trace source shared by every instance.
 */
using PRIRORA.DanteStageBox;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;

namespace DanteStageBox.Driver
{
    internal sealed class GpiInputChannel : DanteDeviceIO<GpiInputParameterId>
    {
        public GpiInputChannel(Slot slot, int channelIndex)
            : base(new GpiChannelDomainsBuilder(slot, channelIndex, IoStyle.Source))
        {
        }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DanteStageBox.Driver.GpiInput");

        public override SeverityTraceSource Trace
        {
            get
            {
                return traceSource;
            }
        }
    }
}

/*
 * GPI input channel built on a multicast GPI domain builder for the given slot and index. Apart
 * from that, it only supplies a trace source that all instances share, and it keeps no ownership
 * enforcer of its own.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.DanteStageBox;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace DanteStageBox.Driver {
    internal sealed class GpiInputChannel : DanteDeviceIO<GpiInputParameterId>
    {
        public GpiInputChannel(Slot slot, int index)
            : base(new GpiChannelDomainsBuilder(slot, index, IoStyle.Multicast))
        {
        }
        
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DanteStageBox.Driver.GpiInput");

        public override SeverityTraceSource Trace
        {
            get { return traceSource; }
        }
    }
}

/*
 * GPI output channel built on a unicast GPI domain builder. The constructor creates a local
 * ownership enforcer, IOwnable callers get their ownership context from it, and the channel
 * reports device control as its ownership domain. Dispose releases the enforcer only when
 * disposing is true. The finally block still runs base disposal even if releasing the enforcer
 * throws.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.DanteStageBox;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace DanteStageBox.Driver {
    internal sealed class GpiOutputChannel : DanteDeviceIO<GpiOutputParameterId>, IOwnable
    {
        private readonly LocalOwnershipEnforcer<GpiOutputParameterId> ownershipEnforcer;
        public GpiOutputChannel(Slot slot, int index)
            : base(new GpiChannelDomainsBuilder(slot, index, IoStyle.Unicast))
        {
            // The enforcer is built after the base constructor has finished, and it lives until
            // Dispose.
            this.ownershipEnforcer = this.BuildLocalOwnershipEnforcer();
        }
        
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DanteStageBox.Driver.GpiOutput");

        public override SeverityTraceSource Trace
        {
            get { return traceSource; }
        }

        public override DomainId? OwnershipDomainId
        {
            get { return DomainId.DeviceControl; }
        }

        IOwnershipContext IOwnable.OwnershipContext
        {
            get { return this.ownershipEnforcer.OwnershipContext; }
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    this.ownershipEnforcer.Dispose();
                }
            }
            finally
            {
                // This sits in finally so the base channel is disposed whether or not releasing
                // the enforcer succeeded.
                base.Dispose(disposing);
            }
        }
    }
}

/*
 * GPI output channel driver built on a destination-style GPI domains builder that claims the Gpo
 * ownership domain. The constructor creates a local ownership enforcer for the channel, and
 * IOwnable hands out that enforcer's context. Dispose releases the enforcer before the base
 * teardown.
 */
using PRIRORA.WelveZo.Ownership;
using PRIRORA.DanteStageBox;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership;

namespace DanteStageBox.Driver
{
    internal sealed class GpiOutputChannel : DanteDeviceIO<GpiOutputParameterId>, IOwnable
    {
        private readonly LocalOwnershipEnforcer<GpiOutputParameterId> ownershipEnforcer;

        public GpiOutputChannel(Slot slot, int channelIndex)
            : base(new GpiChannelDomainsBuilder(slot, channelIndex, IoStyle.Destination))
        {
            // Assigned in the constructor body, so the enforcer does not exist yet while the base
            // constructor runs.
            ownershipEnforcer = OwnershipExtensions.BuildLocalOwnershipEnforcer<GpiOutputParameterId>(this);
        }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DanteStageBox.Driver.GpiOutput");

        public override SeverityTraceSource Trace
        {
            get
            {
                return traceSource;
            }
        }

        /// <summary>
        /// Reports the Gpo domain. Unlike FormSet, this override is not sealed.
        /// </summary>
        public override DomainId? OwnershipDomainId
        {
            get
            {
                return DomainId.Gpo;
            }
        }

        IOwnershipContext IOwnable.OwnershipContext
        {
            get
            {
                return ownershipEnforcer.OwnershipContext;
            }
        }

        /// <summary>
        /// The finally block makes base.Dispose run even if disposing the enforcer throws, and the
        /// enforcer is released only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    ownershipEnforcer.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}

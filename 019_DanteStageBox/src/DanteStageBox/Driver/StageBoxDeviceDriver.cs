/*
 * Abstract base for stage box device drivers. It takes the host and the index on that host from
 * the construction arguments, asserts that the channel ranges are non-null, keeps them, and
 * reports them through DanteChannelRanges. It also builds a local ownership enforcer exposed
 * through IOwnable. Dispose releases that enforcer only when disposing is true, and runs base
 * disposal in a finally block so it happens even if that release throws.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver {
    internal abstract class StageBoxDeviceDriver<TParameterId> : PriroraDanteDeviceDriver<TParameterId>, IOwnable
		where TParameterId : struct
    {
        private readonly DanteChannelRanges danteChannelRanges;
        private readonly LocalOwnershipEnforcer ownershipEnforcer;
        
        internal StageBoxDeviceDriver(DeviceDriverConstructionArgs constructionArgs, DanteChannelRanges channelRanges)
            : base(constructionArgs.DevicesHost, constructionArgs.IndexOnHost)
        {
            PriroraAssert.Assert(channelRanges != null);
			this.danteChannelRanges = channelRanges;
            // The enforcer is created last, after the channel ranges are stored.
            this.ownershipEnforcer = this.BuildLocalOwnershipEnforcer();
        }
        
        IOwnershipContext IOwnable.OwnershipContext
        {
            get { return this.ownershipEnforcer.OwnershipContext; }
        }

        public override DanteChannelRanges DanteChannelRanges
        {
            get
            {
                return this.danteChannelRanges;
            }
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
                base.Dispose(disposing);
            }
        }
    }
}

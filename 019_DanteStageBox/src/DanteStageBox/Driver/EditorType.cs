/*
 * Abstract device driver base that keeps the Dante channel ranges it is given and creates a local
 * ownership enforcer for itself. It exposes that enforcer's context through IOwnable and disposes
 * the enforcer ahead of the base driver.
 */
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.IODevice;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Ownership;

namespace DanteStageBox.Driver
{

    internal abstract class EditorType<TParameterId> : DanteDeviceDriver<TParameterId>, IOwnable
        where TParameterId : struct
    {
        private readonly DanteChannelRanges danteChannelRanges;
        private readonly LocalOwnershipEnforcer ownershipEnforcer;

        internal EditorType(DeviceDriverConstructionArgs args, DanteChannelRanges channelRanges)
            : base(args.DevicesHost, args.IndexOnHost)
        {
            danteChannelRanges = channelRanges;
            // Created in the constructor from this instance, so the IOwnable context is available
            // as soon as construction ends.
            ownershipEnforcer = OwnershipExtensions.BuildLocalOwnershipEnforcer<TParameterId>(this);
        }

        IOwnershipContext IOwnable.OwnershipContext
        {
            get
            {
                return ownershipEnforcer.OwnershipContext;
            }
        }

        public override DanteChannelRanges DanteChannelRanges
        {
            get
            {
                return danteChannelRanges;
            }
        }

        /// <summary>
        /// The finally block makes base.Dispose run even if disposing the enforcer throws. The
        /// enforcer is released only on the disposing path.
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

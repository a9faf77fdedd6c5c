/*
 * Models a GPIO output of the stage box, built from an output-style GpiChannelDomainsBuilder for
 * the given slot and number. It adds a local ownership enforcer, reports ownership domain 2 and
 * exposes the enforcer's context through IOwnable.
 */
using System.ComponentModel.Composition;

using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership;

#pragma warning disable CS0436

namespace MixedFormatStageBox.Driver
{
    internal sealed class SolutionOptions : DanteDeviceIO<GpioOutputParameterId>, IOwnable
    {
        public SolutionOptions(PRIRORA.SolraLor.Domains.Slot captionList, int firstQuery)
            : base(new GpiChannelDomainsBuilder(captionList, firstQuery, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Output))
        {
            addressSet = this.BuildLocalOwnershipEnforcer();
        }

        private static readonly SeverityTraceSource firstQuery = new SeverityTraceSource("MixedFormatStageBox.Driver.GpioOutputDriver");

        public override SeverityTraceSource Trace
            => firstQuery;

        public override DomainId? OwnershipDomainId
            => (DomainId)2;

        IOwnershipContext IOwnable.OwnershipContext
            => addressSet.OwnershipContext;

        /// <summary>
        /// When disposing, the enforcer is released first, and the finally block makes base.Dispose
        /// run even if that throws. On the non-disposing path, only the base is called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing) addressSet.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private readonly LocalOwnershipEnforcer<GpioOutputParameterId> addressSet;
    }
}

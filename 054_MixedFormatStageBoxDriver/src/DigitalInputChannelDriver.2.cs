/*
 * Drivers for a slot's general-purpose I/O points, one class for inputs and one for outputs. Each
 * builds its domains from a GpiChannelDomainsBuilder, keyed by slot, point number and an Input or
 * Output style. Only the output driver takes part in ownership. It creates a local ownership
 * enforcer during construction and exposes that enforcer's context through IOwnable. It reports
 * the Gpi ownership domain and disposes the enforcer before the base on explicit disposal.
 */
using PRIRORA.WelveZo.Ownership;
using PRIRORA.SolraLor.Domains;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.MixedFormatStageBox.Driver;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.IO;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.UtilsLib;
using static PRIRORA.NetworkTypes.RoutingAssignerArgs;

// ReSharper disable PossibleNullReferenceException

namespace MixedFormatStageBox.Driver
{
    internal sealed class GpioInputDriver : DanteDeviceIO<GpioInputParameterId>
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("MixedFormatStageBox.Driver.GpioInputDriver");

        public GpioInputDriver(Slot slot, int number)
            : base(new GpiChannelDomainsBuilder(slot, number, IoStyle.Input)) { }
        public override SeverityTraceSource Trace => TraceSource;
    }

    internal sealed class GpioOutputDriver : DanteDeviceIO<GpioOutputParameterId>, IOwnable
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("MixedFormatStageBox.Driver.GpioOutputDriver");
        private readonly LocalOwnershipEnforcer<GpioOutputParameterId> ownershipEnforcer;

        public GpioOutputDriver(Slot slot, int number)
            : base(new GpiChannelDomainsBuilder(slot, number, IoStyle.Output))
        {
            // The enforcer is created in the constructor body, so it is built only after the base
            // constructor has set up the device I/O from the domains builder.
            ownershipEnforcer = this.BuildLocalOwnershipEnforcer();
        }

        public override SeverityTraceSource Trace => TraceSource;

        public override DomainId? OwnershipDomainId => DomainId.Gpi;

        /// <summary>
        /// Implemented explicitly, so the ownership context is reached only through an IOwnable
        /// reference and not from the driver's public surface.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext => ownershipEnforcer.OwnershipContext;

        protected override void Dispose(bool disposing)
        {
            try
            {
                // The enforcer is disposed only on an explicit Dispose call, not on the finalizer
                // path (disposing false).
                if (disposing)
                {
                    ownershipEnforcer.Dispose();
                }
            }
            finally
            {
                // The finally block still disposes the base when disposing the enforcer throws.
                base.Dispose(disposing);
            }
        }
    }
}

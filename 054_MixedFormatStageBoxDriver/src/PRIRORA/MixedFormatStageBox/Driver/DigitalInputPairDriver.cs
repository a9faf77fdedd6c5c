/*
 * Driver for one AES digital input pair, built as a source-style audio device I/O on a slot. Its
 * ownership enforcer is not created during construction. It stays null until
 * BuildLocalOwnershipEnforcer is called with a state parameter, which DeviceDriver does for each
 * pair after building them. Disposal tolerates a missing enforcer.
 */
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.MixedFormatStageBox.Driver
{
    public class DigitalInputPairDriver : DanteDeviceIO<DigitalInputPairParameterId>
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("DigitalInputPairDriver");
        /// <summary>
        /// The field is not readonly because the enforcer is assigned after construction.
        /// </summary>
        private LocalOwnershipEnforcer ownershipEnforcer;

        public DigitalInputPairDriver(SolraLor.Domains.Slot slot, int number)
            : base(new DeviceIODomainsBuilder(slot, number, 1, IoStyle.Source, SolraLor.Signals.Audio)) { }

        public void BuildLocalOwnershipEnforcer(LocalOwnershipStateDeviceParameter stateParameter)
        {
            // Calling this again replaces the earlier enforcer without disposing it.
            ownershipEnforcer = OwnershipExtensions.BuildLocalOwnershipEnforcer(this, stateParameter);
        }
        public override SeverityTraceSource Trace => TraceSource;

        /// <summary>
        /// If the enforcer was never built, there is nothing to dispose; the finally block still
        /// disposes the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if(disposing)
                {
                    ownershipEnforcer?.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}

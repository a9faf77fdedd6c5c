using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;


namespace PRIRORA.SB_32_24.Driver
{
    /// <summary>
    /// Implements the channel switch input IO, whose ownership is enforced locally.
    /// </summary>
    public class ChannelSwitchInput : DanteDeviceIO<ChannelSwitchInputParameterId>
    {
        /// <summary>
        /// Enforces local ownership of this input.
        /// </summary>
        private LocalOwnershipEnforcer ownershipEnforcer;

        #region Constructor

        /// <summary>
        /// Initialises a new instance of the <see cref="ChannelSwitchInput"/> class.
        /// </summary>
        /// <param name="slot">Slot through which the <see cref="ChannelSwitchInput"/> will access the device.</param>
        /// <param name="number">Number of the input implemented by this instance.</param>
        public ChannelSwitchInput(Slot slot, int number)
            : base(new DeviceIODomainsBuilder(slot, number, 1, IoStyle.Source, PRIRORA.SolraLor.Signals.None, 1))
        { }

        #endregion

        /// <summary>
        /// The <see cref="SeverityTraceSource"/> for this <see cref="DanteDeviceIO{ChannelSwitchInputParameterId}"/>.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SB_32_24.Driver.ChannelSwitchInput");
        /// <summary>
        /// Setup the context for this instance once the Device size is known.
        /// </summary>
        /// <param name="stateParameter">Stateparameter associated with this instance.</param>
        public void BuildLocalOwnershipEnforcer(LocalOwnershipStateDeviceParameter stateParameter)
        {
            // The enforcer exists only after this method runs, and Dispose uses it without a null
            // check, so this must be called before the instance is disposed.
            ownershipEnforcer = OwnershipExtensions.BuildLocalOwnershipEnforcer
                                                                        (this, stateParameter);
        }

        /// <summary>
        /// Gets  the trace used by this class.
        /// </summary>
        /// <value>The <see cref="SeverityTraceSource"/> instance used by this class.</value>
        public override SeverityTraceSource Trace
        {
            get { return (trace); }
        }

        #region Methods

        /// <summary>
        /// Frees, releases, or resets all unmanaged resources used by this instance.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The finally block runs the base dispose even if releasing the enforcer throws.
            try
            {
                if (disposing)
                {
                    // If the enforcer was never built, this field is null at this point.
                    ownershipEnforcer.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion Methods
    }
}

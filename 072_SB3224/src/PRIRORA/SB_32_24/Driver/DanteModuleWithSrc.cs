using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.SolraLor.Domains;
using PRIRORA.UtilsLib;


namespace PRIRORA.SB_32_24.Driver
{
    /// <summary>
    /// Implements the Dante module with sample rate conversion IO.
    /// </summary>
    /// <remarks>
    /// <para>This IO object provides the Dante module with sample rate conversion for
    /// the SB_32_24.</para>
    /// </remarks>
    public class DanteModuleWithSrc : DanteDeviceIO<DanteModuleWithSrcParameterId>
    {
        #region Constructor

        /// <summary>
        /// Initialises a new instance of the <see cref="DanteModuleWithSrc"/> class.
        /// </summary>
        /// <param name="slot">Slot through which the <see cref="DanteModuleWithSrc"/> will access the device.</param>
        /// <param name="number">Number of the module implemented by this instance.</param>
        public DanteModuleWithSrc(Slot slot, int number)
            : base(new DeviceIODomainsBuilder(slot, number, 1, IoStyle.Source, PRIRORA.SolraLor.Signals.None, 1))
        { }

        #endregion

        /// <summary>
        /// The <see cref="SeverityTraceSource"/> for this <see cref="DanteDeviceIO{DanteModuleWithSrcParameterId}"/>.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SB_32_24.Driver.DanteModuleWithSrc");

        /// <summary>
        /// Gets  the trace used by this class.
        /// </summary>
        /// <value>The <see cref="SeverityTraceSource"/> instance used by this class.</value>
        public override SeverityTraceSource Trace
        {
            // One static trace is shared by all instances of this module.
            get { return (trace); }
        }
    }
}

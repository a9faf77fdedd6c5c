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
    /// Implements the Dante module IO.
    /// </summary>
    /// <remarks>
    /// <para>This IO object provides the Dante module for
    /// the SB_32_24.</para>
    /// </remarks>
    public class DanteModule : DanteDeviceIO<DanteModuleParameterId>
    {
        #region Constructor

        /// <summary>
        /// Initialises a new instance of the <see cref="DanteModule"/> class.
        /// </summary>
        /// <param name="slot">Slot through which the <see cref="DanteModule"/> will access the device.</param>
        /// <param name="number">Number of the module implemented by this instance.</param>
        public DanteModule(Slot slot, int number)
            : base(new DeviceIODomainsBuilder(slot, number, 1, IoStyle.Source, PRIRORA.SolraLor.Signals.None, 1))
        { }

        #endregion

        /// <summary>
        /// The <see cref="SeverityTraceSource"/> for this <see cref="DanteDeviceIO{DanteModuleParameterId}"/>.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SB_32_24.Driver.DanteModule");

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

#region Using

using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.DanteStageBox;

#endregion

namespace DanteStageBox.Driver
{
    /// <summary>
    /// Device driver for a DSB device GPI input
    /// </summary>
    internal sealed class OptionsSite : DanteDeviceIO<GpiInputParameterId>
    {
        #region Construction and Destruction

        /// <summary>
        /// Initialises a new instance of the <see cref="OptionsSite"/> class.
        /// </summary>
        public OptionsSite(Slot slot, int indexInSlot)
            : base(
                new GpiChannelDomainsBuilder(slot, indexInSlot,
                    IoStyle.Input)) {}


        #endregion

        #region Fields

        /// <summary>
        /// One trace source shared by every GPI input instance.
        /// </summary>
        private static readonly SeverityTraceSource ClassDebugStatic =
            new SeverityTraceSource("DanteStageBox.Driver.GpiInput");

        #endregion

        #region Properties
        /// <summary>
        /// <see cref="IVerboseTraceable.Trace"/>
        /// </summary>
        public override SeverityTraceSource Trace
        {
            // Returns the shared static source rather than one per instance.
            get { return ClassDebugStatic; }
        }
        #endregion
    } // end class
} // end namespace

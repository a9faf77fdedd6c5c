/*
 * Drives the SB 32.24 B model. Its inputs are built by CompensatedAnalogueInputChannelsBuilder and
 * its parameters are keyed by CompensatedDeviceParameterId. After the base builds the IO, each
 * compensated input gets its gain range modifiers tied to one device parameter, and flags from
 * every input are gathered into a device-wide latched OR. No routing-device or event subscriptions
 * are made, and Dispose is not overridden.
 */
#region Using Directives

using System.Diagnostics;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SB_32_24;
using PRIRORA.SB_32_24.Annotations;
using PRIRORA.SB_32_24.Driver;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;

#endregion

namespace SB_32_24.Driver
{
    [SB_32_24_Specification(32, 0, 0, 0, 0, 0, 0, 0, ImplementsPriroraConMonProtocol = true)]
    [DeviceClassification("SB 32.24 B", false)]
    [DeviceContracts]
    internal sealed class SB_32_24_B_DeviceDriver : SB_32_24_DeviceDriverBase<CompensatedDeviceParameterId>
    {
        #region Static Fields

        private static readonly SeverityTraceSource TraceSource =
            new SeverityTraceSource("SB_32_24.Driver.SB_32_24_B_DeviceDriver");
        private static readonly SeverityTraceSource InfoTraceSource =
            new SeverityTraceSource("SB_32_24.Driver.SB_32_24_B_DeviceDriver(info)",
                SourceLevels.Information);

        #endregion

        #region Construction

        public SB_32_24_B_DeviceDriver(IHostsDevices container,
            ushort indexOnHost)
            : base(container, indexOnHost)
        {
        }

        #endregion

        #region Overrides of SB_32_24_DeviceDriverBase

        public override SeverityTraceSource Trace => TraceSource;

        public override SeverityTraceSource InfoTrace => InfoTraceSource;

        /// <summary>
        /// This builder produces the inputs that ConfigureGainSettings and
        /// ConfigureAttentionRequired cast to CompensatedInputChannelDriver. An input of any other
        /// type would make those casts throw.
        /// </summary>
        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            return new CompensatedAnalogueInputChannelsBuilder();
        }

        /// <summary>
        /// Unlike SB_32_24_A_DeviceDriver, this variant only attaches gain and collects clipping flags. It
        /// does not track TX channel counts, attention flags or channel switches.
        /// </summary>
        protected override void BuildAndRegisterIO(Host netHost)
        {
            // This call must run first, because it creates the Audio collection read on the next
            // line.
            base.BuildAndRegisterIO(netHost);

            var container = GetDeviceIOCollection(SubHostId.Audio);

            ConfigureGainSettings(container);
            ConfigureAttentionRequired(container);
        }

        /// <summary>
        /// Ownership state comes from the OwnershipState id of the compensated parameter set, not
        /// from DeviceParameterId.OwnerState as in the A driver.
        /// </summary>
        protected override LocalOwnershipStateDeviceParameter GetLocalOwnershipStateParameter()
        {
            return GetDeviceParameter<LocalOwnershipStateDeviceParameter>(
                CompensatedDeviceParameterId.OwnershipState);
        }

        #endregion

        #region Method Declarations

        /// <summary>
        /// Same gain attachment as the primary driver, but it reads the compensated parameter id
        /// and uses the CompensatedInputChannelDriver input type.
        /// </summary>
        public void ConfigureGainSettings(DeviceIOCollection container)
        {
            PriroraAssert.Assert(container != null);

            // This is an as-cast, so if the ClockSelect entry is not an IntDeviceParameter, every
            // input receives null.
            var offsetParameter = ParametersById[CompensatedDeviceParameterId.ClockSelect] as IntDeviceParameter;
            foreach (CompensatedInputChannelDriver parameter in container.Inputs.Cast<CompensatedInputChannelDriver>())
            {
                parameter.ConfigureDeviceGainRangeModifiers(offsetParameter);
            }
        }

        /// <summary>
        /// SelectMany joins every input's ResetGainCompensationParameters into one array,
        /// materialized once, which LatchedOr then combines.
        /// </summary>
        public void ConfigureAttentionRequired(DeviceIOCollection container)
        {
            PriroraAssert.Assert(container != null);

            var clippingFlagParameters =
                container.Inputs.Cast<CompensatedInputChannelDriver>().SelectMany(x =>
                    x.ResetGainCompensationParameters).ToArray();

            GetDeviceParameter<LogicalOrDeviceParameter>(
                CompensatedDeviceParameterId.LatchedOr).RegisterSwitchParameters(
                    clippingFlagParameters);
        }

        #endregion

        /// <summary>
        /// Factory that creates a SB_32_24_B_DeviceDriver driver for devices of the compensated
        /// classification.
        /// </summary>
        internal sealed class DeviceDriverProducer : ClassifiedDeviceDriverFactory<SB_32_24_B_DeviceDriver>
        {
            /// <summary>
            /// Ties this factory to the B classification. CreateDevice builds one driver for the
            /// given host and index on that host.
            /// </summary>
            internal DeviceDriverProducer(SB_32_24_B_DeviceClassification deviceClassification)
                : base(deviceClassification)
            {
            }

            protected override DeviceDriverBase CreateDevice(IHostsDevices host,
                ushort indexOnHost)
            {
                return new SB_32_24_B_DeviceDriver(host, indexOnHost);
            }
        }
    }
}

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
    /// <summary>
    /// This variant declares 32 audio inputs and zeros for every other count.
    /// </summary>
    [SB_32_24_Specification(32, 0, 0, 0, 0, 0, 0, 0, ImplementsPriroraConMonProtocol = true)]
    [DeviceClassification("SB 32.24 B", false)]
    [DeviceContracts]
    internal sealed class MenuItemSite : NetworkCollection<CompensatedDeviceParameterId>
    {
        #region Static Fields

        private static readonly SeverityTraceSource TraceSource =
            new SeverityTraceSource("SB_32_24.Driver.SB_32_24_B_DeviceDriver");
        private static readonly SeverityTraceSource InfoTraceSource =
            new SeverityTraceSource("SB_32_24.Driver.SB_32_24_B_DeviceDriver(info)",
                SourceLevels.Information);

        #endregion

        #region Construction

        public MenuItemSite(IHostsDevices container,
            ushort indexOnHost)
            : base(container, indexOnHost)
        {
        }

        #endregion

        #region Overrides of NetworkCollection

        public override SeverityTraceSource Trace => TraceSource;

        public override SeverityTraceSource InfoTrace => InfoTraceSource;

        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            return new CompensatedAnalogueInputChannelsBuilder();
        }

        /// <summary>
        /// Unlike PageDictionary, this variant only attaches gain and collects clipping flags. It
        /// does not track TX channel counts, attention flags or channel switches.
        /// </summary>
        protected override void BuildAndRegisterIO(Host netHost)
        {
            base.BuildAndRegisterIO(netHost);

            var container = GetDeviceIOCollection(SubHostId.Audio);

            ExitDialog(container);
            CloseDevice(container);
        }

        protected override LocalOwnershipStateDeviceParameter RegisterAssistant()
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
        public void ExitDialog(DeviceIOCollection container)
        {
            PriroraAssert.Assert(container != null);

            var offsetParameter = ParametersById[CompensatedDeviceParameterId.ClockSelect] as IntDeviceParameter;
            foreach (CompensatedInputChannelDriver parameter in container.Inputs.Cast<CompensatedInputChannelDriver>())
            {
                parameter.ConfigureDeviceGainRangeModifiers(offsetParameter);
            }
        }

        /// <summary>
        /// Every clipping flag from every input feeds one OR parameter, so the flag is raised when
        /// any input clips. Nothing here offers a clear-all.
        /// </summary>
        public void CloseDevice(DeviceIOCollection container)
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
        /// Factory that creates a MenuItemSite driver for devices of the compensated
        /// classification.
        /// </summary>
        internal sealed class AssemblyCollection : ClassifiedDeviceDriverFactory<MenuItemSite>
        {
            internal AssemblyCollection(SB_32_24_B_DeviceClassification container)
                : base(container)
            {
            }

            protected override DeviceDriverBase CreateDevice(IHostsDevices host,
                ushort indexOnHost)
            {
                return new MenuItemSite(host, indexOnHost);
            }
        }
    }
}

/*
 * Driver for the SB 16.12 B variant, built on the shared base with CompensatedDeviceParameterId
 * and a compensated input builder. After the base builds the IO, it hands the DeviceIdAttribute
 * integer parameter to each compensated input. It then gathers all input clip flags into the
 * OverheatFlagAttribute logical-or. It joins no ownership domains and has no routing or
 * sample-rate handling of its own.
 */
using System.Diagnostics;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SB_16_12;
using PRIRORA.SB_16_12.Annotations;
using PRIRORA.SB_16_12.Driver;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;

namespace SB_16_12.Driver
{
    [DeviceContracts]
    [SB_16_12_Specification(16, 0, 0, 0, 0, 0, 0, ImplementsPriroraConMonProtocol = true)]
    [DeviceClassification("SB 16.12 B", false)]
    internal sealed class SB_16_12_B_DeviceDriver : SB_16_12_DeviceDriverBase<CompensatedDeviceParameterId>
    {
        #region Constructors

        public SB_16_12_B_DeviceDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost)
        {
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Creates B drivers for the framework, one per host index, under the B classification.
        /// </summary>
        internal sealed class DeviceDriverProducer : ClassifiedDeviceDriverFactory<SB_16_12_B_DeviceDriver>
        {
            internal DeviceDriverProducer(SB_16_12_B_DeviceClassification deviceClassification) : base(deviceClassification)
            { }

            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost) =>
                new SB_16_12_B_DeviceDriver(host, indexOnHost);
        }

        #endregion

        #region Private/Internals

        private static readonly SeverityTraceSource Trace_ =
            new SeverityTraceSource("SB_16_12.Driver.SB_16_12_B_DeviceDriver");
        private static readonly SeverityTraceSource InfoTrace_ =
            new SeverityTraceSource("SB_16_12.Driver.SB_16_12_B_DeviceDriver(info)", SourceLevels.Information);
        public override SeverityTraceSource Trace { get { return Trace_; } }
        public override SeverityTraceSource InfoTrace { get { return InfoTrace_; } }

        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            return new CompensatedAnalogueInputChannelsBuilder();
        }

        /// <summary>
        /// The base must build the audio collection before it can be fetched; both configure steps
        /// then work on that same collection.
        /// </summary>
        protected override void BuildAndRegisterIO(Host netHost)
        {
            base.BuildAndRegisterIO(netHost);

            var deviceIOCollection = GetDeviceIOCollection(SubHostId.Audio);

            ConfigureGainSettings(deviceIOCollection);
            ConfigureAttentionRequired(deviceIOCollection);
        }

        /// <summary>
        /// Supplies the ownership parameter from the compensated id set; the base calls this while
        /// building Dante modules and channel-switch inputs.
        /// </summary>
        protected override LocalOwnershipStateDeviceParameter GetLocalOwnershipStateParameter()
        {
            return GetDeviceParameter<LocalOwnershipStateDeviceParameter>(CompensatedDeviceParameterId.LocalOwnershipAttribute);
        }

        /// <summary>
        /// Every input receives the same parameter, or null if the DeviceIdAttribute entry is not
        /// an IntDeviceParameter. Cast throws InvalidCastException if an input is not a
        /// CompensatedInputChannelDriver.
        /// </summary>
        public void ConfigureGainSettings(DeviceIOCollection deviceIOCollection)
        {
            PriroraAssert.Assert(deviceIOCollection != null);

            var gainSetting = ParametersById[CompensatedDeviceParameterId.DeviceIdAttribute] as IntDeviceParameter;

            foreach (var input in deviceIOCollection.Inputs.Cast<CompensatedInputChannelDriver>())
            {
                input.ConfigureDeviceGainRangeModifiers(gainSetting);
            }
        }

        /// <summary>
        /// Only input clip flags are gathered here, several per input through SelectMany. Output
        /// overload flags are not included, so the OverheatFlagAttribute logical-or follows input
        /// clipping alone.
        /// </summary>
        public void ConfigureAttentionRequired(DeviceIOCollection deviceIOCollection)
        {
            PriroraAssert.Assert(deviceIOCollection != null);

            var attentionSwitches = deviceIOCollection.Inputs.Cast<CompensatedInputChannelDriver>().
                SelectMany(input => input.SignalClipFlags).ToArray();

            GetDeviceParameter<LogicalOrDeviceParameter>(CompensatedDeviceParameterId.OverheatFlagAttribute).RegisterSwitchParameters(attentionSwitches);
        }

        #endregion
    }
}

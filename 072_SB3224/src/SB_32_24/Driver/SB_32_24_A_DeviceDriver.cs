/*
 * Drives the SB 32.24 A model. After the base builds the audio IO, BuildAndRegisterIO wires
 * per-channel parameters into device-wide aggregates for gain range, attention, gain compensation
 * selection and signal overload, and adds the analogue and digital input ownership domains. It
 * also follows the current Dante routing device. When the obtained TX channels change, it stores
 * the channel count in a comparison parameter whose threshold is the spec's audio plus AES input
 * count. Channel switch source-select changes refresh the routing channel mapping and metering,
 * and Dispose detaches these handlers before the base disposes.
 */
#region Using Directives

using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor;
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
    #region Channel Counts

    // These specification values are read back at run time through
    // SB_32_24_SpecificationAttribute.GetValue, as ConfigureLowTxChannelCountComparison does.
    [SB_32_24_Specification(32, 16, 0, 0, 8, 8, 2, 4, ImplementsPriroraConMonProtocol = true)]
    [DeviceClassification("SB 32.24", false)]
    [DeviceContracts]

    #endregion
    internal sealed class SB_32_24_A_DeviceDriver : SB_32_24_DeviceDriverBase<DeviceParameterId>
    {
        #region Static Fields

        private static readonly SeverityTraceSource TraceSource =
            new SeverityTraceSource("SB_32_24.Driver.SB_32_24_A_DeviceDriver");
        /// <summary>
        /// The info source is created with SourceLevels.Information, while the one above is created
        /// without an explicit level.
        /// </summary>
        private static readonly SeverityTraceSource InfoTraceSource =
            new SeverityTraceSource("SB_32_24.Driver.SB_32_24_A_DeviceDriver(info)",
                SourceLevels.Information);

        #endregion

        #region Fields

        /// <summary>
        /// Audio IO collection cached by BuildAndRegisterIO. ConfigureInputGainControl asserts it
        /// is set, and RegisterGainCompensationControls reads it each time it runs.
        /// </summary>
        private DeviceIOCollection inputs;
        /// <summary>
        /// The routing device and its sample-rate handler currently subscribed to. They are kept so
        /// the same instances can be unsubscribed when the routing device changes or on Dispose.
        /// </summary>
        private RoutingDevice routingDevice;
        private DeviceSampleRateHandler deviceStatusHandler;

        #endregion

        #region Construction

        public SB_32_24_A_DeviceDriver(IHostsDevices container,
            ushort indexOnHost)
            : base(container, indexOnHost)
        {
        }

        #endregion

        #region Overrides of SB_32_24_DeviceDriverBase

        public override SeverityTraceSource Trace => TraceSource;

        public override SeverityTraceSource InfoTrace => InfoTraceSource;

        /// <summary>
        /// Returns the multi-switch that RegisterAttentionFlags loads with every analogue input's
        /// Attention switch.
        /// </summary>
        public override DeviceParameter GetClearAllAttentionDeviceParameter()
        {
            return GetDeviceParameter<MultiSwitchStateDeviceParameter>(
                DeviceParameterId.ClearAllAttention);
        }

        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            return new DanteModuleAudioIOBuilder();
        }

        /// <summary>
        /// Moves the TX-channel and sample-rate subscriptions from the old routing device to the
        /// current one. Old handlers are removed first, using the stored references, so a device
        /// that is replaced, or the same one seen again, is not left holding the handler twice. If
        /// DanteRoutingDeviceHost is null, the stored references are kept and subscribed again.
        /// </summary>
        protected override void HandleRoutingDeviceChanged()
        {
            // Unsubscribe from existing device
            if (deviceStatusHandler != null)
            {
                deviceStatusHandler.StatusChanged -= OnSampleRateStatusChanged;
            }

            if (routingDevice != null)
            {
                routingDevice.DeviceTxChannels.HasObtainedChannelsChanged -= OnTxChannelsChanged;
            }

            // Recalculate device fields
            if (DanteRoutingDeviceHost != null)
            {
                routingDevice = DanteRoutingDeviceHost.RoutingDevice;
                // The null-conditional covers a host that has no routing device; in that case both
                // fields become null and nothing is subscribed.
                deviceStatusHandler = DanteRoutingDeviceHost.RoutingDevice?.SampleRateHandler;
            }

            // Subscribe changes to new device
            if (routingDevice != null)
            {
                routingDevice.DeviceTxChannels.HasObtainedChannelsChanged += OnTxChannelsChanged;
            }

            if (deviceStatusHandler != null)
            {
                deviceStatusHandler.StatusChanged += OnSampleRateStatusChanged;
            }

            // Pushes the current count right away instead of waiting for the next
            // HasObtainedChannelsChanged event.
            UpdateTxChannelCount();

            base.HandleRoutingDeviceChanged();
        }

        private void OnTxChannelsChanged(object sender, EventArgs e)
        {
            UpdateTxChannelCount();
        }

        private void OnSampleRateStatusChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Stores the current routing device's TX channel count as the first operand of the
        /// comparison set up in ConfigureLowTxChannelCountComparison. Count() yields an int, which
        /// is the type the comparison function tests for.
        /// </summary>
        private void UpdateTxChannelCount()
        {
            var parameter = GetDeviceParameter<ComparisonDeviceParameter>(
                DeviceParameterId.SamplingRate);
            // A missing parameter, host or routing device is skipped.
            if (DanteRoutingDeviceHost?.RoutingDevice == null)
            {
                return;
            }

            parameter?.SetObjectOne(DanteRoutingDeviceHost.RoutingDevice.DeviceTxChannels.AllChannels.Count());
        }

        /// <summary>
        /// Order matters here: the base creates the IO collections, and inputs must be cached
        /// before ConfigureInputGainControl asserts it.
        /// </summary>
        protected override void BuildAndRegisterIO(Host netHost)
        {
            base.BuildAndRegisterIO(netHost);

            inputs = GetDeviceIOCollection(SubHostId.Audio);

            ConfigureGainSettings(inputs);

            // Attention and overload registration collect flags from the inputs that now exist, so
            // they must follow the IO build.
            RegisterAttentionFlags(inputs);

            ConfigureInputGainControl();

            ConfigureAttentionRequired(inputs);

            OwnershipDomains.AddChannelOwnershipDomain(this, DomainId.AnalogueInputChannel);
            OwnershipDomains.AddChannelOwnershipDomain(this, DomainId.DigitalInputChannel);

            ConfigureLowTxChannelCountComparison();

            RegisterChannelSwitchMonitoring();
        }

        protected override LocalOwnershipStateDeviceParameter GetLocalOwnershipStateParameter()
        {
            return GetDeviceParameter<LocalOwnershipStateDeviceParameter>(
                DeviceParameterId.OwnerState);
        }

        #endregion

        #region Method Declarations

        /// <summary>
        /// Binds each analogue input's native range indicator to the device-level DigitalInputCount
        /// parameter. Cast throws InvalidCastException if any input is not an
        /// AnalogueInputChannelDriver. Because of the as-cast, every input receives null when that
        /// parameter has another type.
        /// </summary>
        public void ConfigureGainSettings(DeviceIOCollection container)
        {
            PriroraAssert.Assert(container != null);

            var inputGain = ParametersById[DeviceParameterId.DigitalInputCount] as IntDeviceParameter;
            foreach (var input in container.Inputs.Cast<AnalogueInputChannelDriver>())
            {
                input.BindNativeRangeIndicator(inputGain);
            }
        }

        /// <summary>
        /// Gathers each analogue input's Attention switch into one array, enumerated once by
        /// ToArray. That same array is registered with both ClearAllAttention and the logical-OR
        /// parameter AnyAttention, so both see identical flags.
        /// </summary>
        private void RegisterAttentionFlags(DeviceIOCollection container)
        {
            PriroraAssert.Assert(container != null);

            var attentionFlagParameters = Enumerables.Flatten<BoolDeviceParameter<bool>>(
                container.Inputs.Cast<AnalogueInputChannelDriver>().Select(x =>
                    x.GetDeviceParameter<SwitchDeviceParameter>(
                        AnalogueInputParameterId.Attention))).ToArray();

            GetDeviceParameter<MultiSwitchStateDeviceParameter>(
                DeviceParameterId.ClearAllAttention).RegisterSwitchParameters(
                    attentionFlagParameters);
            GetDeviceParameter<LogicalOrDeviceParameter>(
                DeviceParameterId.AnyAttention).RegisterSwitchParameters(
                    attentionFlagParameters);
        }

        /// <summary>
        /// Makes the first registration, then hooks each input's Mode parameter so the registration
        /// is redone on every mode update. The gain compensation parameters are re-read from the
        /// inputs each time.
        /// </summary>
        private void ConfigureInputGainControl()
        {
            PriroraAssert.Assert(inputs != null);

            RegisterGainCompensationControls();

            var parameters = Enumerables.Flatten(
                    inputs.Inputs.Cast<AnalogueInputChannelDriver>().Select(x =>
                        x.GetDeviceParameter<AnalogueInputModeDeviceParameter>(
                            AnalogueInputParameterId.Mode)))
                .ToArray();

            foreach (var parameter in parameters)
            {
                parameter.ValueUpdated += UpdateGainControl;
            }
        }

        private void UpdateGainControl(object sender, EventArgs e)
        {
            RegisterGainCompensationControls();
        }

        /// <summary>
        /// Deregisters all switches before registering the current ones, so repeated calls after
        /// mode changes replace the set instead of adding duplicates.
        /// </summary>
        private void RegisterGainCompensationControls()
        {
            var gainCompensationParameters = Enumerables.Flatten(
                inputs.Inputs.Cast<AnalogueInputChannelDriver>().Select(x =>
                    x.GainCompensationAdvertisementMirrorParameter)).ToArray();

            var multiSwitchStateDeviceParameter =
                GetDeviceParameter<MultiSwitchStateDeviceParameter>(
                    DeviceParameterId.GainCompensationDirectionSelect);

            multiSwitchStateDeviceParameter
                .DeregisterAllSwitchParameters();

            multiSwitchStateDeviceParameter.RegisterSwitchParameters(
                gainCompensationParameters);
        }

        /// <summary>
        /// Initialize comparison for dynamically changing number of TX channels.
        /// </summary>
        private void ConfigureLowTxChannelCountComparison()
        {
            // The comparison is true only when both operands are boxed ints and the first is
            // smaller. For example, 24 obtained TX channels against a threshold of 32 gives true.
            // An equal count of 32 against 32 gives false, as does a null or non-int operand.
            var lowValueParameter =
                GetDeviceParameter<ComparisonDeviceParameter>(
                    DeviceParameterId.SamplingRate);
            lowValueParameter.SetComparisonFunction((first, second) =>
                first is int firstValue && second is int secondValue && firstValue < secondValue);
            ushort audioInputs =
                SB_32_24_SpecificationAttribute.GetValue<ushort>(this,
                    x => x.AudioInputCount);
            ushort aesInputs =
                SB_32_24_SpecificationAttribute.GetValue<ushort>(this,
                    x => x.AesInputCount);
            // In C#, ushort plus ushort is evaluated as int, so the threshold is boxed as an int
            // and passes the "is int" test in the comparison.
            lowValueParameter.SetObjectTwo(audioInputs + aesInputs);
        }

        /// <summary>
        /// Registers overload flags from both directions with AnySignalOverload. SelectMany takes
        /// every flag of each analogue input, while each analogue output contributes its single
        /// flag.
        /// </summary>
        public void ConfigureAttentionRequired(DeviceIOCollection container)
        {
            var overloadFlagParameters = Enumerables.Flatten<BoolDeviceParameter<bool>>(
                container.Inputs.Cast<AnalogueInputChannelDriver>().SelectMany(x => x.SignalOverloadFlagParameters),
                container.Outputs.Cast<AnalogueOutputChannelDriver>().Select(x =>
                    x.SignalOverloadFlagParameter)).ToArray();

            GetDeviceParameter<LogicalOrDeviceParameter>(
                DeviceParameterId.AnySignalOverload).RegisterSwitchParameters(
                    overloadFlagParameters);
        }

        /// <summary>
        /// Handlers are detached only when disposing, and the finally block runs base.Dispose even
        /// if an unsubscription throws. The fields are nulled so a repeated call skips the
        /// routing-device removals.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (deviceStatusHandler != null)
                    {
                        deviceStatusHandler.StatusChanged -= OnSampleRateStatusChanged;
                        deviceStatusHandler = null;
                    }

                    if (routingDevice != null)
                    {
                        routingDevice.DeviceTxChannels.HasObtainedChannelsChanged
                            -= OnTxChannelsChanged;
                        routingDevice = null;
                    }

                    UnsubscribeEventHandlers();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion

        #region Utility methods to visualize system activity

        /// <summary>
        /// Subscribes to the SourceSelect switch of each channel switch input; a device without a
        /// ChannelSwitch sub-host returns early and skips this.
        /// </summary>
        private void RegisterChannelSwitchMonitoring()
        {
            var channelSwitches = GetDeviceIOCollection(SubHostId.ChannelSwitch);
            if (channelSwitches == null)
            {
                return;
            }

            var switchParameters = Enumerables.Flatten<BoolDeviceParameter<bool>>(
                channelSwitches.Inputs.Cast<ChannelSwitchInput>().Select(
                    x => x.GetDeviceParameter<SwitchDeviceParameter>(
                        ChannelSwitchInputParameterId.SourceSelect)));

            switchParameters.ForEach(x =>
                x.ValueUpdated += OnChannelSwitchValueUpdated);
        }

        /// <summary>
        /// The routing channel mapping is refreshed first, and only then are metered-component
        /// listeners notified.
        /// </summary>
        private void OnChannelSwitchValueUpdated(object sender,
            ParameterValueEventArgs<bool> e)
        {
            RefreshRoutingDeviceChannelMapping();
            OnMeteredComponentsUpdated();
        }

        /// <summary>
        /// Clear channel switch subscriptions.
        /// </summary>
        private void UnsubscribeEventHandlers()
        {
            // Rebuilds the same SourceSelect list that was used for subscription, because the
            // subscribed parameters are not stored.
            var channelSwitches = GetDeviceIOCollection(SubHostId.ChannelSwitch);
            if (channelSwitches != null)
            {
                var switchParameters = Enumerables.Flatten<BoolDeviceParameter<bool>>(
                    channelSwitches.Inputs.Cast<ChannelSwitchInput>().Select(
                        x => x.GetDeviceParameter<SwitchDeviceParameter>(
                            ChannelSwitchInputParameterId.SourceSelect)));

                switchParameters.ForEach(x =>
                    x.ValueUpdated -= OnChannelSwitchValueUpdated);
            }
        }

        #endregion

        /// <summary>
        /// Factory that creates a SB_32_24_A_DeviceDriver driver for each device instance found on a host.
        /// </summary>
        internal sealed class DeviceDriverProducer : ClassifiedDeviceDriverFactory<SB_32_24_A_DeviceDriver>
        {
            /// <summary>
            /// Ties this factory to the A classification through the base. CreateDevice then builds
            /// one driver for each host and index it is given.
            /// </summary>
            internal DeviceDriverProducer(SB_32_24_A_DeviceClassification deviceClassification)
                : base(deviceClassification)
            {
            }

            protected override DeviceDriverBase CreateDevice(IHostsDevices host,
                ushort indexOnHost)
            {
                return new SB_32_24_A_DeviceDriver(host, indexOnHost);
            }
        }
    }
}

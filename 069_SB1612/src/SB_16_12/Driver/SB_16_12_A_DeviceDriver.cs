/*
 * Driver for the SB 16.12 variant that uses DeviceParameterId and an analogue-input builder on top
 * of the shared base. After the base builds the IO, BuildAndRegisterIO fetches the audio
 * collection and links per-input parameters into device-level aggregate parameters: gain range
 * modifiers, mute switches, gain compensation resets, and clip and overload flags. It then joins
 * two channel ownership domains. The set of gain compensation resets is rebuilt whenever any
 * input's Src mode parameter updates. The driver also follows the routing device's sample-rate
 * handler, moving its StatusChanged subscription when the routing device changes and dropping it
 * on dispose.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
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
using DomainId = PRIRORA.WelveZo.Ownership.DomainId;

namespace SB_16_12.Driver
{
    [DeviceContracts]
    [SB_16_12_Specification(16, 8, 0, 0, 4, 4, 2, ImplementsPriroraConMonProtocol = true)]
    [DeviceClassification("SB 16.12", false)]
    internal sealed class SB_16_12_A_DeviceDriver : SB_16_12_DeviceDriverBase<DeviceParameterId>
    {
        #region Constructors

        public SB_16_12_A_DeviceDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost) { }

        #endregion

        #region Nested Types

        /// <summary>
        /// The framework calls CreateDevice on this factory, which is bound to the A
        /// classification, to create one driver per host index.
        /// </summary>
        internal sealed class DeviceDriverProducer : ClassifiedDeviceDriverFactory<SB_16_12_A_DeviceDriver>
        {
            internal DeviceDriverProducer(SB_16_12_A_DeviceClassification deviceClassification) :
                base(deviceClassification) { }

            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost) =>
                new SB_16_12_A_DeviceDriver(host, indexOnHost);
        }

        #endregion

        #region Privates/Internals

        /// <summary>
        /// Both trace sources are static, so every instance of this driver writes to the same two
        /// sources; the info source is fixed at Information level.
        /// </summary>
        private static readonly SeverityTraceSource Trace_ =
            new SeverityTraceSource("SB_16_12.Driver.SB_16_12_A_DeviceDriver");
        private static readonly SeverityTraceSource InfoTrace_ =
            new SeverityTraceSource("SB_16_12.Driver.SB_16_12_A_DeviceDriver(info)", SourceLevels.Information);
        public override SeverityTraceSource Trace { get { return Trace_; } }
        public override SeverityTraceSource InfoTrace { get { return InfoTrace_; } }

        /// <summary>
        /// Clearing all attention goes through the PowerSupplyState multi-switch, which
        /// ConfigureAttentionSwitches fills with every input's mute switch.
        /// </summary>
        public override DeviceParameter GetClearAllAttentionDeviceParameter()
        {
            return GetDeviceParameter<MultiSwitchStateDeviceParameter>(DeviceParameterId.PowerSupplyState);
        }
        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            return new AnalogueInputChannelsBuilder();
        }
        /// <summary>
        /// Set in BuildAndRegisterIO; ConfigureInputModeMonitoring and
        /// RegisterGainCompensationSwitches read it, so they only work after that assignment.
        /// </summary>
        private DeviceIOCollection _analogueInputIo;
        private RoutingDevice _routingDevice;
        private DeviceSampleRateHandler _deviceSampleRateHandler;

        /// <summary>
        /// The old handler is unsubscribed before the fields are replaced, so a handler is never
        /// subscribed twice. When DanteRoutingDeviceHost is null, both fields keep their previous
        /// values, and the previous handler is subscribed again.
        /// </summary>
        protected override void HandleRoutingDeviceChanged()
        {
            if (_deviceSampleRateHandler != null)
            {
                _deviceSampleRateHandler.StatusChanged -= SampleRateHandler_StatusChanged;
            }

            if (DanteRoutingDeviceHost != null)
            {
                _routingDevice = DanteRoutingDeviceHost.RoutingDevice;
                // The null-conditional leaves the handler null when the host has no routing
                // device, and the subscription below is then skipped.
                _deviceSampleRateHandler = DanteRoutingDeviceHost.RoutingDevice?.SampleRateHandler;
            }

            if (_deviceSampleRateHandler != null)
            {
                _deviceSampleRateHandler.StatusChanged += SampleRateHandler_StatusChanged;
            }

            base.HandleRoutingDeviceChanged();
        }

        private void SampleRateHandler_StatusChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Base construction must run first, because GetDeviceIOCollection reads the audio
        /// collection it builds. The configure steps then run in order, and
        /// ConfigureInputModeMonitoring depends on _analogueInputIo being assigned just before.
        /// </summary>
        protected override void BuildAndRegisterIO(Host netHost)
        {
            base.BuildAndRegisterIO(netHost);

            _analogueInputIo = GetDeviceIOCollection(SubHostId.Audio);

            ConfigureGainSettings(_analogueInputIo);
            ConfigureAttentionSwitches(_analogueInputIo);
            ConfigureInputModeMonitoring();
            ConfigureAttentionRequired(_analogueInputIo);

            // Joining the domains is the last step, so both domains see fully configured parameters.
            OwnershipDomains.AddChannelOwnershipDomain<SB_16_12_A_DeviceDriver>(this, DomainId.AnalogueInputChannel);
            OwnershipDomains.AddChannelOwnershipDomain<SB_16_12_A_DeviceDriver>(this, DomainId.DigitalInputChannel);
        }
        protected override LocalOwnershipStateDeviceParameter GetLocalOwnershipStateParameter()
        {
            return GetDeviceParameter<LocalOwnershipStateDeviceParameter>(DeviceParameterId.LocalOwnershipAttribute);
        }

        /// <summary>
        /// Passes the device-level parameter stored under DeviceIdAttribute to every analogue input
        /// for its gain range modifiers. The 'as' cast yields null if that entry is not an
        /// IntDeviceParameter, and the null is passed on as is. Cast throws InvalidCastException if
        /// any input is not an AnalogueInputChannelDriver.
        /// </summary>
        public void ConfigureGainSettings(DeviceIOCollection deviceIOCollection)
        {
            PriroraAssert.Assert(deviceIOCollection != null);

            var gainSetting = ParametersById[DeviceParameterId.DeviceIdAttribute] as IntDeviceParameter;

            foreach (var input in deviceIOCollection.Inputs.Cast<AnalogueInputChannelDriver>())
            {
                input.ConfigureDeviceGainRangeModifiers(gainSetting);
            }
        }
        /// <summary>
        /// Collects each input's mute switch into one array and registers that same array on both
        /// the PowerSupplyState multi-switch and the FanFailFlagAttribute logical-or. ToArray makes
        /// both aggregates hold the same parameter instances and enumerates the inputs only once.
        /// </summary>
        private void ConfigureAttentionSwitches(DeviceIOCollection deviceIOCollection)
        {
            PriroraAssert.Assert(deviceIOCollection != null);

            var attentionSwitches = Enumerables.Flatten<BoolDeviceParameter<bool>>(
                deviceIOCollection.Inputs.Cast<AnalogueInputChannelDriver>().Select(input
                    => input.GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.MuteAttribute))
            ).ToArray();

            GetDeviceParameter<MultiSwitchStateDeviceParameter>(DeviceParameterId.PowerSupplyState).
                RegisterSwitchParameters(attentionSwitches);

            GetDeviceParameter<LogicalOrDeviceParameter>(DeviceParameterId.FanFailFlagAttribute).
                RegisterSwitchParameters(attentionSwitches);
        }
        /// <summary>
        /// Registers the current gain compensation resets once, then subscribes to each input's Src
        /// mode parameter so that every mode change rebuilds the set.
        /// </summary>
        private void ConfigureInputModeMonitoring()
        {
            PriroraAssert.Assert(_analogueInputIo != null);

            RegisterGainCompensationSwitches();

            foreach (var inputMode in Enumerables.Flatten(
                _analogueInputIo.Inputs.Cast<AnalogueInputChannelDriver>().Select(input
                    => input.GetDeviceParameter<AnalogueInputModeDeviceParameter>(AnalogueInputParameterId.Src))).
                ToArray())
            {
                inputMode.ValueUpdated += InputMode_ValueUpdated;
            }
        }
        /// <summary>
        /// Any input's mode update rebuilds the whole set, not just the entry for the input that
        /// changed.
        /// </summary>
        private void InputMode_ValueUpdated(object sender, EventArgs e)
        {
            RegisterGainCompensationSwitches();
        }

        /// <summary>
        /// Deregistering everything before registering makes each call replace the set instead of
        /// adding to it. After any number of mode changes, the multi-switch holds only the reset
        /// parameters the inputs expose at that moment.
        /// </summary>
        private void RegisterGainCompensationSwitches()
        {
            var gainCompensationResets = Enumerables.Flatten(
                _analogueInputIo.Inputs.Cast<AnalogueInputChannelDriver>().Select(input => input.ResetGainCompensationParameter)).
                ToArray();
            var switchState = GetDeviceParameter<MultiSwitchStateDeviceParameter>(DeviceParameterId.SecondaryPowerSupplyState);
            switchState.DeregisterAllSwitchParameters();
            switchState.RegisterSwitchParameters(gainCompensationResets);
        }

        /// <summary>
        /// Combines every clip flag of every input (SelectMany, so several per input) with one
        /// overload flag per output. The OverheatFlagAttribute logical-or then reflects whether any
        /// of them is set.
        /// </summary>
        public void ConfigureAttentionRequired(DeviceIOCollection deviceIOCollection)
        {
            var attentionSwitches = Enumerables.Flatten<BoolDeviceParameter<bool>>(
                deviceIOCollection.Inputs.Cast<AnalogueInputChannelDriver>().SelectMany(input => input.SignalClipFlags),
                deviceIOCollection.Outputs.Cast<AnalogueOutputChannelDriver>().Select(output => output.SignalOverloadFlagParameter)
            ).ToArray();

            GetDeviceParameter<LogicalOrDeviceParameter>(DeviceParameterId.OverheatFlagAttribute).RegisterSwitchParameters(attentionSwitches);
        }
        /// <summary>
        /// The handler is unsubscribed only on explicit disposal; the finally block makes base
        /// disposal run even if that step throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && _deviceSampleRateHandler != null)
                {
                    _deviceSampleRateHandler.StatusChanged -= SampleRateHandler_StatusChanged;
                    _deviceSampleRateHandler = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}

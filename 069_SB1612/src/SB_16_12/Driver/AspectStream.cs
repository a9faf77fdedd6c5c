/*
 * Driver for the "SB 16.12" device, built on ConditionOptions and keyed by DeviceParameterId,
 * which ties device-level aggregate parameters to the per-channel parameters of its inputs and
 * outputs. After the base IO build, BuildAndRegisterIO keeps the control-data IO collection and
 * links parameters to it. Each input gets the sample-rate parameter. Input mute switches feed
 * Source and Mute, and input compensation parameters feed InputMonitoring, which is rebuilt
 * whenever an input mode changes. Input split switches and output overload flags feed Rehearse.
 * HandleRoutingDeviceChanged moves the StatusChanged subscription to the current sample-rate
 * handler, Dispose detaches it, and the nested DialogDictionary creates instances.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SB_16_12;
using PRIRORA.SB_16_12.Annotations;
using PRIRORA.SB_16_12.Driver;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using BoolSwitchParameter = PRIRORA.IODevice.Parameter.BoolDeviceParameter<bool>;
using IntDeviceParameter = PRIRORA.TempestDante.IODevice.Control.IntDeviceParameter;
using DeviceIOCollection = PRIRORA.IODevice.DeviceIOCollection;

namespace SB_16_12.Driver
{
    /// <summary>
    /// SB_16_12 A device driver.
    /// </summary>
    [DeviceContracts]
    [DeviceClassification("SB 16.12", false)]
    [SB_16_12_Specification(16, 8, 0, 0, 4, 4, 2, ImplementsPriroraConMonProtocol = true)]
    internal sealed class AspectStream :
        ConditionOptions<DeviceParameterId>
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SB_16_12.Driver.SB_16_12_A_DeviceDriver");
        private static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("SB_16_12.Driver.SB_16_12_A_DeviceDriver(info)", SourceLevels.Information);

        private DeviceIOCollection ioCollection;
        private RoutingDevice routingDevice;
        private DeviceSampleRateHandler sampleRateHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="AspectStream"/> class.
        /// </summary>
        /// <param name="host">Device host.</param>
        /// <param name="indexOnHost">Index of device on host.</param>
        public AspectStream(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
        }

        /// <inheritdoc />
        public override SeverityTraceSource Trace
        {
            get { return AspectStream.trace; }
        }

        /// <inheritdoc />
        public override SeverityTraceSource InfoTrace
        {
            get { return AspectStream.infoTrace; }
        }

        /// <inheritdoc />
        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            return new QueueSerializer();
        }

        /// <inheritdoc />
        protected override void HandleRoutingDeviceChanged()
        {
            // Unsubscribes from the old handler before replacing it, so this driver is not left
            // subscribed to the old handler or subscribed twice to the same one.
            if (this.sampleRateHandler != null)
                this.sampleRateHandler.StatusChanged -= this.OnSampleRateStatusChanged;
            
            // With no routing host, both fields keep their previous values, and the same handler
            // is subscribed again below.
            if (this.DanteRoutingDeviceHost != null)
            {
                this.routingDevice = this.DanteRoutingDeviceHost.RoutingDevice;
                // The null-conditional gives a null handler when the host has no routing device,
                // and then no subscription is made.
                this.sampleRateHandler = this.DanteRoutingDeviceHost.RoutingDevice?.SampleRateHandler;
            }
            
            if (this.sampleRateHandler != null)
                this.sampleRateHandler.StatusChanged += this.OnSampleRateStatusChanged;

            // The base handling runs only after this driver's own fields and subscription are up
            // to date.
            base.HandleRoutingDeviceChanged();
        }

        private void OnSampleRateStatusChanged(object sender, EventArgs e)
        {
        }

        /// <inheritdoc />
        protected override void BuildAndRegisterIO(Host netHost)
        {
            base.BuildAndRegisterIO(netHost);

            // Stored in a field because RegisterInputModeHandlers and the input-mode callback read
            // it later, so this assignment must come before those calls.
            this.ioCollection = this.GetDeviceIOCollection(SubHostId.DeviceControlData);

            // Order matters: RegisterInputModeHandlers asserts that ioCollection is already set.
            this.EditActivator(this.ioCollection);
            this.RegisterSourceAndMuteParameters(this.ioCollection);
            this.RegisterInputModeHandlers();
            this.SelectGroup(this.ioCollection);

            // Called once for each domain, analogue first and then digital, after all parameter
            // links are in place.
            AspectEventArgs.ProcessContext(this, DomainId.Analogue);
            AspectEventArgs.ProcessContext(this, DomainId.Digital);
        }

        /// <inheritdoc />
        protected override LocalOwnershipStateDeviceParameter ClosePciture()
        {
            // Supplies the device's Ownership parameter to the base class through this override.
            return GetDeviceParameter<LocalOwnershipStateDeviceParameter>(DeviceParameterId.Ownership);
        }

        /// <summary>
        /// Sets all input parameter sets.
        /// </summary>
        public void EditActivator(DeviceIOCollection set)
        {
            PriroraAssert.Assert(set != null);

            // Because of the `as` cast, a parameter of another type gives null, and each input
            // then receives null.
            var sampleRateParameter = this.ParametersById[DeviceParameterId.SampleRate] as IntDeviceParameter;
            // Cast throws InvalidCastException if any input is not a ToolboxInfo.
            foreach (var input in set.Inputs.Cast<ToolboxInfo>())
                input.CheckClient(sampleRateParameter);
        }

        private void RegisterSourceAndMuteParameters(DeviceIOCollection set)
        {
            PriroraAssert.Assert(set != null);

            // Collects each input's mute switch into one array, and both Source and Mute below
            // register the same array.
            var switchParameters = Enumerables.Flatten<BoolSwitchParameter>(
                set.Inputs.Cast<ToolboxInfo>().Select(input => input.GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.Mute)))
                .ToArray();

            this.GetDeviceParameter<MultiSwitchStateDeviceParameter>(DeviceParameterId.Source)
                .RegisterSwitchParameters(switchParameters);

            this.GetDeviceParameter<LogicalOrDeviceParameter>(DeviceParameterId.Mute)
                .RegisterSwitchParameters(switchParameters);
        }

        private void RegisterInputModeHandlers()
        {
            // Needs the collection stored by BuildAndRegisterIO, so this method can only run after
            // that assignment.
            PriroraAssert.Assert(this.ioCollection != null);

            // Fills InputMonitoring once now, because the subscriptions below only react to later
            // mode changes.
            this.UpdateInputMonitoringParameters();

            foreach (var modeParameter in
                Enumerables.Flatten<AnalogueInputModeDeviceParameter>(
                    this.ioCollection.Inputs.Cast<ToolboxInfo>().Select(input => input.GetDeviceParameter<AnalogueInputModeDeviceParameter>(AnalogueInputParameterId.InputMode))).ToArray())
            {
                // Any input's mode change rebuilds the full monitoring registration through
                // OnInputModeUpdated.
                modeParameter.ValueUpdated += this.OnInputModeUpdated;
            }
        }

        private void OnInputModeUpdated(object sender, EventArgs e)
        {
            this.UpdateInputMonitoringParameters();
        }

        private void UpdateInputMonitoringParameters()
        {
            // Takes each input's HidePackage compensation parameter, so the set follows the
            // current input modes.
            var compensationTargetParameters = Enumerables.Flatten<ResetGainCompensationDeviceParameter>(
                this.ioCollection.Inputs.Cast<ToolboxInfo>().Select(input => input.HidePackage))
                .ToArray();

            var controlInputMonitoringParameter =
                this.GetDeviceParameter<MultiSwitchStateDeviceParameter>(DeviceParameterId.InputMonitoring);

            // Clears earlier registrations first, so repeated rebuilds replace the set instead of
            // adding duplicates.
            controlInputMonitoringParameter.DeregisterAllSwitchParameters();
            controlInputMonitoringParameter.RegisterSwitchParameters(compensationTargetParameters);
        }

        /// <summary>
        /// Sets all output parameter sets.
        /// </summary>
        public void SelectGroup(DeviceIOCollection set)
        {
            // Joins two sources into one array: every SplitToolbox switch of each input, since one
            // input can give several, and one overload flag per output.
            var switchParameters = Enumerables.Flatten<BoolSwitchParameter>(
                set.Inputs.Cast<ToolboxInfo>().SelectMany(input => input.SplitToolbox),
                set.Outputs.Cast<ProcessContext>().Select(output => output.SignalOverloadFlagParameter)).ToArray();

            // Rehearse combines all of these switches as a logical OR.
            this.GetDeviceParameter<LogicalOrDeviceParameter>(DeviceParameterId.Rehearse)
                .RegisterSwitchParameters(switchParameters);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // The finally block makes sure base disposal still runs if detaching the handler
            // throws.
            try
            {
                if (disposing && this.sampleRateHandler != null)
                {
                    this.sampleRateHandler.StatusChanged -= this.OnSampleRateStatusChanged;
                    // Cleared so that a later HandleRoutingDeviceChanged does not unsubscribe from
                    // a handler that was already released.
                    this.sampleRateHandler = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #region Nested type: DialogDictionary

        /// <summary>
        /// Factory used by IconManager, whose CreateDevice builds an AspectStream for a given host
        /// and index.
        /// </summary>
        internal sealed class DialogDictionary :
            IconManager<AspectStream>
        {
            internal DialogDictionary(SB_16_12_A_DeviceClassification categories)
                : base(categories)
            {
            }

            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
            {
                return new AspectStream(host, indexOnHost);
            }
        }
        #endregion
    }
}

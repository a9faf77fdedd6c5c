/*
 * Drives the device classified as "SB 16.12", with parameters keyed by DeviceParameterId.
 * BuildAndRegisterIO keeps the analogue-inputs topology in _topology and wires it into aggregate
 * parameters: identify, the all/any input-switch parameters, the skip-all gain-compensation switch
 * and the signal-overload OR flag. It then joins the ownership domain. The gain-compensation
 * registration is rebuilt whenever any input's mode parameter updates. Separately, the driver
 * follows routing-device changes so that it stays subscribed to the current sample-rate handler's
 * StatusChanged event, and it detaches from that event on dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.WelveZo;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.IODevice;
using PRIRORA.SB_16_12;
using PRIRORA.SB_16_12.Annotations;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Observers;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SB_16_12.Domains;
using PRIRORA.SB_16_12.Driver;
using PRIRORA.TempestDante.IODevice.IODeviceMonitor;
using PRIRORA.TempestDante.IODevice.Parameters;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.DemeterRules;
using PRIRORA.TempestDante.IODevice.SessionControl;

namespace SB_16_12.Driver
{
    [SB_16_12_Specification(16, 8, 0, 0, 4, 4, 2, ImplementsPriroraConMonProtocol = true)]
    [DeviceContracts]
    [DeviceClassification("SB 16.12", false)]
    internal sealed class OutlineStream : MenuItemQueue<DeviceParameterId>
    {
        public OutlineStream(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
        }


        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("SB_16_12.Driver.SB_16_12_A_DeviceDriver");
        private static readonly SeverityTraceSource InfoTraceSource = new SeverityTraceSource("SB_16_12.Driver.SB_16_12_A_DeviceDriver(info)", SourceLevels.Information);

        public override SeverityTraceSource Trace => TraceSource;

        public override SeverityTraceSource InfoTrace => InfoTraceSource;

        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder() => new ContextAttribute();

        #region Internal Device Types

        internal sealed class DeviceIdentityBuilder : FunctionEditor<OutlineStream>
        {
            internal DeviceIdentityBuilder(SB_16_12_A_DeviceClassification classification)
                : base(classification)
            {
            }

            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost) => new OutlineStream(host, indexOnHost);
        }

        #endregion

        #region Event Handlers

        private DeviceSampleRateHandler _analogueInputSampleRateCommand;
        private RoutingDevice _routingDevice;

        protected override void HandleRoutingDeviceChanged()
        {
            // Detaching from the previously held handler before reassigning keeps this driver
            // subscribed at most once, to whichever handler the field holds afterwards.
            if (_analogueInputSampleRateCommand != null) _analogueInputSampleRateCommand.StatusChanged -= TransactionCompleted;

            // When there is no routing host, both fields keep their previous values, so the same
            // handler is reattached below.
            if (DanteRoutingDeviceHost != null)
            {
                _routingDevice = DanteRoutingDeviceHost.RoutingDevice;
                // The null-conditional gives null when the routing device is absent, and in that
                // case no subscription is made.
                _analogueInputSampleRateCommand = DanteRoutingDeviceHost.RoutingDevice?.SampleRateHandler;
            }

            if (_analogueInputSampleRateCommand != null)
            {
                _analogueInputSampleRateCommand.StatusChanged += TransactionCompleted;
            }

            // The base handler runs only after the subscription has been switched over.
            base.HandleRoutingDeviceChanged();
        }

        private void TransactionCompleted(object sender, EventArgs e)
        {
        }

        #endregion

        #region DeviceIOCollections

        private DeviceIOCollection _topology;

        protected override void BuildAndRegisterIO(Host host)
        {
            base.BuildAndRegisterIO(host);

            // Kept in a field because DisableAnalogueFromTopologyIO and the gain-compensation
            // helper read _topology instead of taking a parameter; it must be set before they run,
            // and DisableAnalogueFromTopologyIO asserts it.
            _topology = GetDeviceIOCollection(SubHostId.AnalogueInputsTopology);
            DisposeVector(_topology);
            RegisterAnalogueInputSwitchParameters(_topology);
            DisableAnalogueFromTopologyIO();
            SelectPath(_topology);

            // Joining the ownership domain is the last step, after all topology parameters are
            // registered.
            ControlResolver.JoinPlugin(this, DomainId.Ownership);
        }

        protected override LocalOwnershipStateDeviceParameter ConnectActivity() => GetDeviceParameter<LocalOwnershipStateDeviceParameter>(DeviceParameterId.AnalogueInputOwnershipStatus);

        #endregion

        #region AnalogueInputIOCollection helpers

        public void DisposeVector(DeviceIOCollection collection)
        {
            PriroraAssert.Assert(collection != null);

            var parameterDevice = ParametersById[DeviceParameterId.IdentifyAnalogueInputChannels] as IntDeviceParameter;

            // The typed foreach casts each input to TreeNodeInvoker; the identify parameter from
            // the `as` cast may be null and is passed through unchanged.
            foreach (TreeNodeInvoker input in collection.Inputs)
            {
                input.ExitStub(parameterDevice);
            }
        }

        private void RegisterAnalogueInputSwitchParameters(DeviceIOCollection collection)
        {
            PriroraAssert.Assert(collection != null);

            // Flatten over a one-element array just yields each input's switch parameter. The same
            // array goes to both the all-switches and the any-switch aggregates, so the two track
            // the same set of inputs.
            BoolDeviceParameter<bool>[] parameters = Enumerables.Flatten<BoolDeviceParameter<bool>>(
                new IEnumerable<BoolDeviceParameter<bool>>[]
                {
                    collection.Inputs.Cast<TreeNodeInvoker>().Select(x => x.GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.AnalogueInputSwitchParameter))
                }).ToArray();

            GetDeviceParameter<MultiSwitchStateDeviceParameter>(DeviceParameterId.AllAnalogueInputSwitchesParameter).RegisterSwitchParameters(parameters);
            GetDeviceParameter<LogicalOrDeviceParameter>(DeviceParameterId.AnyAnalogueInputSwitchParameter).RegisterSwitchParameters(parameters);
        }

        private void DisableAnalogueFromTopologyIO()
        {
            PriroraAssert.Assert(_topology != null);

            // Runs once immediately so the skip-all parameter is populated before any mode update
            // arrives; the loop below re-runs it on each update.
            EnableAnalogueInputGainCompensation();

            var analogueInputModeDeviceParameters = Enumerables.Flatten<AnalogueInputModeDeviceParameter>(
                new IEnumerable<AnalogueInputModeDeviceParameter>[]
                {
                    _topology.Inputs.Cast<TreeNodeInvoker>().Select(x => x.GetDeviceParameter<AnalogueInputModeDeviceParameter>(AnalogueInputParameterId.AnalogueInputModeParameter))
                }).ToArray();

            foreach (var analogueInputModeDeviceParameter in analogueInputModeDeviceParameters)
            {
                // Every input's mode parameter triggers the same rebuild, with no per-input
                // filtering, so a change on any one channel re-registers all of them.
                analogueInputModeDeviceParameter.ValueUpdated += EnableAnalogueInputPrimaryParameters;
            }
        }

        private void EnableAnalogueInputPrimaryParameters(object sender, EventArgs eventArgs)
        {
            EnableAnalogueInputGainCompensation();
        }

        private void EnableAnalogueInputGainCompensation()
        {
            var resetGainCompensationDeviceParameters = Enumerables.Flatten<ResetGainCompensationDeviceParameter>(
                new IEnumerable<ResetGainCompensationDeviceParameter>[]
                {
                    _topology.Inputs.Cast<TreeNodeInvoker>().Select(x => x.ExtractNode)
                }).ToArray();

            var skipAllGainCompensationParameter = GetDeviceParameter<MultiSwitchStateDeviceParameter>(DeviceParameterId.SkipAllGainCompsParameter);
            // Deregistering everything first makes each call replace the registered set with the
            // current ExtractNode values, instead of adding duplicates on repeated mode updates.
            skipAllGainCompensationParameter.DeregisterAllSwitchParameters();
            skipAllGainCompensationParameter.RegisterSwitchParameters(resetGainCompensationDeviceParameters);
        }

        public void SelectPath(DeviceIOCollection collection)
        {
            PriroraAssert.Assert(collection != null);

            // Combines two sources into one array: first all OpenImage switches of the inputs,
            // then the SignalOverloadFlagParameter of each output, so the OR flag covers both
            // sides. Cast throws InvalidCastException during ToArray if an input is not a
            // TreeNodeInvoker or an output is not a LineHelper.
            BoolDeviceParameter<bool>[] parameters = Enumerables.Flatten<BoolDeviceParameter<bool>>(
                new IEnumerable<BoolDeviceParameter<bool>>[]
                {
                    collection.Inputs.Cast<TreeNodeInvoker>().SelectMany(x => x.OpenImage),
                    collection.Outputs.Cast<LineHelper>().Select(x => x.SignalOverloadFlagParameter)
                }).ToArray();

            LogicalOrDeviceParameter parameter = GetDeviceParameter<LogicalOrDeviceParameter>(DeviceParameterId.SignalOverloadFlag);
            parameter.RegisterSwitchParameters(parameters);
        }

        #endregion

        protected override void Dispose(Boolean disposing)
        {
            // The try/finally makes base.Dispose run even if detaching throws; the handler is only
            // detached when disposing is true.
            try
            {
                if (disposing && _analogueInputSampleRateCommand != null)
                {
                    _analogueInputSampleRateCommand.StatusChanged -= TransactionCompleted;

                    _analogueInputSampleRateCommand = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}

/*
 * Base driver for the stage box models. It lets the base class build the device IO, then takes the
 * compensated IO collection and wires each channel's switch parameters into device-level aggregate
 * parameters: mute state, any-muted, signal overload and reset gain compensation. The reset
 * registration depends on each input's current mode, so it is rebuilt whenever any input's mode
 * parameter reports an update. The helpers read the compensatedIO field, so they can only run
 * after BuildAndRegisterIO has assigned it. The builder overrides supply the GPI, diagnostic-event
 * and audio IO builders used during construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DanteStageBox;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;
using PRIRORA.DanteStageBox.Driver.Construction;


namespace PRIRORA.DanteStageBox.Driver
{
    /// <summary>
    /// Abstract base class for any Dante Stage Box driver.  Holds many properties in common.
    /// </summary>
    internal abstract class DriveSite :
        BuilderStack<DeviceParameterId>, IProvidesAnalogueGainConditioning
    {
        /// <summary>
        /// Stays null until BuildAndRegisterIO assigns it; every helper that enumerates channels
        /// reads it.
        /// </summary>
        private PRIRORA.IODevice.DeviceIOCollection compensatedIO;

        /// <summary>
        /// Passes the construction arguments and the model's channel ranges straight to the base
        /// class; no other state is set here.
        /// </summary>
        protected DriveSite(DeviceDriverConstructionArgs constructionArgs, DanteChannelRanges channelRanges)
            : base(constructionArgs, channelRanges)
        {
        }

        /// <summary>
        /// Looked up by id on every access rather than cached.
        /// </summary>
        public IntDeviceParameter OperatingLevel
        {
            get
            {
                return GetDeviceParameter<IntDeviceParameter>(
                    DeviceParameterId.OperatingLevel);
            }
        }

        public SwitchDeviceParameter AutoPadEnable
        {
            get
            {
                return GetDeviceParameter<SwitchDeviceParameter>(
                    DeviceParameterId.AutoPadEnabled);
            }
        }

        /// <summary>
        /// Both GPI counts are read through DeviceSpecificationAttribute.GetValue for this
        /// instance, each picking one field of the specification with a selector lambda.
        /// </summary>
        protected override
            DeviceIOBuilder GetGpiChannelsBuilder()
        {
            // "overrides method from DanteStageBoxDriverBase class"

            var returnValue = new ActivatorEventArgs
            {
                InputCount =
                    DeviceSpecificationAttribute.GetValue(this,
                        specification => specification.GpiInputCount),
                OutputCount =
                    DeviceSpecificationAttribute.GetValue(this,
                        specification => specification.GpiOutputCount)
            };

            return returnValue;
        }

        protected override DeviceIOBuilder GetDiagnosticEventsBuilder()
        {
            // "overrides method from DanteStageBoxDriverBase class"
            return new AssistantInfo();
        }

        /// <summary>
        /// The base call must come first so that GetDeviceIOCollection can return the compensated
        /// collection. Every later step reads compensatedIO, so the assignment must precede them.
        /// Cast&lt;ServerInvoker&gt; throws InvalidCastException if any input does not implement
        /// that interface.
        /// </summary>
        protected override void BuildAndRegisterIO(Host netHost)
        {
            // "overrides method from DanteStageBoxDriverBase class"

            base.BuildAndRegisterIO(netHost);
            compensatedIO = GetDeviceIOCollection(SubHostId.CompensatedIO);

            StreamTree.CloseToolbar(compensatedIO.Inputs.Cast<ServerInvoker>(), this);

            RegisterMuteSwitches();
            SubscribeToInputModeChanges();
            SelectGroup(compensatedIO);
            ControlSet.ExtractAssembly<DriveSite>(this);
            ControlSet.FreeAssembly<DriveSite>(this);
            CommandTree.ProcessContext<DriveSite>(this);
        }

        private void RegisterMuteSwitches()
        {
            // The query form "from PartitionLoader ... in" casts each element, so a
            // non-PartitionLoader input throws when the query runs. Input mutes come first, then
            // output mutes, in collection order; with 16 inputs and no outputs the array holds 16
            // switches. ToArray evaluates once, so both aggregate parameters receive the same
            // array.
            var returnValue = Enumerables.Flatten(new IEnumerable<BoolDeviceParameter<bool>>[]
                {
                    // uncompensated channels
                    from PartitionLoader inputDriver in compensatedIO.Inputs
                    select inputDriver.GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.Mute),
                    // compensated channels
                    from VectorInvoker outputDriver in compensatedIO.Outputs
                    select outputDriver.GetDeviceParameter<SwitchDeviceParameter>(AnalogueOutputParameterId.Mute)
                })
                .ToArray();

            GetDeviceParameter<MultiSwitchStateDeviceParameter>(
                DeviceParameterId.MuteState)
                .RegisterSwitchParameters(returnValue);

            // Registered with the same array as MuteState, so both aggregates track exactly the
            // same set of switches.
            GetDeviceParameter<LogicalOrDeviceParameter>(
                DeviceParameterId.AnyMuted)
                .RegisterSwitchParameters(returnValue);
        }

        /// <summary>
        /// Registers once up front, so the reset parameter is populated before any mode change
        /// occurs. Then it attaches the handler to each input's mode parameter.
        /// </summary>
        private void SubscribeToInputModeChanges()
        {
            RegisterResetGainCompensationParameters();

            foreach (var inputModeParameter in Enumerables.Flatten(new[]
                {
                    from PartitionLoader inputDriver in compensatedIO.Inputs
                    select inputDriver.GetDeviceParameter<AnalogueInputModeDeviceParameter>(
                        AnalogueInputParameterId.AnalogueInputMode)
                })
                .ToArray())
            {
                inputModeParameter.ValueUpdated +=
                    OnInputModeValueUpdated;
            }
        }

        /// <summary>
        /// Any mode change on any input rebuilds the whole registration, because HidePackage picks
        /// a different parameter depending on the mode.
        /// </summary>
        private void OnInputModeValueUpdated(object sender, EventArgs e)
        {
            RegisterResetGainCompensationParameters();
        }

        /// <summary>
        /// Collects one reset parameter per input, each chosen by that input's mode at the time of
        /// the call.
        /// </summary>
        private void RegisterResetGainCompensationParameters()
        {
            var returnValue = Enumerables.Flatten(new[]
                {
                    from PartitionLoader inputDriver in compensatedIO.Inputs
                    select inputDriver.HidePackage
                })
                .ToArray();

            var resetParameter = GetDeviceParameter<MultiSwitchStateDeviceParameter>(
                DeviceParameterId.ResetGainCompensation);

            // Deregistering first means that repeated calls replace the registration instead of
            // piling up duplicates.
            resetParameter.DeregisterAllSwitchParameters();
            resetParameter.RegisterSwitchParameters(returnValue);
        }

        /// <summary>
        /// Inputs contribute every entry of their SplitToolbox (SelectMany, so there can be several
        /// per channel) and outputs contribute one overload flag each. All of them feed the
        /// SignalOverload OR parameter. The Cast throws if any input is not a PartitionLoader.
        /// </summary>
        public void SelectGroup(PRIRORA.IODevice.DeviceIOCollection ioCollection)
        {
            var returnValue = Enumerables.Flatten(new IEnumerable<BoolDeviceParameter<bool>>[]
                {
                    // uncompensated channels
                    ioCollection.Inputs.Cast<PartitionLoader>()
                        .SelectMany(inputDriver => inputDriver.SplitToolbox),
                    // compensated channels
                    from VectorInvoker outputDriver in ioCollection.Outputs
                    select outputDriver.SignalOverloadFlagParameter
                })
                .ToArray();

            GetDeviceParameter<LogicalOrDeviceParameter>(
                DeviceParameterId.SignalOverload)
                .RegisterSwitchParameters(returnValue);
        }

        protected override
            AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            // "overrides method from DanteStageBoxDriverBase class"
            return new ActivitySet();
        }
    }
}

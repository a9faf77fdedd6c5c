/*
 * Base driver for the stage box device. It reads counts and flags from the
 * DeviceSpecificationAttribute on the concrete type and uses them to choose builders for analogue,
 * AES and GPIO channels. The constructor builds the device-level ownership enforcer before calling
 * FinishInit. After the base registers I/O, analogue inputs get a shared global parameter for
 * auto-snapshot grouping, and their overload flags feed one logical-OR parameter. Channel and GPO
 * ownership domains are added after that. Misc I/O registration builds AES input pair drivers
 * under the ChannelSwitch sub-host and binds each one to the device's local ownership state
 * parameter.
 */
using System.Collections.Generic;
using System.Linq;
using MixedFormatStageBox.Driver;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Control;
using PRIRORA.MixedFormatStageBox.Driver;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TalbeVik.IO;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;
using static PRIRORA.MixedFormatStageBox.DeviceParameterId;
using static PRIRORA.TempestDante.IODevice.SubHostId;

// ReSharper disable AccessToModifiedClosure

namespace PRIRORA.MixedFormatStageBox.Driver
{
    public abstract class DeviceDriver : PriroraDanteDeviceDriver<DeviceParameterId>, IOwnable
    {
        private readonly LocalOwnershipEnforcer<DeviceParameterId> ownershipEnforcer;

        protected DeviceDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost)
        {
            // The enforcer is created before FinishInit, so it already exists during the rest of
            // initialisation.
            ownershipEnforcer = this.BuildLocalOwnershipEnforcer();
            FinishInit();
        }

        IOwnershipContext IOwnable.OwnershipContext => ownershipEnforcer.OwnershipContext;

        protected override string NameFromSubHostId(SubHostId subHostId)
        {
            // Only the Audio sub-host is renamed, to "Analogue"; every other sub-host keeps the
            // base name.
            if (subHostId == Audio) return "Analogue";
            return base.NameFromSubHostId(subHostId);
        }

        protected override ushort GetAudioInputCount() => DeviceSpecificationAttribute.GetValue(this, a => a.AudioInputCount);

        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
        {
            // Both mic and line-gain settings come from the attribute and are handed to the
            // analogue builder together.
            var inputsWithMic = DeviceSpecificationAttribute.GetValue(this, a => a.AudioInputsWithMic);
            var lineOnlyInputsHaveGain = DeviceSpecificationAttribute.GetValue(this, a => a.LineOnlyInputsHaveGain);
            return new AnalogueInputChannelsBuilder { InputsWithMic = inputsWithMic, LineOnlyInputsHaveGain = lineOnlyInputsHaveGain };
        }

        protected override AudioDeviceIOBuilder GetAesChannelsBuilder() => new DigitalInputChannelsBuilder();

        protected override DeviceIOBuilder GetGpiChannelsBuilder()
        {
            var inputCount = DeviceSpecificationAttribute.GetValue(this, a => a.GpiInputCount);
            var outputCount = DeviceSpecificationAttribute.GetValue(this, a => a.GpiOutputCount);
            var outputsHaveOwnership = DeviceSpecificationAttribute.GetValue(this, a => a.GposHaveOwnership);
            return new GpioIOBuilder { InputCount = inputCount, OutputCount = outputCount, OutputsHaveOwnership = outputsHaveOwnership };
        }

        private LocalOwnershipStateDeviceParameter GetLocalOwnershipStateParameter() => GetDeviceParameter<LocalOwnershipStateDeviceParameter>(LocalOwnershipState);

        /// <summary>
        /// A new provider is created on every call rather than cached; MeteredComponents relies on
        /// this too.
        /// </summary>
        public override IProvidesAudioChannelDrivers GetInputAudioChannelDrivers()
        {
            return new InputAudioChannelDriversProvider(this);
        }

        public override IProvidesAudioChannelDrivers GetOutputAudioChannelDrivers()
        {
            return new OutputAudioChannelDriversProvider(this);
        }

        protected override void BuildAndRegisterIO(Host netHost)
        {
            // The base builds the standard I/O first, and the analogue collection is fetched
            // afterwards. When the Audio collection is null, global wiring is skipped, but
            // ownership domains are still added.
            base.BuildAndRegisterIO(netHost);
            var analogueIO = GetDeviceIOCollection(Audio);
            if(analogueIO != null)
            {
                AttachGlobalParametersToAnalogueInputs(analogueIO);
                ConfigureGlobalAudioSignalClipHandling(analogueIO);
            }
            OwnershipDomainExtensions.AddChannelOwnershipDomain(this);
            OwnershipDomainExtensions.AddGpoOwnershipDomain(this);
        }

        private void BuildAndRegisterAesInputPairIO()
        {
            // The pair count is AesInputCount / 2 with integer division, e.g. 8 inputs give 4
            // pairs and 3 inputs give 1 pair.
            var aesInputPairCount = (ushort)(DeviceSpecificationAttribute.GetValue(this, a => a.AesInputCount) / 2);
            // With no pairs, no channel-switch sub-host and no ownership binding are created.
            if (aesInputPairCount == 0) return;
            // The builder is disposed once the pair drivers have been built and bound.
            using (var builder = new DigitalInputPairBuilder { Count = aesInputPairCount })
            {
                var binder = new OwnershipStateBinder();
                var aesInputPairIO = BuildAndAttachDeviceIOCollection(ChannelSwitch, builder);
                // The state parameter is assigned before ForEach runs, because Attach reads the
                // binder's field at call time.
                binder.stateParameter = GetLocalOwnershipStateParameter();
                // ReSharper disable once PossibleNullReferenceException
                aesInputPairIO.Inputs.Cast<DigitalInputPairDriver>().ForEach(binder.Attach);
            }
        }

        protected override void BuildAndRegisterMiscIO()
        {
            BuildAndRegisterAesInputPairIO();
        }

        protected void AttachGlobalParametersToAnalogueInputs(DeviceIOCollection analogueIO)
        {
            // ReSharper disable once PossibleNullReferenceException
            var globalLineOnlyGainEnableDParameter = (IntDeviceParameter)ParametersById[BufferSize];
            // One parameter instance, fetched by the BufferSize id, is registered on every mic
            // input and every line-gain input, so they all share the same auto-snapshot group.
            analogueIO.Inputs.OfType<AudioInputChannel<AnalogueInputWithMicParameterId>>().ForEach(c => c.RegisterParameterAutoSnapshotGroup(globalLineOnlyGainEnableDParameter));
            analogueIO.Inputs.OfType<AudioInputChannel<AnalogueInputWithLineGainParameterId>>().ForEach(c => c.RegisterParameterAutoSnapshotGroup(globalLineOnlyGainEnableDParameter));
        }

        protected void ConfigureGlobalAudioSignalClipHandling(DeviceIOCollection analogueIO)
        {
            // Mic and line-gain inputs, plus any digital input drivers in this collection, add all
            // their overload flags. Each analogue output adds a single flag. The array is
            // materialised before registration.
            var renderers = analogueIO.Inputs.OfType<AudioInputChannel<AnalogueInputWithMicParameterId>>().SelectMany(a => a.SignalOverloadFlagParameters)
                .Concat(analogueIO.Inputs.OfType<AudioInputChannel<AnalogueInputWithLineGainParameterId>>().SelectMany(a => a.SignalOverloadFlagParameters))
                .Concat(analogueIO.Inputs.OfType<DigitalInputChannelDriver>().SelectMany(a => a.SignalOverloadFlagParameters))
                .Concat(analogueIO.Outputs.OfType<AudioOutputChannel<AnalogueOutputParameterId>>().Select(a => a.SignalOverloadFlagParameter)).ToArray();

            // Every collected flag is registered with the LogicalOrDeviceParameter stored under
            // the OwnershipManagement id.
            var parameter = GetDeviceParameter<LogicalOrDeviceParameter>(OwnershipManagement);
            parameter.RegisterSwitchParameters(renderers);
        }

        public override IEnumerable<IMeterable> MeteredComponents
        {
            get
            {
                // Input channels come first, followed by output channels, each taken from a newly
                // created provider's routing-mapped channels.
                return GetInputAudioChannelDrivers().RoutingMappedChannels.Concat(GetOutputAudioChannelDrivers().RoutingMappedChannels).Cast<IMeterable>();
            }
        }

        private sealed class OwnershipStateBinder
        {
            internal LocalOwnershipStateDeviceParameter stateParameter;

            /// <summary>
            /// The binder exists to hold the state parameter so Attach can be passed as a method
            /// group to ForEach.
            /// </summary>
            internal void Attach(DigitalInputPairDriver pairDriver) => pairDriver.BuildLocalOwnershipEnforcer(stateParameter);
        }
    }
}

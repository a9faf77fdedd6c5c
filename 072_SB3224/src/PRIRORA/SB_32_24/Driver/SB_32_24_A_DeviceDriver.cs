/*
 * Device driver for the model named in its attributes. It builds the device's IO and then ties
 * per-channel parameters into device-wide ones: input mutes, gain-compensation resets, overload
 * flags, and an output channel count comparison. It follows the current routing device and its
 * sample-rate handler, moving its event subscriptions whenever the routing device changes and
 * removing them on dispose. BuildAndRegisterIO must run before any of the assignment helpers,
 * because they read the input collection it stores.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.Severity;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.TempestDante.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;
using static PRIRORA.SB_32_24.DeviceParameterId;

namespace PRIRORA.SB_32_24.Driver
{
	[SB_32_24.Annotations.DeviceContracts]
	[NetworkTypes.IODevice.DeviceClassification(modelName: "SB 32.24", domainBased: false)]
	[SB_32_24_Specification(
		audioInputCount: 32,
		audioOutputCount: 16,
		aesInputCount: 0,
		aesOutputCount: 0,
		analogueInputChannelCards: 8,
		analogueOutputChannelCards: 8,
		digitalInputChannelCards: 2,
		digitalOutputChannelCards: 4,
		ImplementsPriroraConMonProtocol = true
		)]
	internal sealed class SB_32_24_A_DeviceDriver
	: DanteDeviceDriver
	<SB_32_24.DeviceParameterId>
	{
		/// <summary>
		/// Set in BuildAndRegisterIO; UpdateAssignments reads it without a null check, so it must
		/// not run before that.
		/// </summary>
		private PRIRORA.IODevice.DeviceIOCollection _audioInputGroup;

		/// <summary>
		/// Kept so the handlers attached to the previous routing device and sample-rate handler can
		/// be removed later, when the routing device changes or the driver is disposed.
		/// </summary>
		private RoutingDevice _routingDevice = null;
		private DeviceSampleRateHandler _statusHandler = null;

		public SB_32_24_A_DeviceDriver(PRIRORA.IODevice.IHostsDevices _host, ushort _num): base(_host, _num){}

		private static readonly SeverityTraceSource category = new SeverityTraceSource(
		$"{nameof(SB_32_24)}.{nameof(SB_32_24.Driver)}.{nameof(SB_32_24_A_DeviceDriver)}");

		private static readonly SeverityTraceSource categoryInstance = new SeverityTraceSource(
		$"{nameof(SB_32_24)}.{nameof(SB_32_24.Driver)}.{nameof(SB_32_24_A_DeviceDriver)}(info)", SourceLevels.Information);

		public override SeverityTraceSource Trace { get { return category; } }

		public override SeverityTraceSource InfoTrace { get { return categoryInstance; } }

		protected override PRIRORA.TempestDante.IODevice.Construction.AudioDeviceIOBuilder GetAudioDeviceIOBuilder() { return new SB_32_24_A_HostIOBuilder(); }

		protected override void HandleRoutingDeviceChanged()
		{
			// Handlers are removed from the old sources before new ones are fetched, so no source
			// ends up with the same handler attached twice.
			if (_statusHandler != null)
			{
				_statusHandler.StatusChanged -= HandleDeviceStatusChanged;
			}

			if (_routingDevice != null)
			{
				_routingDevice.DeviceTxChannels.HasObtainedChannelsChanged -= HandleTxChannelInfoObtainedChanged;
			}

			if (DanteRoutingDeviceHost != null)
			{
				_routingDevice = DanteRoutingDeviceHost.RoutingDevice;
				_statusHandler = DanteRoutingDeviceHost.RoutingDevice?.SampleRateHandler;
			}

			if (_routingDevice != null)
			{
				_routingDevice.DeviceTxChannels.HasObtainedChannelsChanged += HandleTxChannelInfoObtainedChanged;
			}

			if (_statusHandler != null)
			{
				_statusHandler.StatusChanged += HandleDeviceStatusChanged;
			}

			// Refreshes the count straight away, so it matches the new routing device before the
			// base class reacts to the change.
			UpdateChannelCount();

			base.HandleRoutingDeviceChanged();
		}

		private void HandleTxChannelInfoObtainedChanged(object sender, EventArgs e)
		{
			UpdateChannelCount();
		}

		private void HandleDeviceStatusChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Gives the count parameter the current number of transmit channels; it does nothing while
		/// the parameter or the routing device is missing.
		/// </summary>
		private void UpdateChannelCount()
		{
			ComparisonDeviceParameter parameter = GetDeviceParameter<ComparisonDeviceParameter>(OutputChannelCount);
			if (parameter != null && DanteRoutingDeviceHost?.RoutingDevice != null)
			{
				// Count() returns an int, which passes the `is int` test in the comparison set up
				// by InitialiseOutputChannelCount.
				parameter.SetObjectOne(DanteRoutingDeviceHost.RoutingDevice.DeviceTxChannels.AllChannels.Count());
			}
		}

		protected override void BuildAndRegisterIO(Host netHost)
		{
			// The base call must come first, because it creates the IO collections that the steps
			// below fetch.
			base.BuildAndRegisterIO(netHost);

			_audioInputGroup = GetDeviceIOCollection(SubHostId.AudioInputChannels);
			AudioInputChannels(_audioInputGroup);
			AudioUserInputs(_audioInputGroup);

			RecreateAssignments();
			RegisterOverloadFlags(_audioInputGroup);

			// Runs only after all the input parameters have been wired, for the two domains named.
			DomainOwnership.FilterRedundantAssignments<SB_32_24_A_DeviceDriver>(this, WelveZo.Ownership.DomainId.Addnvideo);
			DomainOwnership.FilterRedundantAssignments<SB_32_24_A_DeviceDriver>(this, WelveZo.Ownership.DomainId.Anno);

			InitialiseOutputChannelCount();
			RegisterChannelSwitchInputs();
		}

		protected override LocalOwnershipStateDeviceParameter GetLocalOwnershipStateDeviceParameter()
		{
			return GetDeviceParameter<LocalOwnershipStateDeviceParameter>(DeviceParameterId.Ownership);
		}

		public void AudioInputChannels(PRIRORA.IODevice.DeviceIOCollection analogueInputGroup)
		{
			PriroraAssert.Assert(analogueInputGroup != null);

			IntDeviceParameter analogInputModeParams = ParametersById[AudioInputMuteState] as IntDeviceParameter;

			// Cast throws if any input in the group is not an AnalogueInputChannel.
			foreach (var input in analogueInputGroup.Inputs.Cast<AnalogueInputChannel>())
			{
				input.SetDefaultValuesToMatchCard(analogInputModeParams);
			}
		}

		private void AudioUserInputs(PRIRORA.IODevice.DeviceIOCollection analogueInputGroup)
		{
			PriroraAssert.Assert(analogueInputGroup != null);

			// Collects each input's mute switch once and registers the same array with both the
			// multi-switch state and the logical-OR parameter.
			var inputSwitchParameters = Enumerables.Flatten<BoolDeviceParameter<bool>>(
			analogueInputGroup.Inputs.Cast<AnalogueInputChannel>().Select(i => i.GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.Mute))).ToArray();
			GetDeviceParameter<MultiSwitchStateDeviceParameter>(MultiAudioInputMuteState)
			.RegisterSwitchParameters(inputSwitchParameters);

			GetDeviceParameter<LogicalOrDeviceParameter>(IndividualMutes)
			.RegisterSwitchParameters(inputSwitchParameters);
		}

		private void RecreateAssignments()
		{
			// Sanity check
			PriroraAssert.Assert(_audioInputGroup != null);
			// Registers the reset parameters now, then subscribes to every input's mode so that
			// any later mode change registers them again.
			UpdateAssignments();

			var modeParameters = Enumerables.Flatten<AnalogueInputModeDeviceParameter>(
			_audioInputGroup.Inputs.Cast<AnalogueInputChannel>().Select(i => i.GetDeviceParameter<AnalogueInputModeDeviceParameter>(AnalogueInputParameterId.Mode))).ToArray();

			foreach (AnalogueInputModeDeviceParameter mode in modeParameters)
			{
				mode.ValueUpdated += InputChannelModeChanged_Handler;
			}
		}

		private void InputChannelModeChanged_Handler(object sender, EventArgs e)
		{
			UpdateAssignments();
		}

		private void UpdateAssignments()
		{
			var resetParameters = Enumerables.Flatten<ResetGainCompensationDeviceParameter>(
			_audioInputGroup.Inputs.Cast<AnalogueInputChannel>().Select(i => i.ResetGainCompensationParameter)).ToArray();

			var resetSwitches = GetDeviceParameter<MultiSwitchStateDeviceParameter>(DeviceParameterId.ResetGainCompensation);

			// Replace with new collection
			resetSwitches.DeregisterAllSwitchParameters();
			resetSwitches.RegisterSwitchParameters(resetParameters);
		}

		private void RegisterChannelSwitchInputs()
		{
			// The switch-input collection may not exist, and then nothing is registered;
			// UnregisterChannelSwitchInputs walks the same set when the driver is disposed.
			PRIRORA.IODevice.DeviceIOCollection switchInputGroup = GetDeviceIOCollection(SubHostId.ChannelSwitchInputs);
			if (switchInputGroup != null)
			{
				Enumerables.Flatten<BoolDeviceParameter<bool>>(
				switchInputGroup.Inputs.Cast<ChannelSwitchInput>().Select(i => i.GetDeviceParameter<SwitchDeviceParameter>(ChannelSwitchInputParameterId.Switch)))
				.ForEach(RegisterMutableAudioInputParameters);
			}
		}

		private void UnregisterChannelSwitchInputs()
		{
			PRIRORA.IODevice.DeviceIOCollection switchInputGroup = GetDeviceIOCollection(SubHostId.ChannelSwitchInputs);
			if (switchInputGroup != null)
			{
				Enumerables.Flatten<BoolDeviceParameter<bool>>(
				switchInputGroup.Inputs.Cast<ChannelSwitchInput>().Select(i => i.GetDeviceParameter<SwitchDeviceParameter>(ChannelSwitchInputParameterId.Switch)))
				.ForEach(UnregisterMutableAudioInputParameters);
			}
		}

		/// <summary>
		/// A change to any channel switch refreshes the routing channel mapping and then tells
		/// listeners that the metered components have changed.
		/// </summary>
		private void UpdateAssignments_Handler(object sender, SolraLor.ParameterValueEventArgs<bool> e)
		{
			RefreshRoutingDeviceChannelMapping();
			OnMeteredComponentsUpdated();
		}

		private void InitialiseOutputChannelCount()
		{
			ComparisonDeviceParameter parameter = GetDeviceParameter<ComparisonDeviceParameter>(OutputChannelCount);
			// Returns true only when both values are ints and the first is less than the second;
			// any other types give false.
			parameter.SetComparisonFunction((first, second) => first is int && second is int && (int)first < (int)second);

			ushort audioInputCount = SB_32_24_SpecificationAttribute.GetValue<ushort>(this, specification => specification.AudioInputCount);
			ushort aesInputCount = SB_32_24_SpecificationAttribute.GetValue<ushort>(this, specification => specification.AesInputCount);
			// Adding two ushorts gives an int in C#, so the reference value also passes the int
			// test; with the declared specification it is 32 + 0 = 32.
			parameter.SetObjectTwo(audioInputCount + aesInputCount);
		}

		public void RegisterOverloadFlags(PRIRORA.IODevice.DeviceIOCollection analogueGroup)
		{
			// Joins every overload flag of each input (an input can have several) with the single
			// signal-overload flag of each output.
			var overloadFlags = Enumerables.Flatten<BoolDeviceParameter<bool>>(
			analogueGroup.Inputs.Cast<AnalogueInputChannel>().SelectMany(i => i.OverloadFlagParameters),
			analogueGroup.Outputs.Cast<AnalogueOutputChannel>().Select(o => o.SignalOverloadFlagParameter)).ToArray();

			GetDeviceParameter<LogicalOrDeviceParameter>(AnyOverload)
			.RegisterSwitchParameters(overloadFlags);
		}

		/// <summary>
		/// Subscriptions are removed only for a managed dispose; the finally block makes sure
		/// base.Dispose runs even if unregistering throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (_statusHandler != null)
					{
						_statusHandler.StatusChanged -= HandleDeviceStatusChanged;
						_statusHandler = null;
					}

					if (_routingDevice != null)
					{
						_routingDevice.DeviceTxChannels.HasObtainedChannelsChanged -= HandleTxChannelInfoObtainedChanged;
						_routingDevice = null;
					}

					UnregisterChannelSwitchInputs();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		private void RegisterMutableAudioInputParameters(PRIRORA.IODevice.Parameter.BoolDeviceParameter<bool> parameter)
		{
			parameter.ValueUpdated += UpdateAssignments_Handler;
		}

		private void UnregisterMutableAudioInputParameters(PRIRORA.IODevice.Parameter.BoolDeviceParameter<bool> parameter)
		{
			parameter.ValueUpdated -= UpdateAssignments_Handler;
		}

		internal sealed class DeviceFactory : DeviceClassificationFor<SB_32_24_A_DeviceDriver>
		{
			internal DeviceFactory(SB_32_24_A_DeviceClassification declaringClassification)
				: base(declaringClassification) { }

			/// <summary>
			/// Gives each device instance its host and its index on that host.
			/// </summary>
			protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
			{
				return new SB_32_24_A_DeviceDriver(host, indexOnHost);
			}
		}
	}
}

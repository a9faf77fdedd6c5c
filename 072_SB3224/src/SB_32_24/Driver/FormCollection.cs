/*
 * Device driver for the "SB 32.24" classification, created by its nested factory, that ties
 * per-input parameters into device-wide aggregate parameters once its IO is built.
 * BuildAndRegisterIO runs the base build, caches the Io collection and then, in a fixed order,
 * hands each input the sensitivity parameter, registers gain, gain-compensation and clipping flags
 * with multi-switch and logical-or parameters, and subscribes to input-mode and channel-select
 * switch updates. HandleRoutingDeviceChanged moves event subscriptions from the previous routing
 * device and sample-rate handler to the current ones and refreshes the transmit-channel count in a
 * comparison parameter. Dispose detaches those subscriptions before the base class disposes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.WelveZo;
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

namespace SB_32_24.Driver
{
	[DeviceClassification("SB 32.24", false)]
	[SB_32_24_Specification(32, 16, 0, 0, 8, 8, 2, 4, ImplementsPriroraConMonProtocol = true)]
	[DeviceContracts]
	internal sealed class FormCollection : ComponentQueue<DeviceParameterId>
	{
		/// <summary>
		/// Factory whose CreateDevice override builds one FormCollection for a given host and index
		/// on that host.
		/// </summary>
		internal sealed class OptionsFactory : ControlDesigner<FormCollection>
		{
			internal OptionsFactory(SB_32_24_A_DeviceClassification architecture) : base(architecture)
			{
			}

			protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
			{
				return new FormCollection(host, indexOnHost);
			}
		}

		/// <summary>
		/// Assigned in BuildAndRegisterIO; RegisterInputModeHandlers and
		/// RegisterGainCompensationParameters read it, so they are only valid after that
		/// assignment, which the assert at the start of RegisterInputModeHandlers checks.
		/// </summary>
		private DeviceIOCollection ioCollection;

		private static readonly SeverityTraceSource trace = new SeverityTraceSource("SB_32_24.Driver.SB_32_24_A_DeviceDriver");

		private static readonly SeverityTraceSource infoTrace = new SeverityTraceSource("SB_32_24.Driver.SB_32_24_A_DeviceDriver(info)", System.Diagnostics.SourceLevels.Information);

		/// <summary>
		/// Kept so the handlers attached in HandleRoutingDeviceChanged can later be detached from
		/// the same objects, on the next change or in Dispose.
		/// </summary>
		private RoutingDevice routingDevice;

		private DeviceSampleRateHandler sampleRateHandler;

		public override SeverityTraceSource Trace => trace;

		public override SeverityTraceSource InfoTrace => infoTrace;

		public FormCollection(IHostsDevices host, ushort indexOnHost)
			: base(host, indexOnHost)
		{
		}

		protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
		{
			return new DeploymentScope();
		}

		/// <summary>
		/// Detaches from the old objects first, then reads the new ones, then attaches, so no
		/// object keeps two subscriptions. When DanteRoutingDeviceHost is null the fields keep
		/// their previous objects and the handlers are attached to them again.
		/// </summary>
		protected override void HandleRoutingDeviceChanged()
		{
			if (sampleRateHandler != null)
			{
				// The cast throws InvalidCastException if the handler is not a
				// TimeoutRetryDeviceStatusHandler.
				TimeoutRetryDeviceStatusHandler statusHandler = (TimeoutRetryDeviceStatusHandler)sampleRateHandler;
				statusHandler.StatusChanged -= OnSampleRateStatusChanged;
			}
			if (routingDevice != null)
			{
				((DeviceChannels<TxChannel>)routingDevice.DeviceTxChannels).HasObtainedChannelsChanged -= OnTxChannelsChanged;
			}
			if (base.DanteRoutingDeviceHost != null)
			{
				routingDevice = base.DanteRoutingDeviceHost.RoutingDevice;
				// The null-conditional leaves sampleRateHandler null when the host has no routing
				// device.
				sampleRateHandler = base.DanteRoutingDeviceHost.RoutingDevice?.SampleRateHandler;
			}
			if (routingDevice != null)
			{
				((DeviceChannels<TxChannel>)routingDevice.DeviceTxChannels).HasObtainedChannelsChanged += OnTxChannelsChanged;
			}
			if (sampleRateHandler != null)
			{
				TimeoutRetryDeviceStatusHandler statusHandler = (TimeoutRetryDeviceStatusHandler)sampleRateHandler;
				statusHandler.StatusChanged += OnSampleRateStatusChanged;
			}
			// Runs after the handlers are swapped so the comparison reflects the current routing
			// device.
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
		/// Stores the number of transmit channels as the comparison's first operand. Nothing is set
		/// when the parameter is not found or there is no routing device. For example, with 40
		/// channels counted and a second operand of 48, the comparison function yields true.
		/// </summary>
		private void UpdateTxChannelCount()
		{
			ComparisonDeviceParameter deviceParameter = base.GetDeviceParameter<ComparisonDeviceParameter>(DeviceParameterId.DeviceTxChannelComparison);
			if (deviceParameter != null && base.DanteRoutingDeviceHost?.RoutingDevice != null)
			{
				// Count is an int, so the boxed value passes the "is int" checks in the comparison
				// function.
				deviceParameter.SetObjectOne((object)Enumerable.Count<TxChannel>((IEnumerable<TxChannel>)((DeviceChannels<TxChannel>)base.DanteRoutingDeviceHost.RoutingDevice.DeviceTxChannels).AllChannels));
			}
		}

		/// <summary>
		/// The base build must run first so the IO collections and parameters exist. ioCollection
		/// is assigned before RegisterInputModeHandlers, which depends on it.
		/// </summary>
		protected override void BuildAndRegisterIO(Host netHost)
		{
			base.BuildAndRegisterIO(netHost);
			ioCollection = base.GetDeviceIOCollection(SubHostId.Io);
			DisposeVector(ioCollection);
			RegisterGainSwitchParameters(ioCollection);
			RegisterInputModeHandlers();
			SelectPath(ioCollection);
			NodeSet.JoinPlugin<FormCollection>(this, DomainId.Host);
			InitialiseTxChannelComparison();
			SubscribeChannelSelectSwitches();
		}

		protected override LocalOwnershipStateDeviceParameter ConnectActivity()
		{
			return base.GetDeviceParameter<LocalOwnershipStateDeviceParameter>(DeviceParameterId.OwnershipState);
		}

		/// <summary>
		/// Gives each input the device's sensitivity parameter. The "as" cast yields null if that
		/// parameter is not an IntDeviceParameter. Cast throws InvalidCastException if any input is
		/// not a DatabaseLayout.
		/// </summary>
		public void DisposeVector(DeviceIOCollection collection)
		{
			PRIRORA.UtilsLib.PriroraAssert.Assert(collection != null);
			IntDeviceParameter sensitivityParameter = base.ParametersById[DeviceParameterId.AnalogueInputSensitivity] as IntDeviceParameter;
			foreach (DatabaseLayout input in Enumerable.Cast<DatabaseLayout>((System.Collections.IEnumerable)collection.Inputs))
			{
				input.ExitStub(sensitivityParameter);
			}
		}

		/// <summary>
		/// Each input's Gain12db switch is registered with both the state parameter and the any
		/// parameter. ToArray makes both parameters receive the same array.
		/// </summary>
		private void RegisterGainSwitchParameters(DeviceIOCollection collection)
		{
			PRIRORA.UtilsLib.PriroraAssert.Assert(collection != null);
			BoolDeviceParameter<bool>[] gainSwitches = Enumerable.ToArray<BoolDeviceParameter<bool>>(Enumerables.Flatten<BoolDeviceParameter<bool>>(new IEnumerable<BoolDeviceParameter<bool>>[1]
			{
				Enumerable.Select<DatabaseLayout, SwitchDeviceParameter>(Enumerable.Cast<DatabaseLayout>((System.Collections.IEnumerable)collection.Inputs), (DatabaseLayout input) => ((DanteDeviceIO<AnalogueInputParameterId>)input).GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.Gain12db))
			}));
			base.GetDeviceParameter<MultiSwitchStateDeviceParameter>(DeviceParameterId.AnalogueInputGain48DecibelsState).RegisterSwitchParameters(gainSwitches);
			base.GetDeviceParameter<LogicalOrDeviceParameter>(DeviceParameterId.AnalogueInputGain48DecibelsAny).RegisterSwitchParameters(gainSwitches);
		}

		/// <summary>
		/// Registers the gain-compensation parameters now and again each time any input's
		/// LowPassFilterMode value updates.
		/// </summary>
		private void RegisterInputModeHandlers()
		{
			PRIRORA.UtilsLib.PriroraAssert.Assert(ioCollection != null);
			RegisterGainCompensationParameters();
			AnalogueInputModeDeviceParameter[] modeParameters = Enumerable.ToArray<AnalogueInputModeDeviceParameter>(Enumerables.Flatten<AnalogueInputModeDeviceParameter>(new IEnumerable<AnalogueInputModeDeviceParameter>[1]
			{
				Enumerable.Select<DatabaseLayout, AnalogueInputModeDeviceParameter>(Enumerable.Cast<DatabaseLayout>((System.Collections.IEnumerable)ioCollection.Inputs), (DatabaseLayout input) => ((DanteDeviceIO<AnalogueInputParameterId>)input).GetDeviceParameter<AnalogueInputModeDeviceParameter>(AnalogueInputParameterId.LowPassFilterMode))
			}));
			foreach (AnalogueInputModeDeviceParameter modeParameter in modeParameters)
			{
				((DeviceParameter<AnalogueInputMode, AnalogueInputMode>)modeParameter).ValueUpdated += OnInputModeUpdated;
			}
		}

		private void OnInputModeUpdated(object sender, EventArgs e)
		{
			RegisterGainCompensationParameters();
		}

		/// <summary>
		/// Deregistering everything first means repeated calls, one at build and one per mode
		/// update, replace the registered set instead of adding duplicates.
		/// </summary>
		private void RegisterGainCompensationParameters()
		{
			ResetGainCompensationDeviceParameter[] resetParameters = Enumerable.ToArray<ResetGainCompensationDeviceParameter>(Enumerables.Flatten<ResetGainCompensationDeviceParameter>(new IEnumerable<ResetGainCompensationDeviceParameter>[1]
			{
				Enumerable.Select<DatabaseLayout, ResetGainCompensationDeviceParameter>(Enumerable.Cast<DatabaseLayout>((System.Collections.IEnumerable)ioCollection.Inputs), (DatabaseLayout input) => input.ExtractNode)
			}));
			MultiSwitchStateDeviceParameter deviceParameter = base.GetDeviceParameter<MultiSwitchStateDeviceParameter>(DeviceParameterId.AnalogueInputResetGainCompensationState);
			deviceParameter.DeregisterAllSwitchParameters();
			// This assignment relies on C# array covariance from the derived parameter type.
			BoolDeviceParameter<bool>[] switchParameters = resetParameters;
			deviceParameter.RegisterSwitchParameters(switchParameters);
		}

		/// <summary>
		/// Does nothing when the channel-select collection does not exist. Otherwise each input's
		/// Switch parameter reports updates to OnChannelSelectSwitchUpdated.
		/// </summary>
		private void SubscribeChannelSelectSwitches()
		{
			DeviceIOCollection deviceIOCollection = base.GetDeviceIOCollection(SubHostId.AnalogueOutputChannelSelect);
			if (deviceIOCollection != null)
			{
				EnumerableExtensions.ForEach<BoolDeviceParameter<bool>>(Enumerables.Flatten<BoolDeviceParameter<bool>>(new IEnumerable<BoolDeviceParameter<bool>>[1]
				{
					Enumerable.Select<ChannelSwitchInput, SwitchDeviceParameter>(Enumerable.Cast<ChannelSwitchInput>((System.Collections.IEnumerable)deviceIOCollection.Inputs), (ChannelSwitchInput input) => input.GetDeviceParameter<SwitchDeviceParameter>(ChannelSwitchInputParameterId.Switch))
				}), SubscribeSwitch);
			}
		}

		/// <summary>
		/// Mirrors SubscribeChannelSelectSwitches so Dispose removes the same handlers it added.
		/// </summary>
		private void UnsubscribeChannelSelectSwitches()
		{
			DeviceIOCollection deviceIOCollection = base.GetDeviceIOCollection(SubHostId.AnalogueOutputChannelSelect);
			if (deviceIOCollection != null)
			{
				EnumerableExtensions.ForEach<BoolDeviceParameter<bool>>(Enumerables.Flatten<BoolDeviceParameter<bool>>(new IEnumerable<BoolDeviceParameter<bool>>[1]
				{
					Enumerable.Select<ChannelSwitchInput, SwitchDeviceParameter>(Enumerable.Cast<ChannelSwitchInput>((System.Collections.IEnumerable)deviceIOCollection.Inputs), (ChannelSwitchInput input) => input.GetDeviceParameter<SwitchDeviceParameter>(ChannelSwitchInputParameterId.Switch))
				}), UnsubscribeSwitch);
			}
		}

		/// <summary>
		/// Any channel-select switch change refreshes the routing channel mapping first, then the
		/// metered components.
		/// </summary>
		private void OnChannelSelectSwitchUpdated(object sender, ParameterValueEventArgs<bool> e)
		{
			base.RefreshRoutingDeviceChannelMapping();
			base.OnMeteredComponentsUpdated();
		}

		/// <summary>
		/// The comparison is true only when both operands are boxed ints and the first is smaller.
		/// The second operand is the specified audio plus AES input count.
		/// </summary>
		private void InitialiseTxChannelComparison()
		{
			ComparisonDeviceParameter deviceParameter = base.GetDeviceParameter<ComparisonDeviceParameter>(DeviceParameterId.DeviceTxChannelComparison);
			deviceParameter.SetComparisonFunction((object first, object second) => first is int && second is int && (int)first < (int)second);
			ushort audioInputCount = SB_32_24_SpecificationAttribute.GetValue<ushort>(this, (SB_32_24_SpecificationAttribute specification) => specification.AudioInputCount);
			ushort aesInputCount = SB_32_24_SpecificationAttribute.GetValue<ushort>(this, (SB_32_24_SpecificationAttribute specification) => specification.AesInputCount);
			// Adding two ushort values gives an int in C#, so, for example, 10 + 2 boxes as int 12
			// and passes the "is int" check.
			deviceParameter.SetObjectTwo((object)(audioInputCount + aesInputCount));
		}

		/// <summary>
		/// Gathers every latching flag of every input (SelectMany allows several per input) plus
		/// each output's signal-overload flag into one logical-or clipping parameter.
		/// </summary>
		public void SelectPath(DeviceIOCollection collection)
		{
			BoolDeviceParameter<bool>[] clippingFlags = Enumerable.ToArray<BoolDeviceParameter<bool>>(Enumerables.Flatten<BoolDeviceParameter<bool>>(new IEnumerable<BoolDeviceParameter<bool>>[2]
			{
				Enumerable.SelectMany<DatabaseLayout, LatchingFlagDeviceParameter>(Enumerable.Cast<DatabaseLayout>((System.Collections.IEnumerable)collection.Inputs), (DatabaseLayout input) => input.OpenImage),
				Enumerable.Select<DatabaseResolver, SignalOverloadFlagDeviceParameter>(Enumerable.Cast<DatabaseResolver>((System.Collections.IEnumerable)collection.Outputs), (DatabaseResolver output) => ((AudioChannel<AnalogueOutputParameterId>)output).SignalOverloadFlagParameter)
			}));
			base.GetDeviceParameter<LogicalOrDeviceParameter>(DeviceParameterId.AnalogueInputClippingDetectAny).RegisterSwitchParameters(clippingFlags);
		}

		/// <summary>
		/// The finally block makes the base dispose run even if detaching throws. The fields are
		/// nulled after detaching so a second Dispose does not touch them again.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (sampleRateHandler != null)
					{
						TimeoutRetryDeviceStatusHandler statusHandler = (TimeoutRetryDeviceStatusHandler)sampleRateHandler;
						statusHandler.StatusChanged -= OnSampleRateStatusChanged;
						sampleRateHandler = null;
					}
					if (routingDevice != null)
					{
						((DeviceChannels<TxChannel>)routingDevice.DeviceTxChannels).HasObtainedChannelsChanged -= OnTxChannelsChanged;
						routingDevice = null;
					}
					UnsubscribeChannelSelectSwitches();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// The same method is used for += and -= so that UnsubscribeSwitch removes exactly this
		/// handler.
		/// </summary>
		private void SubscribeSwitch(BoolDeviceParameter<bool> switchParameter)
		{
			((DeviceParameter<bool, bool>)switchParameter).ValueUpdated += OnChannelSelectSwitchUpdated;
		}

		private void UnsubscribeSwitch(BoolDeviceParameter<bool> switchParameter)
		{
			((DeviceParameter<bool, bool>)switchParameter).ValueUpdated -= OnChannelSelectSwitchUpdated;
		}
	}
}

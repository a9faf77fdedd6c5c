/*
 * Extends a stage box driver with the shared audio wiring for inputs that have no gain
 * compensation of their own. BuildAndRegisterIO lets the base build the IO, then stores the audio
 * sub-host's channels in signalIO and links them to device-wide parameters. Those parameters are
 * attention clear-all and any-attention, any-clip, and reset-all-gain-compensation. It also adds
 * ownership domains and gain compensation parameters. The reset-all links are rebuilt whenever any
 * input's mode changes.
 */
using System;
using System.Linq;
using DanteStageBox.Driver;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;

// ReSharper disable RedundantExplicitArrayCreation

namespace PRIRORA.DanteStageBox.Driver
{
	internal abstract class UncompensatedStageBoxDeviceDriver : StageBoxDeviceDriver<DeviceParameterId>, IProvidesAnalogueGainConditioning
	{
		/// <summary>
		/// Set in BuildAndRegisterIO; every Register helper below reads it, so they must run after
		/// that assignment.
		/// </summary>
		private DeviceIOCollection signalIO;

		protected UncompensatedStageBoxDeviceDriver(DeviceDriverConstructionArgs constructionArgs, DanteChannelRanges channelRanges)
			: base(constructionArgs, channelRanges)
		{
		}

		#region inherited members

		public IntDeviceParameter OperatingLevel
		{
			get { return GetDeviceParameter<IntDeviceParameter>(DeviceParameterId.OperatingLevel); }
		}

		public SwitchDeviceParameter AutoPadEnable
		{
			get { return GetDeviceParameter<SwitchDeviceParameter>(DeviceParameterId.AutoPadEnable); }
		}

		protected override DeviceIOBuilder GetGpiChannelsBuilder()
		{
			// GPI input and output counts come from the device specification attribute on the
			// concrete driver class, not from the network.
			return new IndexedDeviceIOBuilder
			{
				InputCount = DeviceSpecificationAttribute.GetValue(this, attribute => attribute.GpiInputCount),
				OutputCount = DeviceSpecificationAttribute.GetValue(this, attribute => attribute.GpiOutputCount)
			};
		}

		protected override DeviceIOBuilder GetDiagnosticEventsBuilder()
		{
			return new StageBoxDiagnosticEventsBuilder();
		}

		protected override void BuildAndRegisterIO(Host netHost)
		{
			// The base call must run first, since it builds the audio sub-host collection fetched
			// next.
			base.BuildAndRegisterIO(netHost);

			signalIO = GetDeviceIOCollection(SubHostId.Audio);


			GainConditioningExtensions.ApplyGainConditioning(signalIO.Inputs.Cast<IGainAdjustmentOwner>(), this);



			RegisterSignalDetectedParameters();
			RegisterInputModeHandlers();
			RegisterSignalClipFlags(signalIO);
			OwnershipDomainExtensions.AddChannelOwnershipDomain(this);
			OwnershipDomainExtensions.AddGpoOwnershipDomain(this);
			GainCompensationExtensions.RegisterGainCompensationParameters(this);
		}

		private void RegisterSignalDetectedParameters()
		{
			// Linq Cast throws if any audio input or output is not of the expected channel type.
			// The array lists input attention switches first, then output ones.
			var inputPairFlags =
				signalIO.Inputs.Cast<UncompensatedInputChannelDriver>().Select(
					input => input.GetDeviceParameter<SwitchDeviceParameter>(AnalogueInputParameterId.Attention))
					.Concat(
						signalIO.Outputs.Cast<AnalogueOutputChannel>().Select(
							output => output.GetDeviceParameter<SwitchDeviceParameter>(AnalogueOutputParameterId.Attention)))
					.ToArray();

			// The same array feeds both the clear-all switch and the any-engaged OR, so the two
			// always cover the same channels.
			GetDeviceParameter<MultiSwitchStateDeviceParameter>(DeviceParameterId.AttentionClearAll)
				.RegisterSwitchParameters(inputPairFlags);

			GetDeviceParameter<LogicalOrDeviceParameter>(DeviceParameterId.AnyAttentionEngaged)
				.RegisterSwitchParameters(inputPairFlags);
		}

		private void RegisterInputModeHandlers()
		{
			RegisterGainSwitchParameters();

			var fileOptions =
				signalIO.Inputs.Cast<UncompensatedInputChannelDriver>().Select(input => input.GetDeviceParameter<AnalogueInputModeDeviceParameter>(AnalogueInputParameterId.Mode))
					.ToArray();

			foreach (var parameter in fileOptions)
			{
				// Every input's mode parameter gets this handler, so changing one input's mode
				// rebuilds the links for all inputs.
				parameter.ValueUpdated += OnInputModeUpdated;
			}
		}

		private void OnInputModeUpdated(object sender, EventArgs e)
		{
			RegisterGainSwitchParameters();
		}

		private void RegisterGainSwitchParameters()
		{
			var setTuning =
				signalIO.Inputs.Cast<UncompensatedInputChannelDriver>().Select(input => input.ResetGainCompensationParameter).ToArray();


			var gainSwitches = GetDeviceParameter<MultiSwitchStateDeviceParameter>(DeviceParameterId.ResetAllGainCompensation);

			// Clearing first lets repeated calls from mode changes replace the registered set
			// instead of adding to it.
			gainSwitches.DeregisterAllSwitchParameters();
			gainSwitches.RegisterSwitchParameters(setTuning);
		}

		public void RegisterSignalClipFlags(DeviceIOCollection deviceIO)
		{
			// Each input adds all of its clip flags, while each output adds one overload flag. Two
			// inputs with two flags each plus one output give five.
			var clipFlags = deviceIO.Inputs.Cast<UncompensatedInputChannelDriver>()
				.SelectMany(channel => channel.SignalClipFlags).Concat<BoolDeviceParameter<bool>>(
					deviceIO.Outputs.Cast<AnalogueOutputChannel>().Select(channel => channel.SignalOverloadFlagParameter))
				.ToArray();

			GetDeviceParameter<LogicalOrDeviceParameter>(DeviceParameterId.AnySignalClipped)
				.RegisterSwitchParameters(clipFlags);
		}

		protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
		{
			return new StageBoxAudioDeviceIOBuilder();
		}

		#endregion
	}
}

using System;
using System.Linq;

using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.DanteStageBox.Driver.Construction;
using PRIRORA.WelveZo;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.TempestDante;
using PRIRORA.TempestDante.IODevice;
using PRIRORA.TempestDante.IODevice.Construction;
using PRIRORA.TempestDante.IODevice.Control;
using PRIRORA.UtilsLib;

namespace DanteStageBox.Driver
{
	/// <summary>
	/// Provides initial analogue gain conditioning support
	/// on Dante Stagebox inputs.
	/// </summary>
	internal abstract class ConditionInfo : TemplateLoader<DeviceParameterId>, IProvidesAnalogueGainConditioning
	{
		/// <summary>
		/// Null until BuildAndRegisterIO assigns it, so members that read it fail if called
		/// earlier.
		/// </summary>
		private DeviceIOCollection gainStagingIO;

		/// <summary>
		/// Constructs and initialises a new instance of ConditionInfo.
		/// </summary>
		/// <param name="args">
		/// The construction argument.
		/// </param>
		/// <param name="channelRanges">
		/// The Dante channel ranges.
		/// </param>
		protected ConditionInfo( DeviceDriverConstructionArgs args, DanteChannelRanges channelRanges )
			: base( args, channelRanges )
		{
		}

		/// <summary>
		/// Gets the parameter that controls input preamp level.
		/// </summary>
		public IntDeviceParameter OperatingLevel
		{
			get { return GetDeviceParameter<IntDeviceParameter>( DeviceParameterId.InputPreampLevelParameter ); }
		}

		/// <summary>
		/// Gets a value indicating whether automatic control of the pad is enabled.
		/// </summary>
		public SwitchDeviceParameter AutoPadEnable
		{
			get { return GetDeviceParameter<SwitchDeviceParameter>( DeviceParameterId.EnableAutoPadParameter ); }
		}

		/// <summary>
		/// Gets the device parameter that clears all attentions.
		/// </summary>
		public override DeviceParameter GetClearAllAttentionDeviceParameter()
		{
			return GetDeviceParameter<MultiSwitchStateDeviceParameter>( DeviceParameterId.ClearAllAttentions );
		}

		/// <summary>
		/// Creates and returns the GPI channels builder.
		/// </summary>
		/// <returns>
		/// The GPI channels builder.
		/// </returns>
		protected override DeviceIOBuilder GetGpiChannelsBuilder()
		{
			return new ConnectionLayout
			{
				InputCount = DeviceSpecificationAttribute.GetValue( this, specification => specification.GpiInputCount ),
				OutputCount = DeviceSpecificationAttribute.GetValue( this, specification => specification.GpiOutputCount ),
			};
		}

		/// <summary>
		/// Creates and returns the builder of diagnostic events
		/// for a specific device instance.
		/// </summary>
		/// <returns>
		/// The builder of diagnostic events.
		/// </returns>
		protected override DeviceIOBuilder GetDiagnosticEventsBuilder()
		{
			return new TemplateAttribute();
		}

		/// <summary>
		/// Builds the base IO first, then wires the input and output flags into device-wide
		/// parameters in the order shown.
		/// </summary>
		protected override void BuildAndRegisterIO( Host netHost )
		{
			base.BuildAndRegisterIO( netHost );

			// Every helper below reads this field, so they may only run after this assignment.
			gainStagingIO = GetDeviceIOCollection( SubHostId.Inputs );
			ResourceSerializer.RemoveMenuItem( gainStagingIO.Inputs.Cast<ActionStack>(), this );

			// Map input parameters to gain conditioning attention parameters
			RegisterAttentionParameters();

			// Keep the gain compensation resets in step with the input modes
			AttachInputModeHandlers();

			// Register signal overload flags with the GPI parameter
			CloseDevice( gainStagingIO );

			// These calls run only after all flag registrations above are complete.
			OutlineTable.SelectSolution( this );
			OutlineTable.DeployDeployment( this );
			WindowFactory.JoinPane( this );
		}

		private void RegisterAttentionParameters()
		{
			// Materialised once so that both parameters below are registered with the same set of
			// flags, input flags first and output flags after.
			var attentionFlags = gainStagingIO.Inputs.Cast<PartitionCollection>()
				.Select( input => input.GetDeviceParameter<SwitchDeviceParameter>( AnalogueInputParameterId.AttentionFlag ) )

				// Merge in the attention flags of the audio outputs
				.Concat( gainStagingIO.Outputs.Cast<AddinLayout>()
					.Select( output => output.GetDeviceParameter<SwitchDeviceParameter>( AnalogueOutputParameterId.AttentionFlag ) ) ).ToArray();

			// Register with the clear all attentions parameter
			GetDeviceParameter<MultiSwitchStateDeviceParameter>( DeviceParameterId.ClearAllAttentions ).RegisterSwitchParameters( attentionFlags );

			// Register with the warning condition parameter
			GetDeviceParameter<LogicalOrDeviceParameter>( DeviceParameterId.WarningCondition ).RegisterSwitchParameters( attentionFlags );
		}

		/// <summary>
		/// Registers the gain compensation resets and registers them again
		/// whenever an input mode changes.
		/// </summary>
		private void AttachInputModeHandlers()
		{
			// Registers once up front, because the handlers attached below run only on later mode
			// changes.
			RegisterGainCompensationResets();
			var inputModes = gainStagingIO.Inputs.Cast<PartitionCollection>()
			    .Select( input => input.GetDeviceParameter<AnalogueInputModeDeviceParameter>( AnalogueInputParameterId.InputMode ) )
			    .ToArray();
			foreach (var inputMode in inputModes)
			{
				inputMode.ValueUpdated += OnInputModeUpdated;
			}
		}

		/// <summary>
		/// Ignores which input changed and rebuilds the resets for every input.
		/// </summary>
		private void OnInputModeUpdated(object sender, EventArgs e)
		{
			RegisterGainCompensationResets();
		}

		/// <summary>
		/// Registers the gain compensation reset parameters of the inputs.
		/// </summary>
		private void RegisterGainCompensationResets()
		{
			var resetParameters = gainStagingIO.Inputs.Cast<PartitionCollection>()
				.Select( input => input.ShowFunction )
				.ToArray();

			var resetAll = GetDeviceParameter<MultiSwitchStateDeviceParameter>( DeviceParameterId.ResetGainCompensation );
			// Clears the earlier registrations first, so each input-mode update rebuilds the set
			// of reset parameters rather than adding to what is already registered.
			resetAll.DeregisterAllSwitchParameters();
			resetAll.RegisterSwitchParameters( resetParameters );
		}

		/// <summary>
		/// Registers the signal overload flags of the given IO
		/// with the signal overload GPIs.
		/// </summary>
		/// <param name="ioCollection">
		/// The Gain staging IO collection.
		/// </param>
		public void CloseDevice( DeviceIOCollection ioCollection )
		{
			// Each input may contribute several overload flags, while each output contributes
			// exactly one.
			var overloadFlags = ioCollection.Inputs.Cast<PartitionCollection>()
				.SelectMany( input => input.RemoveServer )
				.Concat( ioCollection.Outputs.Cast<AddinLayout>().Select( output => output.SignalOverloadFlagParameter ) ).ToArray();

			// Register with the signal overload GPIs parameter
			GetDeviceParameter<LogicalOrDeviceParameter>(
				DeviceParameterId.SignalOverloadGpis ).RegisterSwitchParameters( overloadFlags );
		}

		/// <summary>
		/// Creates and returns the audio device input/output builder.
		/// </summary>
		/// <returns>
		/// The audio device input/output builder.
		/// </returns>
		protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder()
		{
			return new PathStack();
		}
	}
}

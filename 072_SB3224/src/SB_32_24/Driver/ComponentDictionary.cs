/*
 * Tells the parameter factory lookup which factory type builds each analogue input parameter.
 * ParameterFactoryLookup reads the table through the ParameterFactories override, so the static
 * dictionary is the only data here and one table serves every instance.
 */
namespace SB_32_24.Driver
{
	using System;
	using System.Collections.Generic;

	using PRIRORA.TempestDante.IODevice.Construction;
	using PRIRORA.TempestDante.IODevice.Control;
	using PRIRORA.TempestDante.IODevice.Ownership.Control;
	using PRIRORA.IODevice.Control;
	using PRIRORA.UtilsLib;

	using PRIRORA.SB_32_24;
	using PRIRORA.SB_32_24.Driver;
	using PRIRORA.SB_32_24.Driver.Construction;

	internal sealed class ComponentDictionary : ParameterFactoryLookup<AnalogueInputParameterId>
	{
		/// <summary>
		/// Keys must be distinct, because a repeated id would make the collection initializer's Add
		/// throw when the type is initialized. Factory types may repeat: ChannelNameControl and
		/// UserLabelControl share StringParameterFactory, and GainControl and MaximumGainControl
		/// share GainParameterFactory. Four switch-like ids use SwitchParameterFactory. Each
		/// compensated gain, trim and reset id has an Anz or diagnostic twin using the same
		/// factory.
		/// </summary>
		private static readonly Dictionary<AnalogueInputParameterId, Type> entries =
			new Dictionary<AnalogueInputParameterId, Type>
			{
				{ AnalogueInputParameterId.ChannelNameControl, typeof(StringParameterFactory) },
				{ AnalogueInputParameterId.UserLabelControl, typeof(StringParameterFactory) },
				{ AnalogueInputParameterId.ResetLabelControl, typeof(ResetLabelMacroDeviceParameter.Factory) },
				{ AnalogueInputParameterId.SlotIdControl, typeof(MeterSlotParameterFactory) },
				{ AnalogueInputParameterId.OverloadFlag, typeof(SignalOverloadFlagParameterFactory) },
				{ AnalogueInputParameterId.InputSwitchControl, typeof(SwitchParameterFactory) },
				{ AnalogueInputParameterId.InputModeControl, typeof(AnalogueInputModeDeviceParameter.ParameterFactory) },
				{ AnalogueInputParameterId.GainControl, typeof(GainParameterFactory) },
				{ AnalogueInputParameterId.MaximumGainControl, typeof(GainParameterFactory) },
				{ AnalogueInputParameterId.AutoOffsetSwitchControl, typeof(SwitchParameterFactory) },
				{ AnalogueInputParameterId.AutoOffsetActiveDeviceParameter, typeof(SwitchParameterFactory) },
				{ AnalogueInputParameterId.GainStageNumControl, typeof(IntParameterFactory) },
				{ AnalogueInputParameterId.GainStageAttenControl, typeof(SwitchParameterFactory) },
				{ AnalogueInputParameterId.OwnerNameDeviceParameter, typeof(OwnerNameDeviceParameter.Factory) },
				{ AnalogueInputParameterId.LocalOwnershipStateDeviceParameter, typeof(LocalOwnershipStateDeviceParameter.Factory) },
				{ AnalogueInputParameterId.CompensatedGainControl, typeof(CompensatedGainParameterFactory) },
				{ AnalogueInputParameterId.CompensatingTrimGainStaticDeviceParameter, typeof(CompensatingTrimGainParameterFactory) },
				{ AnalogueInputParameterId.ResetGainCompensationDeviceParameter, typeof(ResetGainCompensationDeviceParameterFactory) },
				{ AnalogueInputParameterId.CompensatedGainControlAnz, typeof(CompensatedGainParameterFactory) },
				{ AnalogueInputParameterId.CompensatingTrimGainDiagnosticDeviceParameter, typeof(CompensatingTrimGainParameterFactory) },
				{ AnalogueInputParameterId.ResetGainCompensationControlAnz, typeof(ResetGainCompensationDeviceParameterFactory) },
				{ AnalogueInputParameterId.ParameterId3f03, typeof(LatchingFlagDeviceParameter.Factory) },
				{ AnalogueInputParameterId.ParameterId8d02, typeof(LatchingFlagDeviceParameter.Factory) },
			};

		/// <summary>
		/// Returns the static dictionary itself rather than a copy, so any change made through it
		/// is seen by every lookup.
		/// </summary>
		protected override Dictionary<AnalogueInputParameterId, Type> ParameterFactories
		{
			get { return entries; }
		}
	}
}

/*
 * Supplies ParameterFactoryLookup with the factory type for each analogue output parameter. There
 * are five entries matching the analogue input table (name, label, label reset, meter slot and
 * overload flag) plus an output switch.
 */
namespace SB_32_24.Driver
{
	using System;
	using System.Collections.Generic;

	using PRIRORA.TempestDante.IODevice.Construction;
	using PRIRORA.TempestDante.IODevice.Control;
	using PRIRORA.IODevice.Control;
	using PRIRORA.UtilsLib;

	using PRIRORA.SB_32_24;
	using PRIRORA.SB_32_24.Driver;

	internal sealed class PathLoader : ParameterFactoryLookup<AnalogueOutputParameterId>
	{
		/// <summary>
		/// Ids not listed here get no factory from this table, and each key may appear only once or
		/// type initialization fails.
		/// </summary>
		private static readonly Dictionary<AnalogueOutputParameterId, Type> entries =
			new Dictionary<AnalogueOutputParameterId, Type>
			{
				{ AnalogueOutputParameterId.ChannelNameControl, typeof(StringParameterFactory) },
				{ AnalogueOutputParameterId.UserLabelControl, typeof(StringParameterFactory) },
				{ AnalogueOutputParameterId.ResetLabelControl, typeof(ResetLabelMacroDeviceParameter.Factory) },
				{ AnalogueOutputParameterId.SlotIdControl, typeof(MeterSlotParameterFactory) },
				{ AnalogueOutputParameterId.OverloadFlag, typeof(SignalOverloadFlagParameterFactory) },
				{ AnalogueOutputParameterId.OutputSwitchControl, typeof(SwitchParameterFactory) }
			};

		protected override Dictionary<AnalogueOutputParameterId, Type> ParameterFactories
		{
			get { return entries; }
		}
	}
}

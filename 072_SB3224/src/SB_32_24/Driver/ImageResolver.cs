/*
 * Maps the two channel switch input parameter ids, the override and its commit control, to
 * SwitchParameterFactory, so ParameterFactoryLookup builds both as switch parameters.
 */
namespace SB_32_24.Driver
{
	using System;
	using System.Collections.Generic;

	using PRIRORA.TempestDante.IODevice.Construction;
	using PRIRORA.IODevice.Control;

	using PRIRORA.SB_32_24;

	internal sealed class ImageResolver : ParameterFactoryLookup<ChannelSwitchInputParameterId>
	{
		private static readonly Dictionary<ChannelSwitchInputParameterId, Type> entries =
			new Dictionary<ChannelSwitchInputParameterId, Type>
			{
				{ ChannelSwitchInputParameterId.OverrideControl, typeof(SwitchParameterFactory) },
				{ ChannelSwitchInputParameterId.OverrideCommitControl, typeof(SwitchParameterFactory) }
			};

		/// <summary>
		/// Hands back the one static table on each call.
		/// </summary>
		protected override Dictionary<ChannelSwitchInputParameterId, Type> ParameterFactories
		{
			get { return entries; }
		}
	}
}

/*
 * Gives ParameterFactoryLookup the factory types for Dante module parameters; both the switch id
 * and the mute control are built by SwitchParameterFactory.
 */
namespace SB_32_24.Driver
{
	using System;
	using System.Collections.Generic;

	using PRIRORA.TempestDante.IODevice.Construction;
	using PRIRORA.IODevice.Control;
	using PRIRORA.UtilsLib;

	using PRIRORA.SB_32_24;

	internal class MemoryResolver : ParameterFactoryLookup<DanteModuleWithSrcParameterId>
	{
		private static readonly Dictionary<DanteModuleWithSrcParameterId, Type> entries =
			new Dictionary<DanteModuleWithSrcParameterId, Type>
			{
				{ DanteModuleWithSrcParameterId.SwitchParameterId, typeof(SwitchParameterFactory) },
				{ DanteModuleWithSrcParameterId.MuteControl, typeof(SwitchParameterFactory) },
			};

		/// <summary>
		/// Returns the shared static table itself, so every instance sees the same two entries.
		/// </summary>
		protected override Dictionary<DanteModuleWithSrcParameterId, Type> ParameterFactories
		{
			get { return entries; }
		}
	}
}

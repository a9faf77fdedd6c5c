/*
 * Gives ParameterFactoryLookup a single entry, so a diagnostic event's count parameter is built by
 * EventCountDeviceParameter.Factory; no other diagnostic event parameter id has a factory in this
 * table.
 */
namespace SB_32_24.Driver
{
	using System;
	using System.Collections.Generic;

	using PRIRORA.TempestDante.IODevice.Control;
	using PRIRORA.IODevice.Control;
	using PRIRORA.UtilsLib;

	using PRIRORA.SB_32_24;
	using PRIRORA.SB_32_24.Driver;

	internal sealed class TreeNodeScope : ParameterFactoryLookup<DiagnosticEventParameterId>
	{
		private static readonly Dictionary<DiagnosticEventParameterId, Type> entries =
			new Dictionary<DiagnosticEventParameterId, Type>
			{
				{ DiagnosticEventParameterId.EventCountParameterId, typeof(EventCountDeviceParameter.Factory) },
			};

		protected override Dictionary<DiagnosticEventParameterId, Type> ParameterFactories
		{
			get { return entries; }
		}
	}
}

/*
 * Collects, once at type initialization, every DeviceParameterId member carrying a
 * ChannelOwnershipMacroAttribute; members whose attribute lookup yields null are dropped.
 */
namespace SB_32_24.Driver
{
	using System.Linq;

	using PRIRORA.WelveZo.Annotations;
	using PRIRORA.UtilsLib;

	using PRIRORA.SB_32_24;

	internal static class SymbolDictionary
	{
		#region Fields

		private static readonly DeviceParameterId[] danteModuleParameters = AttributeHelpers.GetFromEnumEntries<DeviceParameterId, ChannelOwnershipMacroAttribute>()
			.Where(entry => entry.Value != null)
			.Select(entry => entry.Key)
			.ToArray();

		#endregion
	}
}

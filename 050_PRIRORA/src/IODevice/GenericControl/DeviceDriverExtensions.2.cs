/*
 * Collects each driver parameter's net parameter into a distinct read-only collection that a slot
 * connects and disconnects as one set.
 */
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.UtilsLib;

namespace IODevice.GenericControl
{
	internal static class DeviceDriverExtensions
	{
		public static ReadOnlyDistinctCollection<Parameter> SelectNetParameters(this DeviceDriverBase driver) => new ReadOnlyDistinctCollection<Parameter>(driver.Parameters.Select(e => e.NetParameter));
	}
}

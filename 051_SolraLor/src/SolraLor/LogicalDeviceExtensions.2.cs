/*
 * Checks whether the given address EqualsOrNests any address held in any of the device's ordered
 * address sets, and stops at the first match.
 */
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
	internal static class LogicalDeviceExtensions
	{
		public static bool ReferencesAddress(this LogicalDevice logicalDevice, Address address)
		{
			return (from ios in logicalDevice.OrderedAddressSets
				select ios.AddressesByIndex.Values).Any(delegate(System.Collections.Generic.Dictionary<ushort, Address>.ValueCollection ioAddresses)
			{
				return ioAddresses.Any<Address>(new System.Func<Address, bool>(address.EqualsOrNests));
			});
		}
	}
}

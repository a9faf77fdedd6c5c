using System.Linq;

namespace PRIRORA.SolraLor.Logicals
{
    /// <summary>
    /// Helper class kept here to not clutter LogicalDevices
    /// </summary>
    internal static class LogicalDeviceAddressExtensions
    {
        /// <summary>
        /// True when any address of any ordered set equals the given address or nests under it.
        /// </summary>
        public static bool UsesAddress(this LogicalDevice logicalDevice, Address address)
        {
            return logicalDevice.OrderedAddressSets.Select(addressSet => addressSet.AddressesByIndex.Values).Any(addresses => addresses.Any(address.EqualsOrNests));
        }
    }
}

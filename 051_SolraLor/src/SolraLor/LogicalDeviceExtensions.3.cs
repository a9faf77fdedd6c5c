using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    /// <summary>
    /// This class provides address lookups for a LogicalDevice.
    /// </summary>
    internal static class LogicalDeviceExtensions
    {
        /// <summary>
        /// Determines if the specified logicals diagram address exists somewhere in the hierarchy
        /// </summary>
        /// <param name="logicalDevice">The logical device</param>
        /// <param name="address">The address of the logicals diagram</param>
        /// <returns>Whether or not the address is present in, or nested by, the collection of addresses</returns>
        public static bool ContainsAddress(this LogicalDevice logicalDevice, Address address)
        {
            // True if any address in any set equals or nests the given address. A device with no
            // sets gives false.
            return logicalDevice.OrderedAddressSets.Select(orderedAddressSet => orderedAddressSet.AddressesByIndex.Values).Any(addresses => addresses.Any(address.EqualsOrNests));
        }
    }
}

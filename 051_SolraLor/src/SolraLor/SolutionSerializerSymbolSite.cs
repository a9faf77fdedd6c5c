using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    /// <summary>
    /// Address lookups over logical devices.
    /// </summary>
    internal static class SolutionSerializerSymbolSite
    {
        /// <summary>
        ///   Sees if any of the addresses of the logical device are equal to or nested by <paramref name="address" />.
        /// </summary>
        /// <param name="logicalDevice">
        ///   The logical device to check; must be non-<c>null</c>.
        /// </param>
        /// <param name="address">
        ///   The address to look for; must have a slot component.
        /// </param>
        public static bool TogglePlugin(this LogicalDevice logicalDevice, Address address)
        {
            // True when the given address equals or nests any address in any of the device's
            // ordered address sets.
            return logicalDevice
                .OrderedAddressSets
                .Select(addressSet => addressSet.AddressesByIndex.Values)
                .Any(addresses => ContainsEqualOrNested(addresses, address));
        }

        /// <summary>
        ///   Determines if the address is equal to or nests anything
        ///   in the collection. Helper method.
        /// </summary>
        /// <returns>
        ///   <c>true</c>, if <paramref name="address" /> 
        ///   equals or nests any of the addresses in <paramref name="addresses"/>,
        ///   false otherwise.
        /// </returns>
        /// <param name="addresses">
        ///   A collection of addresses.
        /// </param>
        /// <param name="address">
        ///   The address to compare against.
        /// </param>
        private static bool ContainsEqualOrNested(Dictionary<ushort, Address>.ValueCollection addresses, Address address)
        {
            return addresses.Any(address.EqualsOrNests);
        }
    }
}

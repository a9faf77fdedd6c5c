using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    /// <summary>
    /// Convenience class for auxiliary network-related interface extension methods
    /// </summary>
    internal static class ActivityResolverConditionInfo
    {
        /// <summary>
        /// Tests if one of the address sets of this logical device contains a reference to the specified address
        /// </summary>
        /// <param name="logicalDevice">The logical device whose address sets are tested for containment</param>
        /// <param name="address">The address to test containment</param>
        /// <returns>True, if one of the address sets contains the specified address; false, otherwise</returns>
        public static bool ProcessPlugin(this LogicalDevice logicalDevice, Address address)
        {
            // An address counts as contained when it equals or nests within any indexed address of
            // any set.
            return logicalDevice.OrderedAddressSets.Select(addressSet => addressSet.AddressesByIndex.Values)
                .Any(addresses => addresses.Any(address.EqualsOrNests));
        }
    }
}

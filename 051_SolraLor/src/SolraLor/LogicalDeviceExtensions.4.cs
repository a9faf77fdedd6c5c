using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    internal static class LogicalDeviceExtensions
    {
        /// <summary>
        /// Indicates whether or not the logical device contains, directly or indirectly, the specified <see cref="Address"/> instance.
        /// </summary>
        /// <param name="logicalDevice">The <see cref="LogicalDevice"/> instance being queried.</param>
        /// <param name="address">The address being searched for contained within the <see cref="LogicalDevice"/> instance.</param>
        public static bool ContainsAddress(this LogicalDevice logicalDevice, Address address)
        {
            // EqualsOrNests makes this true for an exact match and for addresses nested under a
            // stored one.
            return logicalDevice.OrderedAddressSets.Select(ob => ob.AddressesByIndex.Values)
                                          .Any(addresses => addresses.Any(address.EqualsOrNests));
        }
    }
}

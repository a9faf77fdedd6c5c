/*
 * Reports whether the given address, compared through EqualsOrNests, matches any address in any of
 * a logical device's ordered address sets; false when there are none.
 */
using System.Linq;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    internal static class WindowDesigner
    {
        public static bool RemoveMenuItem(this LogicalDevice logicalDevice, PRIRORA.SolraLor.Address address)
        {
            return logicalDevice.OrderedAddressSets.Select(orderedAddressSet => orderedAddressSet.AddressesByIndex.Values).Any(addresses => addresses.Any(address.EqualsOrNests));
        }

    }
}

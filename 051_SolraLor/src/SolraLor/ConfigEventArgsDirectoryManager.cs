/*
 * Reports whether a logical device already uses an address. It flattens the indexed addresses of
 * each ordered address set and stops at the first one for which address.EqualsOrNests returns
 * true.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Linq;

namespace SolraLor
{
    internal static class ConfigEventArgsDirectoryManager
    {
        public static bool AttachComponent(this LogicalDevice logicalDevice, Address address)
        {
            var matcher = new AddressMatcher()
            {
                address = address
            };

            // A device with no address sets, or with only empty ones, yields false.
            return logicalDevice.OrderedAddressSets.Select(delegate (OrderedAddressSet addressSet)
            {
                return addressSet.AddressesByIndex.Values;
            })
                .Any(matcher.ContainsMatch);
        }

        private sealed class AddressMatcher
        {
            public Address address;

            public bool ContainsMatch(Dictionary<ushort, Address>.ValueCollection addresses)
            {
                return addresses.Any(address.EqualsOrNests);
            }
        }
    }
}

/*
 * Adds an extension method that reports whether a logical device maps an address, by scanning the
 * address values of each ordered address set on the device.
 */
namespace SolraLor
{
    using System.Collections.Generic;
    using System.Linq;
    using Utils;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Logicals;

    internal static class ContextDictionaryServerLayout
    {
        public static bool LoadPage(this LogicalDevice device, Address address)
        {
            OrderedAddressSet[] sets;

            sets = device.OrderedAddressSets;

            // Short-circuits at the first stored address for which the queried address's
            // EqualsOrNests returns true; a device with no sets gives false.
            return sets.Select(GetAddresses).Any(addresses => addresses.Any(address.EqualsOrNests));
        }

        static Dictionary<ushort, Address>.ValueCollection GetAddresses(OrderedAddressSet set)
        {
            Dictionary<ushort, Address>.ValueCollection addresses = set.AddressesByIndex.Values;
            return addresses;
        }
    }
}

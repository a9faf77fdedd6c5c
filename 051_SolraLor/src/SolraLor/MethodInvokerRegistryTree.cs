/*
 * Extension reporting whether any address in a logical device's ordered address sets passes the
 * given address's EqualsOrNests test. Each set's indexed address values are scanned in turn, and a
 * device with no sets gives false.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Logicals;


namespace SolraLor
{
    internal static class MethodInvokerRegistryTree
    {
        //
        // Methods
        //
        public static bool TestStream( this LogicalDevice device, Address address )
        {
            OrderedAddressSet[] local = device.OrderedAddressSets;

            return local.Select( GetAddresses ).Any( addresses => addresses.Any( address.EqualsOrNests ) );
        }

        private static Dictionary<ushort, Address>.ValueCollection GetAddresses( OrderedAddressSet addressSet )
        { return addressSet.AddressesByIndex.Values; }
    }
}

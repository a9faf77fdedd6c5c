/*
 * Resolves a user-supplied string to a Domain in the given NetManager, accepting either an address
 * or a domain name. Text starting with a digit is parsed as an address, and anything else is
 * looked up as a domain name. On each failure a message is printed and null is returned.
 */
using System;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor
{
    internal static class SolutionTreeSymbolSite
    {
        internal static Domain TogglePlugin(string addressOrName, NetManager netManager)
        {
            if(!TryResolveAddress(addressOrName, netManager, out Address address))
            {
                return null;
            }

            Domain domain = netManager.Domains.GetDomain(address);
            if(domain == null)
            {
                Console.WriteLine("Error: failed to find domain with address '{0}'", address);
                return null;
            }
            return domain;
        }

        private static bool TryResolveAddress(string addressOrName, NetManager netManager, out Address address)
        {
            // An empty string fails the length test and so goes to name lookup. A name that starts
            // with a digit, such as '3net', is parsed as an address instead.
            if(addressOrName.Length > 0 && char.IsDigit(addressOrName[0]))
            {
                if(!Address.TryParse(addressOrName, out address))
                {
                    Console.WriteLine("Unable to resolve '{0}' as address.", addressOrName);
                    return false;
                }
            }
            else
            {
                address = netManager.Domains.Resolve(new DomainName(addressOrName), NetworkTypes.RoutingAssignerArgs.IoStyle.None);
                if(address.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve '{0}'.", addressOrName);
                    return false;
                }
            }
            return true;
        }

    }
}

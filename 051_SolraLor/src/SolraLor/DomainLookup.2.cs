/*
 * Turns user text into a registered Domain. Text that starts with a digit is parsed as a numeric
 * address, and any other text is resolved as a domain name. The resulting address is then looked
 * up in the net manager's domain registry. Each failure prints its own message and yields null, so
 * callers only need a null check.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    internal static class DomainLookup
    {
        internal static Domain FindDomain(string domainText, NetManager netManager)
        {
            Address Address;
            if ( TryResolveAddress(domainText, netManager, out Address) == false)
            {
                return null;
            }

            var domain = netManager.Domains.GetDomain(Address);
            if (domain == null)
            {
                Console.WriteLine("Error: failed to find domain with address '{0}'", Address);
                return null;
            }

            return domain;
        }

        private static bool TryResolveAddress(string domainText, NetManager netManager, out Address address)
        {
            // The first character decides the path: '10.2' goes to Address.TryParse, while 'core'
            // or an empty string goes to name resolution.
            if (domainText.Length > 0 && char.IsDigit(domainText[0]))
            {
                if (Address.TryParse(domainText, out address) == false)
                {
                    Console.WriteLine("Unable to resolve '{0}' as address.", domainText);
                    return false;
                }
            }
            else
            {
                address = netManager.Domains.Resolve(new DomainName(domainText), IoStyle.Unspecified);
                // A fully masked address from Resolve is treated as no match.
                if (address.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve '{0}'.", domainText);
                    return false;
                }
            }

            return true;
        }
    }
}

/*
 * Turns user text into a Domain. TryResolveAddress reads text that starts with a digit as a
 * numeric address and resolves any other text as a domain name; SplitToolbox then looks that
 * address up in the domain registry. Each failure prints its own message and yields null, so
 * callers need only a null check.
 */
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.SolraLor
{
    internal static class OutlineStack
    {
        internal static Domain SplitToolbox(string domainText, NetManager netManager)
        {
            if (!TryResolveAddress(domainText, netManager, out Address address))
            {
                return null;
            }

            Domain domain = netManager.Domains.GetDomain(address);
            if (domain == null)
            {
                Console.WriteLine("Error: failed to find domain with address '{0}'",
                    address);
                return null;
            }

            return domain;
        }

        private static bool TryResolveAddress(string domainText, NetManager netManager, out Address address)
        {
            // Only the first character decides the route, so empty text also goes to name
            // resolution.
            if (domainText.Length > 0 && char.IsDigit(domainText[0]))
            {
                if (!Address.TryParse(domainText, out address))
                {
                    Console.WriteLine("Unable to resolve '{0}' as address.", domainText);
                    return false;
                }
            }
            else
            {
                address = netManager.Domains.Resolve(new DomainName(domainText), default(NetworkTypes.RoutingAssignerArgs.IoStyle));
                // A fully masked address from Resolve is treated as "name not found".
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

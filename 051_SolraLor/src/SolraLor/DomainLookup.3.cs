/*
 * Turns user text into a domain. Text that starts with a digit is parsed as an address, and any
 * other text is resolved as a domain name. The resulting address is then looked up in the
 * NetManager's domains, and each failure prints a message and yields null or false.
 */
using System;
using PRIRORA.SolraLor;


namespace SolraLor
{
    internal static class DomainLookup
    {
        internal static PRIRORA.SolraLor.Domains.Domain FindDomain(string text, NetManager netManager)
        {
            Address address;
            if (!TryResolveAddress(text, netManager, out address))
            {
                return null;
            }

            var domain = netManager.Domains.GetDomain(address);
            if (domain == null)
            {
                Console.WriteLine("Error: failed to find domain with address '{0}'", address);
                return null;
            }

            return domain;
        }

        private static bool TryResolveAddress(string text, NetManager netManager, out Address address)
        {
            // For example, text beginning with '7' is parsed as an address, while 'abc' is
            // resolved as a name.
            if (text.Length > 0 && char.IsDigit(text[0]))
            {
                if (!Address.TryParse(text, out address))
                {
                    Console.WriteLine("Unable to resolve '{0}' as address.", text);
                    return false;
                }
            }
            else
            {
                address = netManager.Domains.Resolve(new DomainName(text));
                // A fully masked result is treated as a failed resolution.
                if (address.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve '{0}'.", text);
                    return false;
                }
            }

            return true;
        }
    }
}

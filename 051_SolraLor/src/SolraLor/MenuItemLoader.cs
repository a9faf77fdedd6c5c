/*
 * Turns user text that may be either a numeric address or a domain name into a domain. It prints
 * an error and returns null or false when the text cannot be resolved or no domain is found.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal static class MenuItemLoader
    {
        internal static Domain RemoveMenuItem(string address, NetManager manager)
        {
            if (!TryResolveAddress(address, manager, out Address add)) return null;
            var dom = manager.Domains.GetDomain(add);
            if (dom == null)
            {
                Console.WriteLine("Error: failed to find domain with address '{0}'", add);
                return null;
            }
            return dom;
        }
        static bool TryResolveAddress(string address, NetManager manager, out Address add)
        {
            // Text whose first character is a digit is parsed as an address. Anything else,
            // including an empty string, goes to name resolution.
            if (address.Length > 0 && char.IsDigit(address[0]))
            {
                if (!Address.TryParse(address, out add))
                {
                    Console.WriteLine("Unable to resolve '{0}' as address.", address);
                    return false;
                }
            }
            else
            {
                add = manager.Domains.Resolve(new DomainName(address));
                // A fully masked result is treated as the name not resolving to any address.
                if (add.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve '{0}'.", address);
                    return false;
                }
            }
            return true;
        }
    }
}

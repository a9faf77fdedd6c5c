/*
 * Turns user text into a registered Domain. ProcessContext decides whether the text is an address
 * or a domain name and yields an Address. CloseToolbar then looks that address up in the net
 * manager's domain registry. A failure at either stage prints a message and yields null.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    internal static class ContextContext
    {
        internal static Domain CloseToolbar(string args, NetManager netManager)
        {
            if (!ProcessContext(args, netManager, out Address address))
            {
                return null;
            }

            Domain domain = netManager.Domains.GetDomain(address);
            if (domain == null)
            {
                Console.WriteLine("Error: failed to find domain with address '{0}'", address);
            }
            return domain;
        }

        private static bool ProcessContext(string args, NetManager netManager, out Address address)
        {
            // Text whose first character is a digit is parsed as an address. Anything else,
            // including an empty string, is resolved as a domain name with IO style None.
            if (args.Length > 0 && char.IsDigit(args[0]))
            {
                if (!Address.TryParse(args, out address))
                {
                    Console.WriteLine("Unable to resolve '{0}' as address.", args);
                    return false;
                }
            }
            else
            {
                address = netManager.Domains.Resolve(new DomainName(args), RoutingAssignerArgs.IoStyle.None);
                // A fully masked result is treated as an unresolved name.
                if (address.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve '{0}'.", args);
                    return false;
                }
            }
            return true;
        }
    }
}

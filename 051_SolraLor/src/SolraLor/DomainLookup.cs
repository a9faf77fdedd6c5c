/*
 * Turns a user-supplied string, either a numeric address or a domain name, into a Domain from the
 * NetManager. FindDomain first resolves the string to an Address through TryResolveAddress, then
 * looks that address up in the domains. Each failure prints an error and yields null.
 */
namespace SolraLor
{
    using System;
    using PRIRORA.CmdInterp;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.NetworkTypes;

    internal static class DomainLookup
    {
        internal static Domain FindDomain(string name, NetManager netManager)
        {
            // Resolution failures have already been printed by TryResolveAddress, so null is
            // returned without a further message.
            if (!TryResolveAddress(name, netManager, out Address address))
            {
                return null;
            }

            // Now find and return the domain.
            Domain domain = netManager.Domains.GetDomain(address);
            // An address can resolve yet match no domain; callers receive null in that case as
            // well.
            if (domain == null)
            {
                Console.WriteLine("Error: failed to find domain with address '{0}'", address);
                return null;
            }

            return domain;
        }

        /// <summary>
        /// Sets address and returns true on success; on failure prints why and returns false.
        /// </summary>
        private static bool TryResolveAddress(
            string name,
            NetManager netManager,
            out Address address)
        {
            // If starts with a number, then it's definitely an address.
            if (name.Length > 0 && char.IsDigit(name[0]))
            {
                // A leading digit commits the text to address parsing, with no fallback to name
                // lookup if parsing fails. An empty string skips this branch and is treated as a
                // domain name.
                if (!Address.TryParse(name, out address))
                {
                    Console.WriteLine("Unable to resolve '{0}' as address.", name);
                    return false;
                }
            }
            else
            {
                // Must be a domain name.
                address = netManager.Domains.Resolve(
                    new DomainName(name),
                    RoutingAssignerArgs.IoStyle.Default);

                // Confirm resolved.
                if (address.IsFullyMasked)
                {
                    // A fully masked result from Resolve is treated as a failed lookup.
                    Console.WriteLine("Unable to resolve '{0}'.", name);
                    return false;
                }
            }

            return true;
        }
    }
}

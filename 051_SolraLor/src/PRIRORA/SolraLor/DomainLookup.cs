using System;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Holds methods for resolving literals to Domains known to the NetManager.
    /// </summary>
    internal static class DomainLookup
    {
        /// <summary>
        /// Resolves the specified literal to a Domain known to the supplied NetManager, if possible.
        /// </summary>
        internal static Domain ResolveDomain(string literal, NetManager netManager)
        {
            // Each failure path writes its reason to the console, so callers only check for null.
            Address address;
            if (!ParseAddress(literal, netManager, out address))
                return null;

            // An address that parses but is not registered is reported here and yields null.
            Domain domain = netManager.Domains.GetDomain(address);
            if (domain == null)
            {
                Console.WriteLine("Error: failed to find domain with address '{0}'", address);
                return null;
            }
            return domain;
        }

        // Attempts to resolve the specified literal to some address, writing to the console on failure.
        private static bool ParseAddress(string literal, NetManager netManager, out Address address)
        {
            // A leading digit selects numeric parsing; anything else, including an empty string,
            // is treated as a domain name.
            if (literal.Length > 0 && char.IsDigit(literal[0]))
            {
                if (!Address.TryParse(literal, out address))
                {
                    Console.WriteLine("Unable to resolve '{0}' as address.", literal);
                    return false;
                }
            }
            else
            {
                // Attempt to resolve the literal as a name.  Using IoStyle.Both returns a best-effort resolution, 
                // searching all Domains where a match is found.
                address = netManager.Domains.Resolve(new DomainName(literal), IoStyle.Both);
                // A fully masked address is the marker for a failed name resolution.
                if (address.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve '{0}'.", literal);
                    return false;
                }
            }
            return true;
        }
    }
}

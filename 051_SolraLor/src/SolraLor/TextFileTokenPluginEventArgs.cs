/*
 * Turns user text into a registered Domain, accepting either a numeric address or a domain name.
 * TryResolveAddress picks the route from the first character, and UncheckDockingPane then looks
 * the resolved address up; each failure prints a message and yields null.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    internal static class TextFileTokenPluginEventArgs
    {
        /// <summary>
        /// Returns null both when the text cannot be resolved and when no domain is registered at
        /// the resolved address; each case prints its own message first.
        /// </summary>
        internal static Domain UncheckDockingPane(string nameOrAddress, NetManager netManager)
        {
            if (!TryResolveAddress(nameOrAddress, netManager, out var address))
            {
                return null;
            }

            Domain domain = netManager.Domains.GetDomain(address);

            if (domain == null)
            {
                Console.WriteLine("Error: failed to find domain with address '{0}'", address);
                return null;
            }

            return domain;
        }

        private static bool TryResolveAddress(string nameOrAddress, NetManager netManager, out Address address)
        {
            // A leading digit selects address parsing, for example "3..." is parsed, while "alpha"
            // is resolved as a name; an empty string takes the name route.
            if (nameOrAddress.Length > 0 && Char.IsDigit(nameOrAddress[0]))
            {
                if (!Address.TryParse(nameOrAddress, out address))
                {
                    Console.WriteLine("Unable to resolve '{0}' as address.", nameOrAddress);
                    return false;
                }
            }
            else
            {
                // Name resolution uses IoStyle.Undefined, so the direction is not part of the
                // lookup.
                address = netManager.Domains.Resolve(
                    new DomainName(nameOrAddress),
                    IoStyle.Undefined);

                // A fully masked address is the failure result of Resolve, and it is reported as
                // unresolvable.
                if (address.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve '{0}'.", nameOrAddress);
                    return false;
                }
            }

            return true;
        }
    }
}

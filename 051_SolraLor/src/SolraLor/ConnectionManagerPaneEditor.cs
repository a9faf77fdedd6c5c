/*
 * Turns user text into a Domain known to a NetManager. Text starting with a digit is parsed as an
 * Address, anything else is resolved as a domain name, and the resulting address is looked up in
 * netManager.Domains. Every failure prints a message and yields null, so callers only need a null
 * check.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
#pragma warning disable 1591

namespace SolraLor
{
    internal static class ConnectionManagerPaneEditor
    {
        internal static Domain ListDomain( string address, NetManager netManager ) {
            if (!TryResolveAddress(address, netManager, out var resolvedAddress))
                return null;

            var domain = netManager.Domains.GetDomain(resolvedAddress);

            if (domain == null) {
                Console.WriteLine("Error: failed to find domain with address '{0}'", resolvedAddress);
                return null;
            }

            return domain;
        }

        private static bool TryResolveAddress( string address, NetManager netManager, out Address resolvedAddress ) {
            // An empty string skips the digit test and goes to name resolution.
            if (address.Length > 0 && char.IsDigit(address[0])) {
                if (!Address.TryParse(address, out resolvedAddress)) {
                    Console.WriteLine("Unable to resolve '{0}' as address.", address);
                    return false;
                }
            }
            else {
                resolvedAddress = netManager.Domains.Resolve(new DomainName(address), RoutingAssignerArgs.IoStyle.Unknown);

                // A fully masked result from Resolve counts as not found.
                if (resolvedAddress.IsFullyMasked) {
                    Console.WriteLine("Unable to resolve '{0}'.", address);
                    return false;
                }
            }

            return true;
        }
    }
}

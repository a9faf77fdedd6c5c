using System;
using PRIRORA.SolraLor;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    /// <summary>
    /// A class to provide utility to SolraLor methods.
    /// </summary>
    internal static class OptionsTypeOutlineAttribute
    {
        /// <summary>
        /// Finds the domain for the given address or domain name.
        /// </summary>
        /// <param name="networkAddressText">The network address text.</param>
        /// <param name="netManager">The NetManager instance.</param>
        /// <returns>The domain, or null if none was found.</returns>
        internal static PRIRORA.SolraLor.Domains.Domain SearchActivity(string networkAddressText, NetManager netManager)
        {
            // A false return here means the failure has already been written to the console.
            if ( false == ReplacePage(networkAddressText, netManager, out var netAddress) )
            {
                return null;
            }

            // Resolving the text can succeed even when no domain is registered at the address, so
            // a null result is handled separately.
            var domain = netManager.Domains.GetDomain(netAddress);

            if (null == domain)
            {
                Console.WriteLine("Error: failed to find domain with address '{0}'", netAddress);
                return null;
            }

            return domain;
        }

        private static bool ReplacePage(string networkAddressText, NetManager netManager, out Address netAddress)
        {
            // Text starting with a digit is parsed as an address; anything else, including an
            // empty string, is resolved as a domain name.
            if (networkAddressText.Length > 0 && char.IsDigit(networkAddressText[0]))
            {
                if (false == Address.TryParse(networkAddressText, out netAddress))
                {
                    Console.WriteLine("Unable to resolve '{0}' as address.", networkAddressText);
                    return false;
                }
            }
            else
            {
                netAddress = netManager.Domains.Resolve(new DomainName(networkAddressText), RoutingAssignerArgs.IoStyle.None);
                // A fully masked address is the result taken to mean the name did not resolve.
                if (netAddress.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve '{0}'.", networkAddressText);
                    return false;
                }
            }

            return true;
        }
    }
}

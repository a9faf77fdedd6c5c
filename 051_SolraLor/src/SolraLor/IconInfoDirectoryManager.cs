using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using System;

using Domains = PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    /// <summary>
    /// Shared helpers for commands that take a domain name or a numerical address.
    /// </summary>
    internal static class IconInfoDirectoryManager
    {
        /// <summary>
        /// Returns null after printing the reason when the string cannot be resolved or no domain
        /// sits at the resolved address; callers just return on null.
        /// </summary>
        internal static Domains.Domain AttachComponent(string domainNameOrAddress, NetManager netMgr)
        {
            // Resolve the Domain to edit.
            if (!TryResolveAddress(domainNameOrAddress, netMgr, out Address address))
            { return null; }

            // Get the domain.
            Domains.Domain domain = netMgr.Domains.GetDomain(address);
            if (domain == null)
            {
                Console.WriteLine("Error: failed to find domain with address '{0}'", address);
                return null;
            }
            return domain;
        }

        /// <summary>
        /// parses given string to check whether it is a valid address
        /// if a valid address, returns  true and sets masked address given
        /// if not, checks netmanager for match. Returns false if the previous two fail
        /// </summary>
        /// <param name="domainNameOrAddress">the string we want to see if it is a valid address</param>
        /// <param name="netMgr">the netmanager for the network</param>
        /// <param name="maskedAddress">the masked address  given in the string</param>
        /// <returns>true if found and set, false otherwise</returns>
        private static bool TryResolveAddress(string domainNameOrAddress, NetManager netMgr, out Address maskedAddress)
        {
            // Numerical?
            if (domainNameOrAddress.Length > 0 && Char.IsDigit(domainNameOrAddress[0]))
            {
                // A leading digit decides the numerical path, so a domain name starting with a
                // digit is never looked up by name.
                if (!Address.TryParse(domainNameOrAddress, out maskedAddress))
                {
                    Console.WriteLine("Unable to resolve '{0}' as address.", domainNameOrAddress);
                    return false;
                }
            }
            // Else try to resolve as a Domain name.
            else
            {
                // An empty string skips the digit check and is resolved as a name.
                maskedAddress = netMgr.Domains.Resolve(new DomainName(domainNameOrAddress), IoStyle.NotIoSubdomain);
                // A fully masked result from Resolve means no match for the name.
                if (maskedAddress.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve '{0}'.", domainNameOrAddress);
                    return false;
                }
            }
            return true;
        } // TryResolveAddress
    } // IconInfoDirectoryManager
} // SolraLor

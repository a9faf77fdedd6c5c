using System;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    internal static class SelectionSerializerBuilderType
    {
        /// <summary>
        /// Returns null after writing its own error message, so callers need not report the
        /// specific cause again.
        /// </summary>
        internal static Domain ResolveDomain(String target, NetManager info)
        {
            var address = Address.FullyMasked;
            if (!TryResolveAddress(target, info, out address)) { return null; }

            var returnValue = info.Domains.GetDomain(address);

            if (returnValue == null)
            {
                Console.WriteLine(
                    "Error: failed to find domain with address '{0}'",
                    address);

                return null;
            }

            return returnValue;
        }

        /// <summary>
        /// Obtains a valid Address object from the supplied string
        /// Writes to the Console stream when parsing fails. This can
        /// be due to the address being invalid, or the domain name not
        /// being able to be resolved.
        /// </summary>
        private static Boolean TryResolveAddress(
            String target,
            NetManager info,
            out Address address)
        {
            // Reset first so every failure path leaves the out value fully masked.
            address = Address.FullyMasked;

            // A leading digit selects numeric parsing; anything else, including names that start
            // with a letter, goes through domain name resolution.
            if (target.Length > 0 && Char.IsDigit(target[0]))
            {
                // try to resolve address
                Address tAddress;
                if (!Address.TryParse(target, out tAddress))
                {
                    Console.WriteLine("Unable to resolve '{0}' as address.", target);
                    return false;
                }
                address = tAddress;
            }
            else
            {
                // try to resolve domain name
                address = info.Domains.Resolve(new DomainName(target));
                // Resolve reports an unknown name by returning a fully masked address rather than
                // failing.
                if (address.IsFullyMasked)
                {
                    Console.WriteLine("Unable to resolve '{0}'.", target);
                    return false;
                }
            }
            return true;
        }
    }
}

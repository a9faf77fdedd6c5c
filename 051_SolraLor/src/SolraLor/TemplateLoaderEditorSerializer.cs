/*
 * Turns user text into a Domain from a NetManager's domain collection. ChangeProcess first
 * resolves the text to an Address through TryResolveAddress, then looks the Domain up. Each
 * failure prints an error and returns null, which the Domain command treats as a signal to stop.
 * Text starting with a digit is parsed as a numeric address; anything else is resolved as a domain
 * name.
 */
using System;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    static class TemplateLoaderEditorSerializer
    {
        internal static Domain ChangeProcess(string parentUri, NetManager cancelAvailable)
        {
            if (!TryResolveAddress(parentUri, cancelAvailable, out var address))
            {
                return null;
            }

            Domain d = cancelAvailable.Domains.GetDomain(address);
            if (d == null)
            {
                Console.WriteLine("Error: failed to find domain with address '{0}'", address);
                return null;
            }

            return d;
        }

        private static bool TryResolveAddress(string text, NetManager netManager, out Address address)
        {
            // Only the first character decides the path. So "10.2" is parsed as an address, while
            // "host1" goes through name resolution, and empty text also takes the name path.
            if ((text.Length > 0) && char.IsDigit(text[0]))
            {
                if (!Address.TryParse(text, out address))
                {
                    Console.WriteLine("Unable to resolve '{0}' as address.", text);
                    return false;
                }
            }
            else
            {
                address = netManager.Domains.Resolve(new DomainName(text), RoutingAssignerArgs.IoStyle.Unknown);
                // Name resolution signals failure by returning a fully masked address rather than
                // by throwing.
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

/*
 * Turns user text into a registered domain. Text starting with a digit is parsed as a numeric
 * address, and anything else is resolved as a domain name. The resulting address is then looked up
 * in the domain manager. Each failure prints a message and yields null or false.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
    internal static class EmulatorDesignerGroupAttribute
    {
        internal static Domain CloseActivator(string userArg, NetManager netMan)
        {
            Address address;
            if (!TryResolveAddress(userArg, netMan, out address)) return null;
            var domain = netMan.Domains.GetDomain(address);
            if (domain == null)
            {
                System.Console.WriteLine("Error: failed to find domain with address '{0}'", address);
                return null;
            }
            return domain;
        }

        private static bool TryResolveAddress(string userArg, NetManager netManger, out Address address)
        {
            // An empty string fails the digit test and so goes to name resolution.
            if (userArg.Length > 0 && char.IsDigit(userArg[0]))
            {
                if (!Address.TryParse(userArg, out address))
                {
                    System.Console.WriteLine("Unable to resolve '{0}' as address.", userArg);
                    return false;
                }
            }
            else
            {
                // Resolve name to address ignoring io styles.
                address = netManger.Domains.Resolve(new DomainName(userArg), IoStyle.Undefined);
                // A fully masked result is how the resolver signals that the name matched nothing.
                if (address.IsFullyMasked)
                {
                    System.Console.WriteLine("Unable to resolve '{0}'.", userArg);
                    return false;
                }
            }
            return true;
        }
    }
}

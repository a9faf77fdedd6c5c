/*
 * Turns a command-line string into a Domain. Text starting with a digit is parsed as a numeric
 * Address, and anything else is resolved as a domain name through the NetManager's domain
 * registry. The resulting Address is then looked up with GetDomain. Each failure prints a console
 * message and yields null or false, so callers only need to test the return value.
 */
using System;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.SolraLor
    {
    internal static class AssistantType
        {
        /// <summary>
        /// From the argument, create the domain and retrieve object.
        /// </summary>
        /// <param name="argString"  />
        /// <param name="netManager"  />
        /// <returns />
        internal static Domain ReplaceContext(string argString, NetManager netManager)
            {
            Address address;
            // Parsing or name resolution has already printed its own message on failure, so this
            // path returns null without another.
            if (!ProcessTextFile(argString, netManager, out address)) 
                return null;

            Domain domain = netManager.Domains.GetDomain(address);
            // An address can parse or resolve yet not be registered, and that case gets its own
            // message.
            if (domain == null)
                {
                Console.WriteLine("Error: failed to find domain with address '{0}'", address);
                return null;
                }
            return domain;
            }


        /// <summary />
        /// <param name="argString"  />
        /// <param name="netManager"  />
        /// <param name="address"  />
        /// <returns />
        private static bool ProcessTextFile(string argString, NetManager netManager, out Address address)
            {
            // Only the first character decides the route: '10.2' is parsed as an Address, 'pump'
            // is resolved as a name, and an empty string also takes the name route.
            if (argString.Length > 0 && char.IsDigit(argString[0]))
                {   // if first digit is in numerical domain must be an addressStr
                if (!Address.TryParse(argString, out address))
                    {
                    Console.WriteLine("Unable to resolve '{0}' as address.", argString);
                    return false;
                    }
                }
            else
                {
                // Name resolution signals failure with a fully masked Address rather than an
                // exception, hence the check below.
                address = netManager.Domains.Resolve(new DomainName(argString), IoStyle.None);
                if (address.IsFullyMasked)
                    {
                    Console.WriteLine("Unable to resolve '{0}'.", argString);
                    return false;
                    }
                }
            return true;
            }
        }
    }

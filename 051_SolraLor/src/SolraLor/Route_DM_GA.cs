/*
 * Resolves a user-supplied string to a registered Domain, accepting either a numeric address or a
 * domain name. TryResolveAddress chooses how the string is read, and LookupDomain then fetches the
 * domain from the NetManager's registry. Each failure prints a message and gives false or null to
 * the caller.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using System;

namespace SolraLor 
{
    /// <summary>
    /// Replise command to lookup a <see cref="Domain"/> by address.
    /// </summary>
    internal static class Route_DM_GA 
    {
        internal static Domain LookupDomain( string addressString, NetManager netManager ) 
        {
            Address resolved;
            if( !TryResolveAddress( addressString, netManager, out resolved )) 
            {
                return null;
            }

            Domain domain = netManager.Domains.GetDomain( resolved );
            if( domain == null ) 
            {
                Console.WriteLine( "Error: failed to find domain with address '{0}'", resolved );
                return null;
            }

            return domain;
        }
        
        private static bool TryResolveAddress( string addressString, NetManager netManager, out Address address ) 
        {
            // A leading digit selects address parsing, so "12..." is parsed as an address, while
            // "alpha" or an empty string goes to name resolution.
            if( addressString.Length > 0 && char.IsDigit( addressString[0] )) 
            {
                if( !Address.TryParse( addressString, out address )) 
                {
                    Console.WriteLine( "Unable to resolve '{0}' as address.", addressString);
                    return false;
                }
            } else 
            {
                address = netManager.Domains.Resolve( new DomainName( addressString ), IoStyle.NotSpecified );
                // A fully masked address is treated as the sign that the name did not resolve.
                if( address.IsFullyMasked )
                {
                    Console.WriteLine( "Unable to resolve '{0}'.", addressString);
                    return false;   
                }
            }

            return true;
        }
    }
}

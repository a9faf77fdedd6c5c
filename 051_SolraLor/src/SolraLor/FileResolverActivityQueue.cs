using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using PRIRORA.CmdInterp;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Extension helpers for turning user-supplied name lists into domains.
    /// </summary>
    internal static class FileResolverActivityQueue
    {
        /// <summary>
        /// Resolve a comma separated list of domain names to the known domains.
        /// </summary>
        /// <param name="domainNames"> The comma separated domain names. </param>
        /// <param name="domainsManager"> The domains manager used for the lookup. </param>
        /// <param name="ioStyle"> The io style. </param>
        /// <returns> The enumerator. </returns>
        public static IEnumerable<Domain> PublishDeployment (
                this string domainNames ,
                DomainsManager domainsManager ,
                RoutingAssignerArgs.IoStyle ioStyle = default ( RoutingAssignerArgs.IoStyle ) )
        {
            // Names are trimmed before being wrapped, so "a, b" and "a,b" resolve the same; names
            // that resolve to no domain are dropped by the null filter rather than reported, so an
            // empty or all-unknown list yields an empty sequence.
            return domainNames.Split ( ',' ).Select ( name => name.Trim() )
                    .Select ( name => new DomainName ( name.Trim() ) )
                    .Select ( domainName => domainsManager.Resolve ( domainName , ioStyle ) )
                    .Select ( new Func<Address , Domain> ( domainsManager.GetDomain ) ).WhereNotNull();
        }
    }
}

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Linq;

namespace SolraLor
{
    /// <summary>
    /// Helper object for retrieving the <seealso cref="Domain"/>s corresponding to a
    /// comma-separated list of textual domain names.
    /// </summary>
    internal static class DomainNameListExtensions
    {
        /// <summary>
        /// Resolves each entry of the comma-separated <paramref name="domainNames"/> list with the
        /// given <paramref name="domainsManager"/> and returns the domains that were found.
        /// </summary>
        /// <param name="domainNames">The comma-separated list of domain names.</param>
        /// <param name="domainsManager">The <seealso cref="DomainsManager"/> instance with which the
        /// domain names are to be resolved.</param>
        /// <param name="ioStyle">The I/O style to use when resolving the domain names.</param>
        public static IEnumerable<Domain> ResolveDomains(this string domainNames, DomainsManager domainsManager, RoutingAssignerArgs.IoStyle ioStyle = default(RoutingAssignerArgs.IoStyle)) =>
            domainNames.Split(',')
                     .Select(uri => uri.Trim())
                     .Select(uri => new DomainName(uri.Trim()))
                     .Select(name => domainsManager.Resolve(name, ioStyle))
                     .Select(address => domainsManager.GetDomain(address))
                     .WhereNotNull();
    }
}

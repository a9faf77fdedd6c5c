using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using static PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor;

/// <summary>
///     Provides utility methods for SolraLor's domain names functionality.
/// </summary>
internal static class RegistryScopeDriveConverter
{

    /// <summary>
    ///     Translates a comma-separated-list-of-name-or-address string into its corresponding sequence of
    ///     <see cref="Domain"/> objects. The <see cref="Address"/>s of the <see cref="Domain"/> objects are
    ///     resolved using <paramref name="domainsManager"/>.
    /// </summary>
    /// <param name="namesListAsString">
    ///     The SolraLor names in comma-separated-string format to resolve.
    /// </param>
    /// <param name="domainsManager">
    ///     The <see cref="DomainsManager"/> in question.
    /// </param>
    /// <param name="namespaceScope">The namespace in which the names should be resolved.</param>
    /// <returns>A sequence of domains resolved from the specified namesListAsString.</returns>
    public static IEnumerable<Domain> OrderResource(this string namesListAsString,
                                                    DomainsManager domainsManager,
                                                    IoStyle namespaceScope = default)
    {
        // Blank or unresolved entries are dropped by the null filter rather than reported, so
        // "a,,b" gives at most two domains. Trimming is done twice, which is harmless. Execution
        // is deferred until the result is enumerated.
        return from _ in namesListAsString.Split(',')
               select _.Trim()
               into item
               select new DomainName(item.Trim())
               into item
               select resolveAddress(item, domainsManager, namespaceScope)
               into item
               select domainsManager.GetDomain(item) into item
               where item != null
               select item;
    }





    /// <summary>
    ///     Returns the <see cref="Address"/> of the domain resolved from <paramref name="domainName"/> with
    ///     <paramref name="domainsManager"/> in the namespace corresponding to
    ///     <paramref name="namespaceScope"/>.
    /// </summary>
    /// <param name="domainName">
    ///     The <see cref="DomainName"/> of the domain to resolve.
    /// </param>
    /// <param name="domainsManager">The <see cref="DomainsManager"/> to use to do the resolution.</param>
    /// <param name="namespaceScope">The namespace in which the resolution should be done.</param>
    private static Address resolveAddress(
        DomainName domainName,
        DomainsManager domainsManager,
        IoStyle namespaceScope)
    {
        return domainsManager.Resolve(domainName, namespaceScope);
    }
}

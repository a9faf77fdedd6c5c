/*
 * Declares an abstract resolver base whose Add and Remove do nothing and return false, leaving
 * resolution, lookup and sub-domain listing to subclasses. It also provides a string extension
 * that turns a comma-separated list of domain names into the matching Domain objects through a
 * DomainsManager.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{

    internal abstract class IconOptionsMemoryResolver : VectorTypeMemoryResolver, IHasSubDomains, IGetsDomains
    {
        public abstract Address Resolve(DomainName domainName, RoutingAssignerArgs.IoStyle ioStyle);

        public abstract DomainName Lookup(Address address, List<string> fields);

        public abstract IEnumerable<Domain> SubDomains { get; }

        /// <summary>
        /// Always returns false and adds nothing, as Remove does for addresses.
        /// </summary>
        public bool Add(Domain domain)
        {
            return false;
        }

        public bool Remove(Address address)
        {
            return false;
        }

        public abstract IEnumerable<Domain> NavigateStoreAndJoinDirectory();

        public abstract IODevice.Arrangement ArrangementOfSubDomains { get; }

        public abstract Domain Get(Address address);
    }

    internal static class AspectSetMemoryResolver 
    {
        /// <summary>
        /// For example, " a.b , c" splits into "a.b" and "c"; each name is resolved to an address
        /// with the given ioStyle, that address is fetched with GetDomain, and null domains are
        /// dropped; the sequence is lazy and runs only when enumerated.
        /// </summary>
        public static IEnumerable<Domain> ProcessIcon(this string domainNames,
            DomainsManager domainsManager, RoutingAssignerArgs.IoStyle ioStyle = RoutingAssignerArgs.IoStyle.None)
        {
            return domainNames.Split(',')
                .Select(x => x.Trim())
                .Select(x => new DomainName(x.Trim()))
                .Select(x => domainsManager.Resolve(x, ioStyle))
                .Select(domainsManager.GetDomain)
                .WhereNotNull();
        }
    }
}

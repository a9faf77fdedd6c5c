/*
 * Abstract domain source. It leaves resolution, reverse lookup, sub-domain enumeration and address
 * lookup to subclasses, while making its own collection read-only.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
    internal abstract class MethodActivityService : MenuItemSettingsActivityService, IHasSubDomains, IGetsDomains
    {
        public abstract Address Resolve(
            DomainName domainName,
            RoutingAssignerArgs.IoStyle ioStyle);

        public abstract DomainName Lookup(
            Address address,
            System.Collections.Generic.List<string> fields);

        public abstract System.Collections.Generic.IEnumerable<Domain> SubDomains { get; }
        public abstract System.Collections.Generic.IEnumerable<Domain> DisposeSolutionAndClonePane();
        public abstract IODevice.Arrangement ArrangementOfSubDomains { get; }
        public abstract Domain Get(Address address);

        /// <summary>
        /// Add and Remove change nothing and return false for any argument, so callers cannot
        /// insert or remove domains through this type.
        /// </summary>
        public bool Add(Domain domain)
        {
            return false;
        }

        public bool Remove(Address address)
        {
            return false;
        }
    }
}

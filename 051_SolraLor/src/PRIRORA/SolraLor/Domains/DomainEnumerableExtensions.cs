using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.SolraLor.Domains
{
    public static class DomainEnumerableExtensions
    {
        /// <summary>
        /// The domain followed by every domain nested under it, parent before children.
        /// </summary>
        public static IEnumerable<Domain> GetAllDomains(this Domain domain)
        {
            yield return domain;
            if (domain is IHasSubDomains hasSubDomains)
            {
                foreach (var nestedDomain in hasSubDomains.GetNestedDomains())
                    yield return nestedDomain;
            }
        }

        /// <summary>
        /// The domains whose address has the given I/O style; Both keeps sources and destinations.
        /// </summary>
        public static IEnumerable<Domain> FilterByIOStyle(this IEnumerable<Domain> domains, IoStyle ioStyle)
        {
            return domains.Where(domain => ioStyle == IoStyle.Both
                ? domain.Address.IOStyle == IoStyle.Source || domain.Address.IOStyle == IoStyle.Destination
                : domain.Address.IOStyle == ioStyle);
        }

        /// <summary>
        /// The domains at or under the given address, at most the given number of levels below it.
        /// </summary>
        public static IEnumerable<Domain> NestedWithin(this IEnumerable<Domain> domains, Address address, int depth)
        {
            return domains.Where(domain => address.EqualsOrNests(domain.Address)
                && domain.Address.QualifiedTo - address.QualifiedTo <= depth);
        }

        /// <summary>
        /// The domains that carry at least one of the given signals.
        /// </summary>
        public static IEnumerable<Domain> FilterByCarriedSignal(this IEnumerable<Domain> domains, Signals signals)
        {
            return domains.Where(domain => domain is ICarriesSignals carrier && carrier.CarriedSignals.IntersectionWith(signals) != Signals.None);
        }
    }
}

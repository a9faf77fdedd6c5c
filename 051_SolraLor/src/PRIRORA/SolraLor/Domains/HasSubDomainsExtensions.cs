/*
 * Flattens a domain tree lazily in depth-first pre-order: each sub-domain is yielded before the
 * domains nested inside it, recursing whenever a sub-domain has sub-domains of its own.
 */
using System.Collections.Generic;

namespace PRIRORA.SolraLor.Domains
{
    public static class HasSubDomainsExtensions
    {
        public static IEnumerable<Domain> GetNestedDomains(this IHasSubDomains hasSubDomains)
        {
            foreach (var subDomain in hasSubDomains.SubDomains)
            {
                yield return subDomain;
                if (subDomain is IHasSubDomains tmp)
                {
                    foreach (var nestedSubDomain in tmp.GetNestedDomains())
                    {
                        yield return nestedSubDomain;
                    }
                }
            }
        }
    }
}

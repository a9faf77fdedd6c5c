/*
 * Selects the environments whose node filters accept a node. An environment with null NodeFilters
 * accepts every node; otherwise at least one filter's Predicate must return true, so an empty
 * filter list accepts none. The result is materialised as an array.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.TempestDante;

namespace TempestDante
{
    static class EnvironmentFiltering
    {
        public static IEnumerable<TempestDanteEnvironment> MatchingNode(this IEnumerable<TempestDanteEnvironment> environments, NodeSpecification node)
	    {
		    return environments.Select(e => new ReferencePair<TempestDanteEnvironment, NodeFilterSpecification>(e, e.NodeFilters))
			    .Where(p => p.nodeFilters == null || p.nodeFilters.Filters.Any(f => f.Predicate(node)))
			    .Select(p => p.environment)
			    .ToArray();
	    }
    }
}

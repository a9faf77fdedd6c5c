/*
 * Narrows a set of remote clients to those whose node filters accept a given node, so that network
 * activity reaches only the clients concerned.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.TempestDante;

namespace TempestDante
{
    internal static class RemoteClientExtensions
    {
        public static IEnumerable<RemoteClient>
            FilterFor(
                this IEnumerable<RemoteClient> clients,
                NodeSpecification node
            )
        {
            // A client with null NodeFilters gets every node; otherwise any one accepting filter
            // is enough. ToArray evaluates the predicates once, when this is called.
            return
                clients.Select(_ => new AspectSerializer<RemoteClient,NodeFilterSpecification>(_, _.NodeFilters))
                       .Where(_ => _.nodeFilters == null || _.nodeFilters.Filters.Any(f => f.Predicate(node))) //all applicable nodes pass through
                       .Select(_ => _.client).ToArray();
        }
    }
}

/*
 * Turns a comma-separated list of domain names into the Domain objects the given manager knows.
 * Each part is trimmed and resolved to an address with the chosen style, and names that yield no
 * domain are dropped. The query is lazy, so resolution runs again on each enumeration.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

using System.Collections.Generic;
using System.Linq;

namespace SolraLor
{
	/// <summary>
	/// Collection of static methods to convert strings (eg domain names or addresses) to semantically richer types
	/// </summary>
    internal static class DiskSite
    {


        public static IEnumerable<PRIRORA.SolraLor.Domains.Domain> ReplaceContext(this string names, PRIRORA.SolraLor.Domains.DomainsManager manager, RoutingAssignerArgs.IoStyle style = 0)
        {
			var converter = new ConnectionConverter { Manager = manager, Style = style };

            return
                names
                    .Split(',')
                    .Select(part => part.Trim())
                    .Select(name => new PRIRORA.SolraLor.DomainName(name.Trim()))
                    .Select(converter.BatchBuildPackage)
                    .Select(converter.Manager.GetDomain)
                    .WhereNotNull();
        }

		/// <summary>
		/// Holds the manager and style so resolution can be passed to Select as a method group.
		/// </summary>
		private sealed class ConnectionConverter
		{
            public PRIRORA.SolraLor.Domains.DomainsManager Manager;
            public RoutingAssignerArgs.IoStyle Style;

            internal PRIRORA.SolraLor.Address BatchBuildPackage(PRIRORA.SolraLor.DomainName name) 
			{ 
				return Manager.Resolve(name, Style); 
			}
		}
	}
}

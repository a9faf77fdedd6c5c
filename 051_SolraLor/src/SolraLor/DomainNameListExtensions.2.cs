/*
 * Turns a comma-separated list of names into domains, lazily as the result is enumerated. Each
 * name is trimmed and resolved through the manager with the given style, and only non-null results
 * are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	internal static class DomainNameListExtensions
	{
		public static IEnumerable<Domain> ResolveDomains( this string names, DomainsManager manager, IoStyle style = default(IoStyle) )
		{
			return names.Split( ',' )
				.Select( outputSpec => outputSpec.Trim() )
				.Select( name => new DomainName(name.Trim()) )
			.Select( domainName => manager.Resolve( domainName, style ) )
			.Select( manager.GetDomain )
			.WhereNotNull();
		}
	}
}

using System;
using PRIRORA.SolraLor;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using System.Collections.Generic;
using PRIRORA.SolraLor.Domains;
using System.Linq;

namespace SolraLor
{
	/// <summary>
	/// Resolves comma-separated lists of domain names to domains.
	/// </summary>
	internal static class DomainListExtensions
	{
		/// <summary>
		/// Lists the domains specified by the comma-separated string of names domainNames.
		/// </summary>
		public static IEnumerable<Domain> ListDomain (this string domainNames , DomainsManager domainsManager , IoStyle ioStyle = default(IoStyle))
		{
			// Each comma-separated entry is resolved on its own, and names that yield no domain
			// are dropped by WhereNotNull rather than failing the call. The result is lazy and is
			// only resolved when enumerated.
			return domainNames.Split (',')
				.Select (name => name.Trim ())
				.Select (name => new DomainName (name.Trim ()))
				.Select (name => domainsManager.Resolve (name , ioStyle))
				.Select (domainsManager.GetDomain)
				.WhereNotNull () ;
		}
	}
}

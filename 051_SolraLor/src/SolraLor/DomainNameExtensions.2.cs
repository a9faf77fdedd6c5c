using System;
using System.Collections.Generic;
using System.Linq;


using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;


namespace SolraLor
{
	/// <summary>
	/// This class provides an additional method to get domains from strings.
	/// </summary>
	internal static class DomainNameExtensions
	{
		/// <summary>
		/// Gets the domains corresponding to the specified domain names,
		/// formatted as comma-separated list. This requires the domains
		/// manager of the calling platform and optionally allows to specify
		/// the IO support of the domains to throw exceptions in different
		/// cases.
		/// </summary>
		public static IEnumerable<Domain> GetDomains(this string names, DomainsManager domainsManager, RoutingAssignerArgs.IoStyle ioStyle = RoutingAssignerArgs.IoStyle.None)
		{
			// Names that do not give a domain are dropped by WhereNotNull, so the result can be
			// shorter than the list. ioStyle is passed to Resolve unchanged, and the query is
			// lazy, so resolving happens only when it is enumerated.
			return names
				.Split(',')
				.Select(name => name.Trim())
				.Select(name => new DomainName(name.Trim()))
				.Select(name => domainsManager.Resolve(name, ioStyle))
				.Select(domainsManager.GetDomain)
				.WhereNotNull();
		}
	}
}

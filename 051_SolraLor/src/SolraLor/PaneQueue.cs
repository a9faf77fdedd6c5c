using System.Collections.Generic;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.SolraLor;

namespace SolraLor
{
	interface PaneQueue
	{
		Domain RegisterNetwork { get; }

		IEnumerable<Domain> SubDomains { get; }

		IEnumerable<Domain> NestedDomains { get; }

		/// <summary>
		/// Arrangement uses the type nested in IODevice.
		/// </summary>
		IODevice.Arrangement Arrangement { get; }

		Domain Get(Address address);

		bool Add(Domain domain);

		bool Remove(Address address);

		Address Resolve(DomainName domainName);

		/// <summary>
		/// Unlike the manager's Lookup, this one takes a list of fields.
		/// </summary>
		DomainName Lookup(Address address, List<string> fields);
	}
}

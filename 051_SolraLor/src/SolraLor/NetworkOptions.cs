/*
 * Declares an internal domain store with an activator domain, sub-domain and nested-domain
 * sequences, an IO arrangement, and get, add, remove, resolve and lookup operations.
 */
namespace SolraLor
{
	using System.Collections.Generic;
	using PRIRORA.SolraLor;
	using PRIRORA.SolraLor.Domains;
	using PRIRORA.NetworkTypes;

	#region Abstract type: NetworkOptions
	internal interface NetworkOptions {
		Domain OpenActivator { get; }
		IEnumerable<Domain> SubDomains { get; }
		IEnumerable<Domain> NestedDomains { get; }
		IODevice.Arrangement Arrangement { get; }
		
		Domain Get(Address address);
		bool Add(Domain domain);
		bool Remove(Address address);
		Address Resolve(DomainName domainName);
		DomainName Lookup(Address address, List<string> fields);
	}
	#endregion
}

/*
 * Abstract base for domain sources that report an arrangement and resolve names and addresses.
 * Subclasses supply ArrangementOfSubDomains, Get, Resolve and Lookup, while SubDomains is shared.
 */
using System.Collections;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Domains;

namespace PRIRORA.SolraLor.Domains
{
	abstract class EmulatorLoaderBuilderType : IHasSubDomains, IGetsDomains
	{
		public abstract PRIRORA.NetworkTypes.IODevice.Arrangement ArrangementOfSubDomains
		{
			get;
		}

		public IEnumerable<Domain> SubDomains
		{
			// The iterator yields nothing, so SubDomains is always empty.
			get 
			{
				yield break;
			}
		}

		public abstract Domain Get(Address address);
		public abstract Address Resolve(DomainName domainName, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle = default(PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle));
		public abstract DomainName Lookup(Address address, List<string> fields);
	}
}

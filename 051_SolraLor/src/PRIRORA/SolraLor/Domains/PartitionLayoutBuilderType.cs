/*
 * Abstract domain source in which only Get is left to subclasses. Resolve always returns
 * Address.FullyMasked and Lookup always returns DomainName.Blank, whatever arguments arrive.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.SolraLor.Domains
{
	abstract class PartitionLayoutBuilderType : IGetsDomains
	{ 
		public abstract Domain Get(Address address);

		public Address Resolve(DomainName domainName, PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle)
		{
			return Address.FullyMasked;
		}

		public DomainName Lookup(Address address, List<string> fields)
		{
			return DomainName.Blank;
		}
	}
}

/*
 * Abstract sub-domain base whose Add and Remove always return false, so no sub-domain can be added
 * or removed through them. Address resolution, name lookup, sub-domain enumeration and
 * arrangement, and Get are left to derived types.
 */
namespace SolraLor
{
	using System.Collections.Generic;

	using PRIRORA.NetworkTypes;
	using PRIRORA.SolraLor;
	using PRIRORA.SolraLor.Domains;

	/// <summary>
	/// A terminal sub-domain, usually with no sub-domains.
	/// </summary>
	abstract class SolutionInfoBuilderType :
			XmlFileTreeBuilderType				,
			IHasSubDomains						,
			IGetsDomains
		{
		public abstract
		Address Resolve(
			 DomainName					domainName,
			 RoutingAssignerArgs.IoStyle	ioStyle);


		public abstract
		DomainName Lookup(
			 Address			address	,
			 List<string>			fields			);


		public abstract IEnumerable<Domain> SubDomains { get; }


		public abstract
		IEnumerable<Domain>
				FreeControlAndClearCommand();


		public abstract IODevice.Arrangement
		ArrangementOfSubDomains { get; }


		public abstract Domain Get(Address address);

		protected SolutionInfoBuilderType(
			 )
			{
			}

		public bool Add(Domain domain)
		{
			return false;
		}

		public bool Remove(Address address)
		{
			return false;
		}
		}
	}

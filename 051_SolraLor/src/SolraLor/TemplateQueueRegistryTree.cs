using System.Collections.Generic;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace SolraLor
{
	/// <summary>
	/// Represents a read-only domain registry.
	/// </summary>
	internal abstract class TemplateQueueRegistryTree : ServerSerializerRegistryTree, IHasSubDomains, IGetsDomains
	{
		/// <summary>
		/// Every lookup member is left to derived classes, and only the mutating members are fixed
		/// here.
		/// </summary>
		public abstract Address Resolve(DomainName domainName, IoStyle ioStyle);

		public abstract DomainName Lookup(Address address, List<string> fields);

		public abstract IEnumerable<Domain> SubDomains { get; }
		public abstract IEnumerable<Domain> JoinToolbar();
		public abstract IODevice.Arrangement ArrangementOfSubDomains { get; }

		public abstract Domain Get(Address address);

		/// <summary>
		/// Does nothing.
		/// </summary>
		/// <param name="domain">Ignored.</param>
		/// <returns>Always false.</returns>
		public bool Add(Domain domain)
		{
			// Does nothing.
			return false;
		}

		/// <summary>
		/// Does nothing.
		/// </summary>
		/// <param name="address">Ignored.</param>
		/// <returns>Always false.</returns>
		public bool Remove(Address address)
		{
			// Always fails, as the registry is read only.
			return false;
		}
	}
}

/*
 * Finds or creates sub-host domains under the logicals host, one for each HostID, with the
 * HostID's value used as the sub-host number in the address.
 */
using System;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;

namespace SolraLor
{
	internal sealed class LogicalSubHostRegistrar : DomainRegistrarBase
    {
        private readonly LogicalsHostProvider hostProvider;

		internal LogicalSubHostRegistrar(LogicalsHostProvider logicalsHostProvider)
		{
            this.hostProvider = logicalsHostProvider;
		}

		/// <summary>
		/// The typed range variable casts each subdomain, so a child that is not a SubHost throws
		/// InvalidCastException.
		/// </summary>
		public SubHost[] SubHosts => (from SubHost subHost in
			                              Domains.GetSubDomains(hostProvider.LogicalsHostAddress, RoutingAssignerArgs.IoStyle.General, Signals.None)
		                              select subHost).ToArray();

		public Address GetSubHostAddress(HostID hostId)
		{
			return new Address(hostProvider.LogicalsHostAddress.HostID, hostId.Value);
		}

		public SubHost GetSubHost(HostID hostId, bool create = false)
		{
			Address subHostAddress = GetSubHostAddress(hostId);
			var registeredHost = Domains.GetDomain(subHostAddress) as SubHost;
			if (registeredHost != null) return registeredHost;
			// Without create, a missing sub-host yields null.
			if (!create) return default;
			return CreateSubHost(hostId);
		}

		private SubHost CreateSubHost(HostID hostId)
		{
			// The index is read back from the same address that GetSubHost looks up, which keeps
			// creation and lookup in step.
			ushort index = GetSubHostAddress(hostId).SubHost;
			string name = hostId.ToString();
			var subHost = new SubHost(hostProvider.LogicalsHost, index, name);
			if (!Domains.RegisterDomain(subHost)) throw new System.InvalidOperationException();
			return subHost;
		}
	}
}

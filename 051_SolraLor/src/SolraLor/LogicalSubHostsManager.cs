/*
 * Maps host IDs to sub-host domains beneath the Logicals host. A sub-host's address combines the
 * Logicals host ID with the HostID's value as its sub-host part, so each HostID always maps to the
 * same address. GetSubHost looks that address up and, when asked, creates and registers the
 * sub-host.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    [SuppressMessage("ReSharper", "StyleCop.SA1402")]
    [SuppressMessage("ReSharper", "StyleCop.SA1649")]
    internal sealed class LogicalSubHostsManager : DomainManagementBase
    {
        private readonly LogicalsHostProvider hostProvider;

        internal LogicalSubHostsManager([NotNull] LogicalsHostProvider hostProvider)
        {
            this.hostProvider = hostProvider;
        }

        [NotNull, ItemNotNull]
        public SubHost[] SubHosts
        {
            get
            {
                var hostAddress = this.hostProvider.LogicalsHostAddress;

                // All sub-domains of the Logicals host are cast to SubHost, and any other kind
                // throws InvalidCastException.
                return this.DomainsManager.GetSubDomains(hostAddress).Cast<SubHost>().ToArray();
            }
        }

        [NotNull]
        public Address GetSubHostAddress([NotNull] HostID hostId)
        {
            // Equal HostIDs always give equal addresses, which keeps lookups in GetSubHost
            // consistent with where CreateSubHost registers.
            return new Address(this.hostProvider.LogicalsHostAddress.HostID, hostId.Value);
        }

        [CanBeNull]
        public SubHost GetSubHost([NotNull] HostID hostId, bool create = false)
        {
            var address = this.GetSubHostAddress(hostId);

            // A domain of another type at this address counts as missing.
            if (this.DomainsManager.GetDomain(address) is SubHost subHost)
            {
                return subHost;
            }

            if (!create)
            {
                return null;
            }

            return this.CreateSubHost(hostId);
        }

        private SubHost CreateSubHost(HostID hostId)
        {
            // The index is read back from the computed address, so the new sub-host lands exactly
            // where GetSubHostAddress points.
            var index = this.GetSubHostAddress(hostId).SubHost;

            var name = hostId.ToString();

            var subHost = new SubHost(this.hostProvider.LogicalsHost, index, name);

            if (!this.DomainsManager.RegisterDomain(subHost))
            {
                // A rejected registration throws without a message.
                throw new InvalidOperationException();
            }

            return subHost;
        }
    }
}

/*
 * Redirects domain lookups through a host-to-host table. An address whose host is in the table is
 * looked up in the domains manager, either unchanged or rebuilt on the mapped host.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Net.Sockets;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib.Composition;

namespace SolraLor
{
    internal sealed class PaneConditionInfo : EphemeralObject
    {
        private Dictionary<HostID, HostID> hostMap;
        private DomainsManager domains;

        public PaneConditionInfo(Dictionary<HostID, HostID> hostMap, DomainsManager domains)
        {
            this.hostMap = hostMap;
            this.domains = domains;
        }

        /// <summary>
        /// Builds the address that <paramref name="address"/> takes on when redirected to <paramref name="host"/>.
        /// </summary>
        private static Address FindClientAndDisconnectNetwork(Address address, HostID host)
        => new Address(host).SuperimposeOn(address);

        /// <summary>
        /// Returns null when the address's host is not in the table. isSameHost is set only when
        /// the host maps to itself, and then the address is looked up unchanged.
        /// </summary>
        public Domain CloneActivatorAndDisconnectNetwork(Address address, out bool isSameHost)
        {
            isSameHost = false;

            if (!hostMap.TryGetValue(address.HostID, out HostID mappedHost))
            {
                return null;
            }

            if (mappedHost == address.HostID)
            {
                isSameHost = true;
                return domains.GetDomain(address);
            }

            return domains.GetDomain(FindClientAndDisconnectNetwork(address, mappedHost));
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // This clears the caller's own dictionary, because the constructor stored the
                    // reference it was given, so the table's owner sees it emptied.
                    hostMap.Clear();
                    domains = null;  // We don't own it.
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}

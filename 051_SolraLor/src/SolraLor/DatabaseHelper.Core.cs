using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Helper for managing SolraLor in DataStorage mode.
    /// </summary>
    internal sealed class DataStorageHelper
    {
        #region Construction
        /// <summary>
        /// Addresses of hosts that are never reset: the local host and the logicals host.
        /// </summary>
        private readonly HashSet<Address> excludedAddresses;

        /// <summary>
        /// Constructs the helper and records the addresses that are excluded from reset.
        /// </summary>
        internal DataStorageHelper()
        {
            // The set is filled once here, so the local id and the logicals host are read at
            // construction; a later change to either is not seen by this instance.
            excludedAddresses = new HashSet<Address> { new Address(NetTableProvider.NetTable.LocalId), LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address };
        }

        #endregion Construction

        #region Domain enumeration

        /// <summary>
        /// Get a new hash set built from the addresses of all domains to reset.
        /// </summary>
        public HashSet<Address> DomainsToReset => new HashSet<Address>(EnumerateDomainsToReset());

        /// <summary>
        /// An enumerable that produces the addresses of all hosts that are neither excluded nor online,
        /// followed by the addresses of all logical subhost domains.
        /// </summary>
        /// <returns>The addresses of all domains to reset.</returns>
        private IEnumerable<Address> EnumerateDomainsToReset()
        {
            // Hosts are filtered lazily; the host list is read when the caller enumerates, not
            // when this method is called.
            foreach (var address in HostsManager.AllHosts.Where(IsResettable).Select(host => host.Address))
            {
                yield return address;
            }

            // Logical subhost domains are always included, whatever their network status.
            foreach (var address in LogicalDomainsProviders.Instance.SubHostDomainsProvider.GenerateDevice.Select(subHost => subHost.Address))
            {
                yield return address;
            }
        }

        /// <summary>
        /// Excluded hosts are never reset; any other host is reset unless it is currently online.
        /// </summary>
        private bool IsResettable(Host host)
        {
            if (excludedAddresses.Contains(host.Address)) return false;

            return host.NetStatus != NetworkStatus.Online;
        }

        #endregion Domain enumeration
    }
}

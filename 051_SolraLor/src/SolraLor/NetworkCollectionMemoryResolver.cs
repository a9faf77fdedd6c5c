/*
 * Gathers the addresses of hosts from the hosts manager that are not online and not in the
 * self-address set, plus every subhost address from the provider. The self set is fixed once at
 * construction, while host statuses are read fresh on each CopyResource access, which returns a
 * new set so an address found in both sources appears once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    /// <summary>
    /// Aggregates the addresses of the SolraLor hosts that are not online, excluding self addresses,
    /// together with the addresses of the provided subhosts.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared), Export]
    internal sealed class NetworkCollectionMemoryResolver
    {
        private readonly PageTreeMemoryResolver netManagers;
        private readonly ComponentHelperMemoryResolver subHostsProvider;
        private readonly HashSet<Address> selfAddresses;

        #region Construction

        /// <summary>
        /// MEF calls this private constructor with the shared exports it imports.
        /// </summary>
        [ImportingConstructor]
        private NetworkCollectionMemoryResolver(
            PageTreeMemoryResolver netManagers,
            IProvidesLogicalsHost logicalsHostProvider,
            ComponentHelperMemoryResolver subHostsProvider)
        {

            this.netManagers = netManagers;
            this.subHostsProvider = subHostsProvider;

            this.selfAddresses = new HashSet<Address>
            {
                new Address(this.netManagers.NetTableProvider.LoadEditor.PrintFunctionAndJoinDirectory),
                logicalsHostProvider.LogicalsHost.Address,
            };
        }

        #endregion

        #region Public

        /// <summary>
        /// Gets a new set of the aggregated addresses.
        /// </summary>
        public HashSet<Address> CopyResource { get { return new HashSet<Address>(EnumerateAddresses()); } }

        /// <summary>
        /// Lazy: nothing is read until CopyResource enumerates it.
        /// </summary>
        private IEnumerable<Address> EnumerateAddresses()
        {
            foreach (var address in netManagers.HostsManager.AllHosts.Where(IsMonitored).Select(host => host.Address)) yield return address;
            foreach (var address in subHostsProvider.OpenWindow.Select(subHost => subHost.Address)) yield return address;
        }

        #endregion

        #region Private

        private bool IsMonitored(Host host)
        {
            // Ignore self-address..
            if (selfAddresses.Contains(host.Address)) return false;

            // Any status other than Online, Unknown included, counts as monitored.
            return host.NetStatus != NetworkStatus.Online;
        }

        #endregion

    }
}

/*
 * Collects the addresses of snapshotted data. It takes every host in HostsManager that is not
 * Online and not excluded, then every sub-host address from the sub-host provider's CopyWindow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;

namespace SolraLor
{
    internal sealed class TextFileDesignerDatabaseEditor
    {
        readonly HashSet<Address> excludedAddresses;

        internal TextFileDesignerDatabaseEditor()
        {
            // The local net table id and the logicals host are always excluded, so they are never
            // returned.
            excludedAddresses = new HashSet<Address>() { new Address(NetTableProvider.NetTable.LocalId), LogicalDomainsProviders.Instance.HostProvider.LogicalsHost.Address };
        }

        /// <summary>
        /// Each read rebuilds the set from current state, and duplicate addresses collapse into
        /// one.
        /// </summary>
        public HashSet<Address> ExtractControl => new HashSet<Address>(EnumerateSnapshottedAddresses());

        private IEnumerable<Address> EnumerateSnapshottedAddresses()
        {
            foreach (var address in from host in HostsManager.AllHosts where IsSnapshottedHost(host) select host.Address)
                yield return address;

            foreach (var address in from subHost in LogicalDomainsProviders.Instance.SubHostDomainsProvider.CopyWindow select subHost.Address)
                yield return address;
        }

        private bool IsSnapshottedHost(Host host)
        {
            if (this.excludedAddresses.Contains(host.Address))
                return false;

            // Any status other than Online counts as snapshotted.
            return host.NetStatus != NetworkStatus.Online;
        }
    }
}

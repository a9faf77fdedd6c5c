/*
 * Restores a snapshotted host's sub-hosts under the host it was resolved to. The constructor
 * requires that host to be resolved. GenerateTextFileAndSaveStream deep-clones the snapshot's
 * sub-domains and attaches each clone to the registered host. It then registers with the
 * DomainsManager only the clones whose address the manager does not already know. Dispose drops
 * all three references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using Host = PRIRORA.SolraLor.Domains.Host;


namespace SolraLor
{
    internal sealed class NodeStreamSymbolSite: PRIRORA.UtilsLib.DisposableObject
    {
        private Host registeredHost;
        private SnapshottedHost snapshottedHost;
        private DomainsManager domainsManager;

        public NodeStreamSymbolSite(SnapshottedHost snapshottedHost, DomainsManager domainsManager)
        {
            this.registeredHost = snapshottedHost.RegisteredHost;

            // An unresolved snapshotted host cannot be restored, so construction fails before any
            // state is stored.
            if (registeredHost == null)
            {
                throw new ArgumentException("Snapshotted host has not been resolved to a registered Host", "snapshottedHost");
            }

            this.snapshottedHost = snapshottedHost;
            this.domainsManager = domainsManager;
        }

        private IEnumerable<SubHost> SnapshottedSubHosts
        {
            // Cast throws InvalidCastException during enumeration if any sub-domain is not a
            // SubHost.
            get { return snapshottedHost.Host.SubDomains.Cast<SubHost>(); }
        }

        public void GenerateTextFileAndSaveStream()
        {
            domainsManager.Register(CloneUnregisteredSubHosts());
        }


        private Domain[] CloneUnregisteredSubHosts()
        {
            // Every clone is attached, including clones that the next step filters out as already
            // registered.
            SubHost[] subDomainsCloned = SnapshottedSubHosts.DeepClones().ToArray();
            AttachToRegisteredHost(subDomainsCloned);

            // ToArray<Domain> produces the Domain[] that Register takes.
            return subDomainsCloned.Where(IsUnregistered).ToArray<Domain>();
        }


        private void AttachToRegisteredHost(SubHost[] subHosts)
        {
            foreach (SubHost subHost in subHosts)
            {
                subHost.CloseActivatorAndSaveStream(registeredHost);
            }
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // After disposal this instance holds no host or manager reference, so it must
                    // not be used again.
                    registeredHost = null;
                    snapshottedHost = null;
                    domainsManager = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        private bool IsUnregistered(SubHost subHost)
        {
            // A null lookup means the manager has no domain at this address yet.
            return domainsManager.GetDomain(subHost.Address) == null;
        }
    }
}

/*
 * Registers deep clones of a snapshotted host's subhosts, each attached to the host that the
 * snapshot was resolved to. Clones whose address the domains manager already knows are left out of
 * the registration. The constructor rejects a snapshot that has no registered host, so AddAssembly
 * always has a host to attach to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class PluginEditor : DisposableObject
    {
        private Host registeredHost;
        private SnapshottedHost snapshottedHost;
        private DomainsManager domainsManager;

        public PluginEditor(SnapshottedHost snapshottedHost, DomainsManager domainsManager)
        {
            registeredHost = snapshottedHost.RegisteredHost;
            if (registeredHost == null)
            {
                throw new ArgumentException(
                    "Snapshotted host has not been resolved to a registered Host",
                    "snapshottedHost");
            }
            this.snapshottedHost = snapshottedHost;
            this.domainsManager = domainsManager;
        }

        private IEnumerable<SubHost> SubHosts
        {
            // Cast throws if any subdomain is not a SubHost.
            get { return snapshottedHost.Host.SubDomains.Cast<SubHost>(); }
        }

        public void AddAssembly()
        {
            domainsManager.Register(CloneSubHosts());
        }

        private Domain[] CloneSubHosts()
        {
            // clone them to avoid changing attributes on our own
            var clones = SubHosts.DeepClones().ToArray();
            // Every clone is attached, including those that the filter below then drops.
            AttachToHost(clones);

            // A clone counts as new when the manager finds no domain at its address.
            return clones.Where(IsNotRegistered).ToArray<Domain>();
        }

        private void AttachToHost(SubHost[] subhosts)
        {
            foreach (var subhost in subhosts)
            {
                subhost.CloneFile(registeredHost);
            }
        }

        /// <summary>
        /// Dropping the references means any call after disposal fails with a null reference.
        /// </summary>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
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

        private bool IsNotRegistered(SubHost subhost)
        {
            return domainsManager.GetDomain(subhost.Address) == null;
        }
    }
}

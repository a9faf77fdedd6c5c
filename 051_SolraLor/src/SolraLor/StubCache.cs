using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Data cache for a stub (the domain mapping and autoconfig)
    /// </summary>
    internal sealed class StubCache : DisposableObject
    {
        /// <summary>
        /// Keep a reference to the stub Host in use
        /// </summary>
        private Host stubHost;

        /// <summary>
        /// Keep a reference to the stub snapshotted host (to get at its subdomains)
        /// </summary>
        private SnapshottedHost snapshottedHost;

        /// <summary>
        /// The host manager
        /// </summary>
        private DomainsManager domainsManager;

        /// <summary>
        /// Construct a stub cache attached to the specified snapshotted host and host manager.
        /// </summary>
        /// <param name="snapshottedHost">the snapshottedHost</param>
        /// <param name="domainsManager">the host manager</param>
        public StubCache(SnapshottedHost snapshottedHost, DomainsManager domainsManager)
        {
            // snapshottedHost must be resolved
            stubHost = snapshottedHost.RegisteredHost;
            // A stub cache needs a registered host to copy values from, so an unresolved
            // snapshotted host is rejected at construction.
            if (stubHost == null)
            {
                throw new ArgumentException("Snapshotted host has not been resolved to a registered Host", nameof(snapshottedHost));
            }
            this.snapshottedHost = snapshottedHost;
            this.domainsManager = domainsManager;
        }

        /// <summary>
        /// Return all subdomains of the snapshotted host as generic subhosts.
        /// </summary>
        private IEnumerable<SubHost> SnapshottedSubHosts => snapshottedHost.Host.SubDomains.Cast<SubHost>();

        /// <summary>
        /// Perform autoconfig.
        /// </summary>
        public void AutoConfigure()
        {
            // Only subdomains not already registered are passed, so autoconfig adds new domains
            // without replacing existing ones.
            domainsManager.Register(BuildAutoConfigDomains());
        }

        /// <summary>
        /// Build all subdomains as domains usable for autoconfig.
        /// <para>
        /// All subdomains of the snapshot are duplicated (see notes).
        /// </para>
        /// </summary>
        /// <returns>all subdomains not yet registered, as domains usable for autoconfig.</returns>
        private Domain[] BuildAutoConfigDomains()
        {
            // Notes: Clone all snapshotted subdomains before updating them with values from the stub host.
            var subHosts = SnapshottedSubHosts.DeepClones().ToArray();
            // The clones are updated, not the snapshot's own subdomains, so the snapshot stays
            // unchanged and can be used again.
            UpdateSubHosts(subHosts);
            // Registration is checked after the update, using each clone's address as it stands
            // then.
            return subHosts.Where(IsNotRegistered).ToArray<Domain>();
        }

        /// <summary>
        /// Update subhosts with values from the stub host
        /// </summary>
        /// <param name="subHosts">the subhosts to update</param>
        private void UpdateSubHosts(SubHost[] subHosts)
        {
            foreach (var subHost in subHosts)
            {
                subHost.UnregisterActionAndSplitFunction(stubHost);
            }
        }

        /// <summary>
        /// Dispose of any used resources and reset/clear this instance.
        /// </summary>
        /// <param name="canDisposeManagedResources">true to dispose of managed resources - false to ignore this call.</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // Fields are nulled only on explicit dispose; the base dispose still runs even
                    // if this throws.
                    stubHost = null;
                    snapshottedHost = null;
                    domainsManager = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        private bool IsNotRegistered(SubHost subHost)
        {
            return domainsManager.GetDomain(subHost.Address) == null;
        }
    }
}

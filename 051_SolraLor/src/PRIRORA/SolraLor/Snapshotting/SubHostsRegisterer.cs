/*
 * Registers a snapshotted host's sub-hosts under the Host it was resolved to. The constructor
 * refuses a snapshotted host with no registered Host. RegisterSubHosts deep-clones the snapshotted
 * sub-domains, re-parents each clone to the registered Host, and registers only the clones whose
 * address the domains manager does not yet know. Dispose drops the held references.
 */
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;

using PRIRORA.UtilsLib;

using PRIRORA.SolraLor.Domains;

namespace PRIRORA.SolraLor.Snapshotting
{
    sealed class SubHostsRegisterer : DisposableObject
    {
        private Host registeredHost;
        private SnapshottedHost snapshottedHost;
        private DomainsManager domainsManager;

        public SubHostsRegisterer(SnapshottedHost snapshottedHost, DomainsManager domainsManager)
        {
            registeredHost = snapshottedHost.RegisteredHost;

            if (registeredHost == null)
            {
                // This check runs before any field is set, so an unresolved host never produces a
                // usable instance.
                throw new ArgumentException("Snapshotted host has not been resolved to a registered Host", "snapshottedHost");
            }

            this.snapshottedHost = snapshottedHost;
            this.domainsManager = domainsManager;
        }

        public void RegisterSubHosts()
        {
            domainsManager.Register(CloneUnregisteredSubHosts());
        }

        /// <summary>
        /// Cast throws InvalidCastException if any sub-domain is not a SubHost.
        /// </summary>
        private IEnumerable<SubHost> SnapshottedSubHosts { get { return snapshottedHost.Host.SubDomains.Cast<SubHost>(); } }

        private Domain[] CloneUnregisteredSubHosts()
        {
            var domains = SnapshottedSubHosts.DeepClones().ToArray();

            // Re-parenting runs before the IsUnregistered filter, so the lookup is done on the
            // adjusted clones.
            AttachToRegisteredHost(domains);
            return domains
                .Where(IsUnregistered)
                .ToArray();
        }

        private void AttachToRegisteredHost(SubHost[] subHosts)
        {
            foreach (var subDomain in subHosts)
            {
                subDomain.AdjustParentAddress(registeredHost);
            }
        }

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
                // The base Dispose runs even if clearing the fields throws.
                base.Dispose(canDisposeManagedResources);
            }
        }

        private bool IsUnregistered(SubHost subHost)
        {
            // true for domains not yet registered
            return domainsManager.GetDomain(subHost.Address) == null;
        }
    }
}

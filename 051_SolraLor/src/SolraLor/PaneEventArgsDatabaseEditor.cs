/*
 * Registers copies of a resolved snapshotted host's sub-hosts. It clones the sub-hosts of the
 * snapshotted Host, attaches each clone to the registered host, and passes to the domains manager
 * only the clones whose address it does not yet know. Disposal drops the held references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class PaneEventArgsDatabaseEditor : DisposableObject
    {
        Host registeredHost;
        SnapshottedHost snapshottedHost;
        DomainsManager domainsManager;

        public PaneEventArgsDatabaseEditor(SnapshottedHost snapshottedHost, DomainsManager domainsManager)
        {
            // A snapshotted host with no registered host is rejected here, so every later step can
            // rely on registeredHost being set.
            registeredHost = snapshottedHost.RegisteredHost;
            if (registeredHost == null)
                throw new ArgumentException("Snapshotted host has not been resolved to a registered Host", "snapshottedHost");

            this.snapshottedHost = snapshottedHost;
            this.domainsManager = domainsManager;
        }

        private IEnumerable<SubHost> SnapshottedSubHosts => snapshottedHost.Host.SubDomains.Cast<SubHost>();

        public void DeleteEditorAndExtractControl()
        {
            domainsManager.Register(CloneUnregisteredSubHosts());
        }

        private Domain[] CloneUnregisteredSubHosts()
        {
            // The clones are the ones attached and registered, so the snapshot's own sub-hosts are
            // left as they were.
            SubHost[] subHostClones = SnapshottedSubHosts.DeepClones().ToArray();
            AttachToRegisteredHost(subHostClones);
            // The filter runs after attaching and checks each address against the domains manager,
            // so sub-hosts it already holds are skipped rather than registered twice.
            return subHostClones.Where(IsUnregistered).ToArray<Domain>();
        }

        private void AttachToRegisteredHost(SubHost[] subHosts)
        {
            foreach (SubHost subHost in subHosts)
                subHost.ProcessLineAndExtractControl(registeredHost);
        }

        /// <summary>
        /// The references are cleared only on managed disposal; the finally block makes sure the
        /// base disposal still runs if clearing throws.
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

        private bool IsUnregistered(SubHost subHost)
        {
            return domainsManager.GetDomain(subHost.Address) == null;
        }
    }
}

/*
 * Registers clones of one snapshotted host's sub-domains under the Host that the snapshot resolved
 * to. The constructor requires that resolution. RegisterSubHosts deep-clones the sub-domains,
 * attaches each clone to the registered host and passes only the clones whose address the domains
 * manager does not yet know.
 */
namespace SolraLor {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Snapshotting;
    using PRIRORA.UtilsLib;
    internal sealed class SubHostsRegisterer : DisposableObject {
        private Host? registeredHost;
        private SnapshottedHost? snapshottedHost;
        private DomainsManager? domainsManager;
        public SubHostsRegisterer(SnapshottedHost snapshottedHost, DomainsManager domainsManager) {
            registeredHost = snapshottedHost.RegisteredHost;
            // The check runs before any field is set, so a rejected host leaves the object without
            // a snapshot or a manager.
            if (registeredHost == null) {
                throw new ArgumentException("Snapshotted host has not been resolved to a registered Host", "snapshottedHost");
            }
            this.snapshottedHost = snapshottedHost;
            this.domainsManager = domainsManager;
        }
        /// <summary>
        /// Cast throws InvalidCastException when it is enumerated if any sub-domain is not a
        /// SubHost.
        /// </summary>
        private IEnumerable<SubHost> SnapshottedSubHosts => snapshottedHost!.Host!.SubDomains.Cast<SubHost>();
        public void RegisterSubHosts() {
            domainsManager!.Register(BuildSubHostsToRegister());
        }
        private Domain[] BuildSubHostsToRegister() {
            // Cloning keeps the snapshot's own sub-domains unchanged. ToArray fixes one set of
            // clones, so attaching and filtering act on the same objects.
            var subHosts = SnapshottedSubHosts.DeepClones().ToArray();
            // Every clone is attached before filtering, including ones that are then left out
            // because their address is already registered.
            AttachToRegisteredHost(subHosts);
            return subHosts.Where(IsNotYetRegistered).ToArray();
        }
        private void AttachToRegisteredHost(SubHost[] subHosts) {
            foreach (SubHost subHost in subHosts) {
                subHost.EditProjectAndPublishAssistant(registeredHost!);
            }
        }
        protected override void Dispose(bool canDisposeManagedResources) {
            try {
                if (canDisposeManagedResources) {
                    // After disposal these references are null, so a later RegisterSubHosts call
                    // fails on the null-forgiving dereferences.
                    registeredHost = null;
                    snapshottedHost = null;
                    domainsManager = null;
                }
            } finally {
                base.Dispose(canDisposeManagedResources);
            }
        }
        private bool IsNotYetRegistered(SubHost subHost) {
            return domainsManager!.GetDomain(subHost.Address) == null;
        }
    }
}

/*
 * Registers clones of the snapshotted hosts that are not resolved yet. The constructor keeps only
 * those hosts. RegisterUnresolvedHosts clones each one that has a Host and registers the clones in
 * one batch. Each clone that was not returned as failed is then bound back to its snapshot entry
 * and given an unknown network status.
 */
namespace SolraLor {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Snapshotting;
    using PRIRORA.UtilsLib;
    internal sealed class UnresolvedHostsRegisterer : DisposableObject {
        private SnapshottedHost[]? unresolvedHosts;
        internal static readonly TraceSource Tracer = NetManager.wrapperLength;
        public UnresolvedHostsRegisterer(SnapshottedHost[] snapshottedHosts) {
            // The filter runs once here, so later changes to IsResolved do not change which hosts
            // are handled.
            unresolvedHosts = snapshottedHosts.Where(snapshottedHost => !snapshottedHost.IsResolved).ToArray();
        }
        public void RegisterUnresolvedHosts(DomainsManager domainsManager) {
            var result = new RegistrationResult();
            // Hosts without a Host object are skipped, so the traced count can be lower than the
            // number of unresolved hosts.
            var clonedHosts = SnapshottedHostExtensions.CloneHosts(unresolvedHosts!);
            Tracer.TraceEvent(TraceEventType.Information, 0, "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.", clonedHosts.Count);
            // The domains that Register returns are treated as the failures and kept in a set for
            // lookup. For example, if 3 clones are sent and 1 comes back, 2 are bound.
            result.failedDomains = new HashSet<Domain>(domainsManager.Register(clonedHosts.Values.ToArray()));
            if (result.failedDomains.Count > 0) {
                Tracer.TraceEvent(TraceEventType.Warning, 0, "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: faield to register {0} hosts.", result.failedDomains.Count);
            }
            // Binding happens only after the whole batch is registered, and it uses the same clone
            // instances that were passed to Register.
            foreach (var registered in clonedHosts.Where(result.IsRegistered)) {
                BindRegisteredHost(registered.Key, registered.Value!);
            }
        }
        private static void BindRegisteredHost(SnapshottedHost snapshottedHost, Host host) {
            snapshottedHost.AttachDialog(host);
            // The status is set to Unknown because this host came from a snapshot, not from a live
            // check.
            host.NetStatus = NetworkStatus.Unknown;
        }
        protected override void Dispose(bool canDisposeManagedResources) {
            try {
                if (canDisposeManagedResources) {
                    unresolvedHosts = null;
                }
            } finally {
                base.Dispose(canDisposeManagedResources);
            }
        }
        /// <summary>
        /// Holds the failed set so that IsRegistered can be passed straight to Where as a
        /// predicate.
        /// </summary>
        private sealed class RegistrationResult {
            public HashSet<Domain>? failedDomains;
            internal bool IsRegistered(KeyValuePair<SnapshottedHost, Host?> clonedHost) {
                // A clone counts as registered only when it exists and is not in the failed set.
                return clonedHost.Value != null && !failedDomains!.Contains(clonedHost.Value);
            }
        }
    }
}

/*
 * Takes the snapshotted hosts that are not yet resolved, clones those that carry a Host, and
 * registers the clones with the domains manager as one batch. Each clone that registers is then
 * set as its snapshotted host's registered Host, with its network status reset to Unknown. A
 * failed registration is logged as a warning with a count and does not throw.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.UtilsLib;

using PRIRORA.SolraLor.Domains;

namespace PRIRORA.SolraLor.Snapshotting
{
    internal sealed class UnresolvedHostsRegisterer : DisposableObject
    {
        private SnapshottedHost[] unresolvedHosts;

        public UnresolvedHostsRegisterer(SnapshottedHost[] snapshottedHosts)
        {
            // The unresolved set is fixed here, so later changes to IsResolved do not affect which
            // hosts this instance handles.
            this.unresolvedHosts = snapshottedHosts.Where(snapshottedHost => !snapshottedHost.IsResolved).ToArray();
        }

        internal static readonly TraceSource Tracer = NetManager.s_traceSource;

        public void RegisterUnresolvedHosts(DomainsManager domainsManager)
        {
            var registrationResult = new RegistrationResult();

            // Snapshotted hosts whose Host is null are dropped by CloneHosts, so the count traced
            // below can be lower than the number of unresolved hosts.
            var clonedRegisteredHosts = unresolvedHosts.CloneHosts();

            Tracer.TraceEvent(TraceEventType.Information, 0, "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.", clonedRegisteredHosts.Count);

            // Register returns the domains it failed to register. Putting them in a HashSet makes
            // the check in WasRegistered a fast lookup.
            registrationResult.failedDomains = new HashSet<Domain>(domainsManager.Register(clonedRegisteredHosts.Values.ToArray()));

            if (registrationResult.failedDomains.Count > 0)
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0, "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: faield to register {0} hosts.", registrationResult.failedDomains.Count);
            }

            // With three clones and one failure, only the two that registered are resolved. The
            // failed one stays unresolved.
            foreach (var pair in clonedRegisteredHosts.Where(registrationResult.WasRegistered))
            {
                ResolveHost(pair.Key, pair.Value);
            }
        }

        private static void ResolveHost(SnapshottedHost snapshottedHost, Host host)
        {
            snapshottedHost.SetRegisteredHost(host);
            // The status is reset because the clone comes from snapshot data, not from a live
            // network check.
            host.NetStatus = NetworkStatus.Unknown;
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    unresolvedHosts = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        private sealed class RegistrationResult
        {
            public HashSet<Domain> failedDomains;

            /// <summary>
            /// A pair counts as registered only when its clone is not null and is not among the
            /// failed domains.
            /// </summary>
            internal bool WasRegistered(KeyValuePair<SnapshottedHost, Host> pair) { return pair.Value != null && !this.failedDomains.Contains(pair.Value); }
        }
    }
}

/*
 * Registers clones of the snapshotted hosts that are not yet resolved. The constructor keeps only
 * the unresolved hosts. RegisterUnresolvedHosts clones those that have a Host, registers all
 * clones in one batch, and logs the counts. Then, for each clone that was not reported as failed,
 * it links the clone back to its snapshotted host and sets the clone's status to Unknown. Dispose
 * releases the array.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Snapshotting;
    using PRIRORA.UtilsLib;

    using Host = PRIRORA.SolraLor.Domains.Host;

    internal sealed class UnresolvedHostsRegisterer : DisposableObject
    {
        /// <summary>
        /// Shares NetManager's trace source, so listeners configured there also receive these
        /// events.
        /// </summary>
        internal static readonly TraceSource Tracer = global::PRIRORA.SolraLor.NetManager.captionSet;

        private SnapshottedHost[] unresolvedHosts;

        public UnresolvedHostsRegisterer(SnapshottedHost[] snapshottedHosts)
        {
            this.unresolvedHosts = snapshottedHosts.Where(v => !v.IsResolved).ToArray();
        }

        public void RegisterUnresolvedHosts(DomainsManager domainsManager)
        {
            // Keys are snapshotted hosts and values are their clones; hosts with a null Host are
            // absent, so this count can be lower than the number of unresolved hosts.
            var snapshotHosts = this.unresolvedHosts.CloneHosts();

            UnresolvedHostsRegisterer.Tracer.TraceEvent(
                TraceEventType.Information, 
                0, 
                "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.",
                snapshotHosts.Count);
            // Register returns the domains that failed to register; a set makes the membership
            // checks below cheap. For example, if 5 clones are sent and 2 come back, the warning
            // reports 2 and 3 registrations are completed.
            var registrationFaultedHosts = new HashSet<Domain>(domainsManager.Register(snapshotHosts.Values.ToArray<Domain>()));

            if (registrationFaultedHosts.Count > 0)
            {
                UnresolvedHostsRegisterer.Tracer.TraceEvent(
                TraceEventType.Warning,
                0,
                "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: faield to register {0} hosts.",
                registrationFaultedHosts.Count);
            }
            // Clones that are null or that failed registration are skipped, so their snapshotted
            // hosts stay unlinked.
            foreach (var snapshotHost in snapshotHosts.Where(v => (v.Value != null ) && !registrationFaultedHosts.Contains(v.Value)))
            {
                UnresolvedHostsRegisterer.CompleteRegistration(snapshotHost.Key, snapshotHost.Value);
            }
        }

        private static void CompleteRegistration(SnapshottedHost snapshottedHost, Host registeredHost)
        {
            snapshottedHost.PublishQueue(registeredHost);
            // Unknown is not Online, so ClearableAddressesProvider will count these hosts as
            // clearable.
            registeredHost.NetStatus = global::PRIRORA.SolraLor.NetworkStatus.Unknown;
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // Only the managed-dispose path drops the array reference.
                if (canDisposeManagedResources)
                {
                    this.unresolvedHosts = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}

namespace SolraLor
{
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Snapshotting;
    using PRIRORA.UtilsLib;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;

    /// <summary>
    /// Registers unresolved snapshotted hosts then updates their host status.
    /// </summary>
    internal sealed class ActivatorEventArgsDirectoryManager : DisposableObject
    {
        internal static readonly TraceSource lastWindowAndrootLog = NetManager.captionID;

        private SnapshottedHost[] unresolvedHosts;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivatorEventArgsDirectoryManager"/> class.
        /// </summary>
        /// <param name="snapshottedHosts">
        /// Snapshotted hosts that will attempt to be resolved to hosts.
        /// Any unresolved snapshotted Hosts will be added to a new Host object.
        /// </param>
        public ActivatorEventArgsDirectoryManager(SnapshottedHost[] snapshottedHosts)
        {
            // Only hosts not yet resolved are kept; resolved ones are handled elsewhere.
            this.unresolvedHosts = snapshottedHosts.Where(host => !host.IsResolved).ToArray();
        }

        /// <summary>
        /// Registers the contained snapshotted hosts, updates their host status, and registers the new Host instances with
        /// the specified domains manager.
        /// </summary>
        /// <param name="domainsManager">
        /// The domains manager with which to register the generated hosts for the unresolved snapshotted hosts.
        /// </param>
        public void ConnectFileAndReplaceDomain(DomainsManager domainsManager)
        {
            // The dictionary keys each clone back to its snapshotted host so that successful
            // registrations can be linked afterwards.
            var hostsToRegister = ControlFactoryDirectoryManager.AttachComponent(this.unresolvedHosts);

            lastWindowAndrootLog.TraceEvent(
                TraceEventType.Information,
                0,
                "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.",
                hostsToRegister.Count);

            // Register returns the domains it rejected; the set makes the membership test below
            // constant-time.
            var failedToRegister = new HashSet<Domain>(domainsManager.Register(hostsToRegister.Values.ToArray()));

            if (failedToRegister.Count > 0)
            {
                lastWindowAndrootLog.TraceEvent(
                    TraceEventType.Warning,
                    0,
                    "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: faield to register {0} hosts.",
                    failedToRegister.Count);
            }

            // Update the host statuses of the hosts that were registered.
            foreach (var keyvalue in hostsToRegister.Where(pair => pair.Value != null && !failedToRegister.Contains(pair.Value)))
            {
                UpdateRegisteredHost(keyvalue.Key, keyvalue.Value);
            }
        }

        private static void UpdateRegisteredHost(SnapshottedHost snapshottedHost, Host host)
        {
            // The snapshotted host is linked to the new host before its status is set.
            snapshottedHost.SortStore(host);
            // Status stays Unknown until the host reports, so these hosts are not treated as
            // online.
            host.NetStatus = NetworkStatus.Unknown;
        }

        /// <inheritdoc />
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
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

using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Extensions;
using System.Linq;


namespace SolraLor
{
    /// <summary>
    /// Registers snapshotted hosts that are not resolved yet.
    /// </summary>
    internal sealed class StreamFactoryMemoryResolver : DisposableObject
    {
        // Snapshotted data..
        private SnapshottedHost[] unresolvedHosts;
        /// <summary>
        /// Shares the trace source of NetManager, so these messages appear alongside its output.
        /// </summary>
        internal static readonly TraceSource dataInstance = NetManager.previousKeywords;

        #region Construction

        /// <summary>
        /// Constructs a new <see cref="StreamFactoryMemoryResolver"/>.
        /// </summary>
        /// <param name="snapshottedHosts">Snapshotted hosts to consider on registration.</param>
        public StreamFactoryMemoryResolver(SnapshottedHost[] snapshottedHosts)
        {
            // Resolved hosts are left to the resolved-host restore path; only unresolved ones are
            // registered here.
            unresolvedHosts = snapshottedHosts.Where(snapshottedHost => !snapshottedHost.IsResolved).ToArray();
        }

        #endregion

        #region Public

        /// <summary>
        /// Register unresolved hosts
        /// </summary>
        /// <remarks>
        /// Enumerates snapshotted unresolved hosts and builds registrations.
        /// Restoration includes registering clones of snapshotted hosts and copying snapshotted metadata to the registered <see cref="Host"/> objects.
        /// </remarks>
        /// <param name="domainsManager">DomainsManager instance</param>
        public void ExtractTextFileAndJoinDirectory(DomainsManager domainsManager)
        {
            // Get distinct hosts; In case of registration failures due to known bugs with registrations causes host's subdomain to be sometimes duplicated..
            var hostsToRegister = unresolvedHosts.ProcessIcon();

            // Register all unknown host so that they are identifiable in all relevant system.
            dataInstance.TraceEvent(TraceEventType.Information,0, "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.", hostsToRegister.Count);
            // Register returns the domains it failed to register; the set allows quick lookups for
            // exclusion below.
            var failedHosts = new HashSet<Domain>(domainsManager.Register(hostsToRegister.Values.ToArray<Domain>()));
            // Returned hosts failed to register (collided with other hosts or were torn off due to allocation lack of id's)...

            if (failedHosts.Count > 0)
                dataInstance.TraceEvent(TraceEventType.Warning, 0,
                    "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: faield to register {0} hosts.", failedHosts.Count);

            // Restore the snapshotted part of each registered host..
            var registeredHosts = 
                hostsToRegister.Where(pair => pair.Value != null && !failedHosts.Contains(pair.Value));
            // Hosts that failed to register are skipped, so their snapshotted metadata is never
            // copied onto them.
            foreach (KeyValuePair<SnapshottedHost, Host> pair in registeredHosts)
            {
                RestoreHost(pair.Key, pair.Value); // Restore host's static part..
            }
        }

        private static void RestoreHost(SnapshottedHost snapshottedHost, Host registeredHost)
        {
            // Copy metadata (don't overwrite subdomains, we build'em)..
            snapshottedHost.CopyResource(registeredHost);
            // Set after the metadata copy so a snapshotted status never survives; restored hosts
            // start Unknown and are therefore treated as monitored.
            registeredHost.NetStatus = NetworkStatus.Unknown; // User-setable non-restorable.
        }

        #endregion

        #region Private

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
        #endregion
    }
}

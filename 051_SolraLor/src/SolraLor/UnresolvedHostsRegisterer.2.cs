using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;
namespace SolraLor
{
    internal sealed class UnresolvedHostsRegisterer : DisposableObject
    {
        /// <summary>
        /// Unresolved hosts that were populated in the constructor.
        /// </summary>
        private SnapshottedHost[] unresolvedHosts;

        /// <summary>
        /// Constructs a <see cref="UnresolvedHostsRegisterer"/> with the unresolved ones of the given <see cref="SnapshottedHost"/>s.
        /// </summary>
        /// <param name="snapshottedHosts"><see cref="SnapshottedHost"/>s to populate with.</param>
        public UnresolvedHostsRegisterer(SnapshottedHost[] snapshottedHosts)
        {
            // The unresolved subset is taken once, here; later changes to the resolved state of
            // these hosts are not seen.
            unresolvedHosts = (from snapshottedHost in snapshottedHosts
                                        where !snapshottedHost.IsResolved
                                        select snapshottedHost).ToArray();
        }

        /// <summary>
        /// Trace source for <see cref="UnresolvedHostsRegisterer"/> class.
        /// </summary>
        internal static readonly TraceSource Tracer = NetManager.parentUri;

        /// <summary>
        /// Register domains with current domains manager.
        /// </summary>
        public void RegisterUnresolvedHosts(DomainsManager domainsManager)
        {
            // Unresolved hosts with a null Host are dropped by ToHostClones.
            var hostClones = unresolvedHosts.ToHostClones();
            Tracer.TraceEvent(
                TraceEventType.Information, 0,
                "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.",
                new object[] { hostClones.Count });

            // Register returns the domains that failed to register, and network info is not copied
            // onto those.
            var failedDomains = new HashSet<Domain>(domainsManager.Register(hostClones.Values.ToArray<Domain>()));
            if (failedDomains.Count > 0)
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0,
                    "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: faield to register {0} hosts.",
                    new object[] { failedDomains.Count });
            }

            foreach (var pair in hostClones.Where(pair => pair.Value != null && !failedDomains.Contains(pair.Value)))
            {
                CopyNetworkInfo(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Copies network information before resolution.
        /// </summary>
        /// <param name="snapshottedHost">Snapshotted host the registered clone was built from.</param>
        /// <param name="host">Registered clone of the host.</param>
        private static void CopyNetworkInfo(SnapshottedHost snapshottedHost, Host host)
        {
            // Network info is copied first; the status is then set to Unknown, so the status
            // copied from the snapshot is replaced.
            snapshottedHost.UncheckStream(host);
            host.NetStatus = NetworkStatus.Unknown;
        }

        /// <summary>
        /// Clears registered <see cref="Host"/> field
        /// </summary>
        /// <param name="canDisposeManagedResources">see DisposableObject</param>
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
    }
}

/*
 * Registers clones of the snapshotted hosts that were not resolved to any registered host, then
 * binds each successfully registered clone back to its snapshot. Unresolved hosts are picked once,
 * in the constructor, so ClonePciture works on that fixed array. The clones are taken from
 * ReplaceContext, which skips hosts without a Host object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Registers clones of the snapshotted hosts that have not been resolved.
    /// </summary>
    internal sealed class TemplateType : DisposableObject
    {
        /// <summary>
        /// Shares its trace source with NetManager.rootVersion, so messages go to the same
        /// listeners.
        /// </summary>
        internal static readonly TraceSource dataLength = NetManager.rootVersion;
        private SnapshottedHost[] unresolvedHosts;

        public TemplateType(SnapshottedHost[] snapshottedHosts)
        {
            unresolvedHosts =
                snapshottedHosts.Where(host => !host.IsResolved).ToArray();
        }

        public void ClonePciture(DomainsManager domainsManager)
        {
            Dictionary<SnapshottedHost, Host> clones = unresolvedHosts.ReplaceContext();
            dataLength.TraceEvent(TraceEventType.Information, 0,
                "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.", clones.Count);
            // Register returns the domains it could not register; keeping them in a set makes the
            // membership test below quick.
            var failedDomains = new HashSet<Domain>(domainsManager.Register(clones.Values.ToArray<Domain>()));
            if (failedDomains.Count > 0)
            {
                dataLength.TraceEvent(TraceEventType.Warning, 0,
                    "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: faield to register {0} hosts.", failedDomains.Count);
            }
            // Only clones that exist and were registered are bound; for example, with 3 clones and
            // 1 failure, 2 snapshots are updated.
            foreach (var pair in clones.Where(pair => pair.Value != null && !failedDomains.Contains(pair.Value)))
            {
                ApplyRegisteredHost(pair.Key, pair.Value);
            }
        }

        private static void ApplyRegisteredHost(SnapshottedHost snapshottedHost, Host host)
        {
            snapshottedHost.ChangeOptions(host);
            // Each newly bound host starts with Unknown network status.
            host.NetStatus = NetworkStatus.Unknown;
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // After disposal ClonePciture has no host array to work from.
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

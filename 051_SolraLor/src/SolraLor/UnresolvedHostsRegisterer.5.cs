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
    /// <summary>
    /// A disposable resolver that ensures all unresolved snapshotted hosts
    /// have been resolved to a host that has been registered in the provided domain manager.
    /// <para>Implements the <see cref="PRIRORA.UtilsLib.DisposableObject"/>.</para>
    /// </summary>
    internal sealed class UnresolvedHostsRegisterer : DisposableObject
    {
        internal static readonly TraceSource Tracer = NetManager.valuesDisposed;

        /// <summary>
        /// The unresolved hosts to look at
        /// </summary>
        private SnapshottedHost[] unresolvedHosts;

        /// <summary>
        /// Constructs given all snapshotted hosts; only the unresolved ones are kept.
        /// </summary>
        /// <param name="snapshottedHosts">the snapshotted hosts</param>
        public UnresolvedHostsRegisterer(SnapshottedHost[] snapshottedHosts) 
        {
            // Only unresolved hosts are kept; resolved ones are left to the serializer.
            unresolvedHosts = snapshottedHosts.Where(snapshottedHost => snapshottedHost.IsResolved == false).ToArray();
        }

        /// <summary>
        /// Potentially all unresolved hosts have now been resolved.
        /// </summary>
        /// <param name="domainsManager">the host manager to which to register now resolved hosts.</param>
        public void RegisterUnresolvedHosts(DomainsManager domainsManager)
        {
            // Unresolved hosts with a null Host get no clone and are never registered.
            var hostsToRegister = unresolvedHosts.ToHostClones();
            Tracer.TraceEvent(TraceEventType.Information, 0, "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.", hostsToRegister.Count);
            // Register returns the domains it could not register; a set makes the per-host lookup
            // below constant time.
            var failedDomains = new HashSet<Domain>(domainsManager.Register(hostsToRegister.Values.ToArray<Domain>()));
            if (failedDomains.Count > 0)
            {
                Tracer.TraceEvent(TraceEventType.Warning, 0, "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: faield to register {0} hosts.", failedDomains.Count);
            }
            // Only clones that registered successfully are resolved; failed hosts stay unresolved.
            foreach (var pair in hostsToRegister.Where(entry => entry.Value != null && !failedDomains.Contains(entry.Value)))
            {
                ResolveHost(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Resolve the specified snapshotted host to the registered host.
        /// </summary>
        /// <param name="snapshottedHost">the snapshotted host</param>
        /// <param name="host">the registered host</param>
        private static void ResolveHost(SnapshottedHost snapshottedHost, Host host)
        {
            snapshottedHost.ExtractDrive(host);
            // Status is set to Unknown so a newly registered host is not taken as online until its
            // real status is known.
            host.NetStatus = NetworkStatus.Unknown;
        }

        /// <summary>
        /// Dispose of any used resources and reset/clear this instance.
        /// </summary>
        /// <param name="canDisposeManagedResources">true to dispose of managed resources - false to ignore this call.</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // Nulling the array only on explicit dispose lets the snapshotted hosts be
                    // collected; the base dispose still runs in the finally block.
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

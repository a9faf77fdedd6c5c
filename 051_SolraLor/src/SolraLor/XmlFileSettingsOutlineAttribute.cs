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
    /// This class registers the unresolved hosts of a snapshot.
    /// </summary>
    internal sealed class XmlFileSettingsOutlineAttribute : DisposableObject
    {
        private SnapshottedHost[] unresolvedHosts;

        /// <summary>
        /// Construct a new object for registering the unresolved hosts.
        /// </summary>
        /// <param name="snapshottedHosts">The snapshotted hosts; only the unresolved ones are kept.</param>
        public XmlFileSettingsOutlineAttribute(SnapshottedHost[] snapshottedHosts)
        {
            // Only unresolved hosts are kept; resolved ones are handled elsewhere.
            this.unresolvedHosts = snapshottedHosts.Where(sh => !sh.IsResolved).ToArray();
        }
        
        #region TRACING

        /// <summary>
        /// Trace source for unresolved host registration.
        /// </summary>
        internal static readonly TraceSource Tracer = NetManager.lockCache;

        #endregion

        /// <summary>
        /// Register the unresolved hosts with the domains manager.
        /// </summary>
        /// <param name="domainsManager">DomainsManager to use for this method.</param>
        public void SortStubAndReplacePage(DomainsManager domainsManager)
        {
            // Entries whose snapshotted Host is null are dropped here, so the traced count may be
            // smaller than unresolvedHosts.
            Dictionary<SnapshottedHost, Host> toRegister = this.unresolvedHosts.SearchActivity();
            Tracer.TraceEvent(TraceEventType.Information, 0, "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.", toRegister.Count);

            // Register returns the domains it could not register; a set makes the lookups below
            // constant time.
            HashSet<Domain> couldNotRegister = new HashSet<Domain>(domainsManager.Register(toRegister.Values.ToArray<Domain>()));
            if (couldNotRegister.Count > 0)
                Tracer.TraceEvent(TraceEventType.Warning, 0, "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: faield to register {0} hosts.", couldNotRegister.Count);

            // Only hosts that registered get completion; failures are counted but left unattached.
            foreach (KeyValuePair<SnapshottedHost, Host> kvp in toRegister.Where(kvp => kvp.Value != null  &&  !couldNotRegister.Contains(kvp.Value)))
                CompleteRegistration(kvp.Key, kvp.Value);
        }

        /// <summary>
        /// Post resolution cleanup for a successfully registered host.
        /// </summary>
        /// <param name="snapshottedHost">The original snapshotted host.</param>
        /// <param name="host">The newly registered host.</param>
        private static void CompleteRegistration(SnapshottedHost snapshottedHost, Host host)
        {
            // The snapshotted host is attached to the new host before the status is reset.
            snapshottedHost.AttachWindow(host);

            // Reset the network status to unknown.
            host.NetStatus = NetworkStatus.Unknown;
        }

        /// <summary>
        /// Dispose of the managed and unamanaged resources held by this object.
        /// </summary>
        /// <param name="canDisposeManagedResources">Whether to dispose of managed resources.</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // Only the array reference is dropped; the hosts themselves are not disposed.
                if (canDisposeManagedResources)
                    unresolvedHosts = null;
            }
            finally
            {
                // In finally so the base disposal runs even if clearing the field throws.
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}

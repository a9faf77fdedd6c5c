/*
 * Registers clones of a resolved snapshotted host's subhosts under its registered host.
 * JoinActivatorAndDisconnectNetwork deep-clones the subhosts and passes the registered host to
 * each clone. It then drops clones whose address already has a domain in the domains manager and
 * registers the rest. The snapshotted host's own subhost collection is left untouched. The three
 * fields are held from construction until Dispose clears them, so registration must come before
 * disposal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Composition;
using Domains = PRIRORA.SolraLor.Domains;

namespace SolraLor
{
    /// <summary>
    /// A helper class that takes a snapshotted host and duplicates that host as many times as there are known
	/// addresses for this host in the current registry.
    /// </summary>
    internal sealed class StreamSetConditionInfo : EphemeralObject
    {
        #region Fields

        private Host registeredHost = null;
        private SnapshottedHost snapshottedHost = null;
        private Domains.DomainsManager domainsManager = null;

        #endregion Fields

        #region Constructors

        public StreamSetConditionInfo(SnapshottedHost activeManager, Domains.DomainsManager wrapperSet)
        {
            // RegisteredHost is checked before anything is stored; an unresolved host throws
            // ArgumentException, and the instance is never built.
            registeredHost = activeManager.RegisteredHost;
            if(registeredHost == null)
                throw new ArgumentException("Snapshotted host has not been resolved to a registered Host", "snapshottedHost");
            snapshottedHost = activeManager;
            domainsManager = wrapperSet;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Cast is lazy and throws InvalidCastException during enumeration if any subdomain is not
        /// a SubHost.
        /// </summary>
        private IEnumerable<SubHost> UncheckConnectionAndDisconnectNetwork => snapshottedHost.Host.SubDomains.Cast<PRIRORA.SolraLor.Domains.SubHost>();

        #endregion Properties

        #region Methods

        public void JoinActivatorAndDisconnectNetwork()
        {
            this.domainsManager.Register(RemoveFunctionAndDisconnectNetwork());
        }

        private Domains.Domain[] RemoveFunctionAndDisconnectNetwork()
        {
            // Clone subhosts; do not replace the collection in the host
            // because some of the subhosts may be resolvable.
            var clonedSubHosts = UncheckConnectionAndDisconnectNetwork.DeepClones().ToArray();
            NavigateAspectAndDisconnectNetwork(clonedSubHosts);

            // The address lookup runs after FreeNetworkAndDisconnectNetwork has been applied, so
            // it checks each clone as modified.
            return clonedSubHosts.Where(RegisterDirectoryAndDisconnectNetwork).ToArray();
        }

        private void NavigateAspectAndDisconnectNetwork(Domains.SubHost[] activeManager)
        {
            foreach (var sub in activeManager)
                sub.FreeNetworkAndDisconnectNetwork(registeredHost);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    registeredHost = null;
                    snapshottedHost = null;
                    domainsManager = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private bool RegisterDirectoryAndDisconnectNetwork(SubHost activeManager)
        {
            // True means no domain is registered at this address, so the clone is new to the
            // manager.
            return this.domainsManager.GetDomain(activeManager.Address) == null;
        }

        #endregion Methods
    }
}

using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// A service that registers copies of a snapshotted host's sub hosts under its registered host
    /// </summary>
    internal sealed class PageQueueActivityService : DisposableObject
    {
        private Host registeredHost;
        private PRIRORA.SolraLor.Snapshotting.SnapshottedHost snapshottedHost;
        private DomainsManager domainsManager;

        /// <summary>
        /// Ctor.
        /// </summary>
        /// <param name="snapshottedHost">The snapshotted instance of the registered host</param>
        /// <param name="domainsManager">The manager to register with</param>
        public PageQueueActivityService(PRIRORA.SolraLor.Snapshotting.SnapshottedHost snapshottedHost, DomainsManager domainsManager)
        {
            // Fails early so the other members never see a snapshotted host without a registered
            // host.
            registeredHost = snapshottedHost.RegisteredHost;
            if (registeredHost == null)
                throw new System.ArgumentException("Snapshotted host has not been resolved to a registered Host",
                    "snapshottedHost");

            this.snapshottedHost = snapshottedHost;
            this.domainsManager = domainsManager;
        }

        private IEnumerable<SubHost> SnapshottedSubHosts
        {
            // Get the sub hosts of the snapshotted host
            get
            {
                // Cast throws InvalidCastException if any sub domain is not a SubHost.
                return snapshottedHost.Host.SubDomains.Cast<SubHost>();
            }
        }

        /// <summary>Performs the activity for this service instance</summary>
        public void AllocateVectorAndClonePane()
        {
            domainsManager.Register(CreateHosts());
        }

        /// <summary>
        /// Creates copies of the snapshotted sub hosts, attached to the registered host
        /// </summary>
        /// <returns>Returns an array of the created hosts that are not registered yet</returns>
        private Domain[] CreateHosts()
        {
            // Works on deep clones so the snapshot's own sub hosts stay untouched.
            var list = SnapshottedSubHosts.DeepClones().ToArray();
            // Attaching must come before the registration check so each clone carries the address
            // it will have under the registered host.
            AttachToRegisteredHost(list);

            // Clones whose address the manager already holds are dropped, so running this twice
            // does not register duplicates.
            return list.Where(IsNotRegistered).ToArray<Domain>();
        }

        /// <summary>
        /// Attaches the copied sub hosts to the registered host
        /// </summary>
        /// <param name="subHosts">The copied sub hosts</param>
        private void AttachToRegisteredHost(SubHost[] subHosts)
        {
            foreach (var item in subHosts)
                item.DetachOptionsAndClonePane(registeredHost);
        }

        /// <summary>Disposes</summary>
        /// <param name="canDisposeManagedResources">If managed resources can be disposed</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // Drops references only; the host and manager remain owned by their callers.
                    registeredHost = null;
                    snapshottedHost = null;
                    domainsManager = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        /// <summary>Predicate function to determine whether a registered host should be created from the snapshotted host.</summary>
        private bool IsNotRegistered(SubHost subHost)
        {
            return domainsManager.GetDomain(subHost.Address) == null;
        }
    }
}

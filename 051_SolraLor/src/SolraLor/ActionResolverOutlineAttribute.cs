using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{   
    /// <summary>
    /// The <see cref="ActionResolverOutlineAttribute" /> object is used to extract the state of a resolved <see cref="SnapshottedHost" /> object
    /// and combine it with the state of a resolved <see cref="Host" /> object.  This class does not check to see whether
    /// the <see cref="SnapshottedHost" /> object being substituted in for the <see cref="Host" /> object is valid (or otherwise
    /// suitable for the substitution).
    /// </summary>
    internal sealed class ActionResolverOutlineAttribute : DisposableObject
    {
        /// <summary>
        /// Construct a new <see cref="ActionResolverOutlineAttribute" /> object.
        /// </summary>
        /// <param name="snapshottedHost">The source of the snapshotted data to resolve the <see cref="Host" /> object with - if not resolved, this is not a valid state to substitute with.</param>
        /// <param name="domainsManager">The object where the original <see cref="Host" /> object is stored.</param>
        public ActionResolverOutlineAttribute(SnapshottedHost snapshottedHost, DomainsManager domainsManager)
        {
            // Throws here when the snapshotted host is unresolved, so every other member can rely
            // on registeredHost being non-null.
            this.registeredHost = snapshottedHost.RegisteredHost;
            if (this.registeredHost == null)
                throw new ArgumentException("Snapshotted host has not been resolved to a registered Host", "snapshottedHost");

            this.snapshottedHost = snapshottedHost;
            this.domainsManager = domainsManager;
        }

        /// <summary>
        /// Gets an enumerable object containing all child <see cref="SubHost" />s of the snapshotted host.
        /// </summary>
        private IEnumerable<SubHost> SnapshottedSubHosts { get { return this.snapshottedHost.Host.SubDomains.Cast<SubHost>(); } }

        /// <summary>
        /// Register copies of the snapshotted subhosts under the registered <see cref="Host" /> object.
        /// </summary>
        public void UncheckMethodAndReplacePage()
        {
            // The returned domains, if any failed, are ignored here.
            this.domainsManager.Register(this.BuildSubHostsToRegister());
        }

        /// <summary>
        /// Clone the snapshotted subhosts and attach them to the registered <see cref="Host" /> object.
        /// </summary>
        /// <returns>An array of the cloned SubHosts that are not yet registered.</returns>
        private Domain[] BuildSubHostsToRegister()
        {
            // Clones are used so the snapshot's subhosts are not re-parented or registered
            // themselves.
            SubHost[] subHosts = SnapshottedSubHosts.DeepClones().ToArray();
            // Parents are set before the registration check, since the check reads each clone's
            // address.
            this.SetParents(subHosts);

            // Subhosts already registered at their address are skipped, so re-running does not
            // register duplicates.
            return subHosts.Where(this.IsNotRegistered).ToArray<Domain>();
        }

        /// <summary>
        /// Sets the parent of every <see cref="SubHost" /> to the <see cref="Host" /> object.
        /// </summary>
        /// <param name="subHosts">The array of <see cref="SubHost" /> objects to set the parent of.</param>
        private void SetParents(SubHost[] subHosts)
        {
            // Every clone is parented to the registered host, never to the snapshot's host.
            foreach (SubHost subHost in subHosts)
                subHost.ResolveIconAndReplacePage(this.registeredHost);
        }

        /// <summary>
        /// Dispose of the unmanaged resources, and those the managed resources where applicable.
        /// </summary>
        /// <param name="canDisposeManagedResources">Whether or not to dispose of managed resources in the method handler.</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // References are dropped so the objects can be collected; none of them is
                    // disposed.
                    this.registeredHost = null;
                    this.snapshottedHost = null;
                    this.domainsManager = null;
                }
            }
            finally
            {
                // Runs in finally so base cleanup happens even if clearing fields throws.
                base.Dispose(canDisposeManagedResources);
            }
        }

        /// <summary>
        /// Predicate used with LINQ to identify SubHost objects whose address is not yet registered.
        /// </summary>
        /// <param name="subHost">The SubHost in question.</param>
        /// <returns>Whether no domain is registered at the SubHost's address.</returns>
        private bool IsNotRegistered(SubHost subHost)
        {
            // A null lookup result means the address is free.
            return (this.domainsManager.GetDomain(subHost.Address) == null);
        }

        /// <summary>
        /// The <see cref="SnapshottedHost" /> object we want to extract data from.
        /// </summary>
        private SnapshottedHost snapshottedHost;

        /// <summary>
        /// The <see cref="DomainsManager" /> object to register the subhosts with.
        /// </summary>
        private DomainsManager domainsManager;

        /// <summary>
        /// The <see cref="Host" /> object to extract data into.
        /// </summary>
        private Host registeredHost;
    }
}

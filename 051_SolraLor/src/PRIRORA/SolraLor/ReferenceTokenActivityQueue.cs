using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    internal sealed class ReferenceTokenActivityQueue : DisposableObject
    {
        #region Private data members.
        /// <summary>
        /// Contains a registered host that <see cref="sourceHost"/> was resolved to.
        /// </summary>
        private Host registeredHost;

        /// <summary>
        /// Contains a snapshotted host whose sub-domains will be registered as <see cref="Domains.SubHost"/>s.
        /// </summary>
        private SnapshottedHost sourceHost;

        /// <summary>
        /// Contains a <see cref="Domains.DomainsManager"/> where <see cref="Domains.SubHost"/>s will be registered.
        /// </summary>
        private DomainsManager targetDomainsManager;
        #endregion

        #region Private properties.

        /// <summary>
        /// Gets <see cref="sourceHost"/>'s host sub-domains casted to a <see cref="Domains.SubHost"/> enumeration.
        /// </summary>
        private IEnumerable<SubHost> SubHosts => sourceHost.Host.SubDomains.Cast<SubHost>();
        #endregion

        #region Constructor.

        /// <summary>
        /// Constructs a new <see cref="ReferenceTokenActivityQueue"/> for registering <paramref name="snapshottedHost"/>'s sub-hosts in <paramref name="domainsManager"/>.
        /// </summary>
        /// <exception cref="ArgumentException"><paramref name="snapshottedHost"/> has not been resolved to a registered host.</exception>
        /// <param name="snapshottedHost">The snapshotted host with <see cref="Domains.SubHost"/>s.</param>
        /// <param name="domainsManager">The <see cref="Domains.DomainsManager"/> where <see cref="Domains.SubHost"/>s will be registered.</param>
        public ReferenceTokenActivityQueue(SnapshottedHost snapshottedHost, DomainsManager domainsManager)
        {
            // Fails early when the snapshot was never resolved, since sub-hosts have nothing to
            // attach to.
            registeredHost = snapshottedHost.RegisteredHost ?? throw new ArgumentException("Snapshotted host has not been resolved to a registered Host", nameof(snapshottedHost));

            sourceHost = snapshottedHost;
            targetDomainsManager = domainsManager;
        }
        #endregion

        #region Public methods.

        /// <summary>
        /// Clones <see cref="sourceHost"/>'s <see cref="Domains.SubHost"/>s, attaches them to the registered host and registers those not yet registered in <see cref="targetDomainsManager"/>.
        /// </summary>
        public void UncheckMemoryAndFindStore() => targetDomainsManager.Register(BuildUnregisteredSubHosts());
        #endregion

        #region Private functions.

        /// <inheritdoc cref="UncheckMemoryAndFindStore"/>
        private Domain[] BuildUnregisteredSubHosts()
        {
            // Sub-hosts are cloned so the snapshot's own objects are never attached to or
            // registered with the live host.
            var clonedSubHosts = SubHosts.DeepClones().ToArray();
            // Attaching happens before the registered check, so even clones that are filtered out
            // are already attached to the registered host.
            AttachToRegisteredHost(clonedSubHosts);


            // Sub-hosts whose address is already in the manager are skipped, so running twice does
            // not register duplicates.
            return clonedSubHosts
                .Where(IsNotRegistered)
                .ToArray<Domain>();
        }

        /// <summary>
        /// Attaches each of <paramref name="subHosts"/> to <see cref="registeredHost"/>.
        /// </summary>
        /// <param name="subHosts">The sub-hosts to attach.</param>
        private void AttachToRegisteredHost(SubHost[] subHosts)
        {
            foreach (var sub in subHosts)
                sub.CloseBuilderAndFindStore(registeredHost);
        }
        #endregion

        #region Overridden methods.

        /// <summary>
        /// Called when current instance is no longer of interest.
        /// </summary>
        /// <param name="canDisposeManagedResources">
        /// <see langword="True"/> if called to release managed resources, <see langword="false"/> otherwise.<br/> <br/> <br/>
        /// </param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (!canDisposeManagedResources) return;

                // Only managed references are cleared; on finalizer calls nothing is touched and
                // the base still runs.
                registeredHost = null;
                sourceHost = null;
                targetDomainsManager = null;
            }
            finally { base.Dispose(canDisposeManagedResources); }
        }
        #endregion

        #region Delegates.

        /// <summary>
        /// Returns <see langword="true"/> if a sub-host (<paramref name="subHost"/>'s address) isn't registered in <see cref="targetDomainsManager"/>, <see langword="false"/> otherwise.
        /// </summary>
        /// <param name="subHost">The <see cref="Domains.SubHost"/> whose address to check.</param>
        private bool IsNotRegistered(SubHost subHost) => targetDomainsManager.GetDomain(subHost.Address) == null;
        #endregion
    }
}

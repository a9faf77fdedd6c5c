using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Registers the sub-hosts of a snapshotted host under the host it was resolved to.
    /// </summary>
    internal sealed class SubHostRegistrar : DisposableObject
    {
        private Host registeredHost;
        private SnapshottedHost snapshottedHost;
        private DomainsManager domainsManager;

        public SubHostRegistrar(SnapshottedHost snapshottedHost, DomainsManager domainsManager)
        {
            registeredHost = snapshottedHost.RegisteredHost;
            // Only a resolved host can take sub-hosts, so construction fails early when there is
            // nothing to attach them to.
            if (registeredHost == null)
            {
                throw new System.ArgumentException(
                    "Snapshotted host has not been resolved to a registered Host", "snapshottedHost");
            }
            this.snapshottedHost = snapshottedHost;
            this.domainsManager = domainsManager;
        }

        /// <summary>
        /// The sub-domains of the snapshotted host, as sub-hosts.
        /// </summary>
        private IEnumerable<SubHost> SnapshottedSubHosts => snapshottedHost.Host.SubDomains.Cast<SubHost>();

        /// <summary>
        /// Registers copies of the sub-hosts of the snapshotted host this instance was constructed with
        /// that are not yet known to the domains manager.
        /// </summary>
        public void RegisterSubHosts()
        {
            // Sub-hosts that are already registered are left as they are and are not registered a
            // second time.
            domainsManager.Register(PrepareUnregisteredSubHosts());
        }

        /// <summary>
        /// Clones the snapshotted sub-hosts, attaches them to the registered host and returns those not yet registered.
        /// </summary>
        /// <returns>Sub-hosts not yet registered.</returns>
        private Domain[] PrepareUnregisteredSubHosts()
        {
            // Clones are attached so that the snapshot's own sub-hosts are not changed.
            SubHost[] subHosts = DeepCloneableExtensions.DeepClones(SnapshottedSubHosts).ToArray();
            AttachToRegisteredHost(subHosts);
            // The registration check runs after attaching, so it looks up the clone's address as
            // it is once attached.
            return subHosts.Where(IsUnregistered).ToArray<Domain>();
        }

        private void AttachToRegisteredHost(SubHost[] subHosts)
        {
            foreach (var subHost in subHosts)
            {
                subHost.SelectBuilderAndReplaceBuilder(registeredHost);
            }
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
                    // After disposal the fields are null, so any later call fails.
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

        private bool IsUnregistered(SubHost subHost)
        {
            return domainsManager.GetDomain(subHost.Address) == null;
        }
    }
}

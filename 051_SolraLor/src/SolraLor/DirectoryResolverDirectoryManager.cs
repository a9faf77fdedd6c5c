namespace SolraLor
{
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Snapshotting;
    using PRIRORA.UtilsLib;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The object used to populate a DomainsManager instance with domains from a registered SnapshottedHost object.
    /// </summary>
    internal sealed class DirectoryResolverDirectoryManager : DisposableObject
    {
        private Host registeredHost;
        private SnapshottedHost snapshottedHost;
        private DomainsManager domainsManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryResolverDirectoryManager"/> class.
        /// </summary>
        /// <param name="snapshottedHost">The registered snapshotted host from which to replace a DomainsManager instance with it's domains.</param>
        /// <param name="domainsManager">The domains manager to replace.</param>
        public DirectoryResolverDirectoryManager(SnapshottedHost snapshottedHost, DomainsManager domainsManager)
        {
            // The registered host is read first so the constructor fails before any field is set
            // for an unresolved host.
            this.registeredHost = snapshottedHost.RegisteredHost;
            if (this.registeredHost == null)
            {
                throw new ArgumentException("Snapshotted host has not been resolved to a registered Host", "snapshottedHost");
            }

            this.snapshottedHost = snapshottedHost;
            this.domainsManager = domainsManager;
        }

        /// <summary>
        /// Gets the Domains from the snapshotted host.
        /// </summary>
        private IEnumerable<SubHost> SnapshottedSubDomains => this.snapshottedHost.Host.SubDomains.Cast<SubHost>();

        /// <summary>
        /// Re-populates the specified instance of a domains manager object from stored data.
        /// </summary>
        /// <remarks>
        /// Any domain successfully registered from this snapshotted object will be assigned to the parent host
        /// rather than the configuration registered host.
        /// </remarks>
        public void CheckStubAndReplaceDomain()
        {
            this.domainsManager.Register(this.BuildDomainsToRegister());
        }

        /// <summary>
        /// Clones the snapshotted sub-domains, assigns them to the registered host and keeps those not yet registered.
        /// </summary>
        /// <returns>Domain, that is SubHost Based Array</returns>
        private Domain[] BuildDomainsToRegister()
        {
            // Deep clones are taken so that reassigning the owner host changes the copies, not the
            // sub-domains held by the snapshot.
            var FirstCollectionRegisterDataArray = this.SnapshottedSubDomains.DeepClones().ToArray();
            // Owners must be reassigned before the registration check, so every returned domain
            // already points at the registered host.
            this.AssignToRegisteredHost(FirstCollectionRegisterDataArray);

            // Sub-domains whose address is already in the domains manager are skipped, so an
            // existing domain is never registered twice.
            return FirstCollectionRegisterDataArray
                .Where(this.IsNotRegistered)
                .ToArray();
        }

        /// <summary>
        /// Assigns the specified sub-domains to the registered host.
        /// </summary>
        private void AssignToRegisteredHost(SubHost[] subDomains)
        {
            foreach (var subDomain in subDomains)
            {
                subDomain.RemoveReferenceAndReplaceDomain(this.registeredHost);
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // References are dropped so the manager, snapshot and host can be collected
                    // even if this object is kept.
                    this.registeredHost = null;
                    this.snapshottedHost = null;
                    this.domainsManager = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        private bool IsNotRegistered(SubHost subDomain)
        {
            // A null lookup means the address has no domain yet.
            return this.domainsManager.GetDomain(subDomain.Address) == null;
        }
    }
}

using System;
using System.Collections.Generic;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Extensions;
using PRIRORA.UtilsLib.Serialization;
using System.Diagnostics.Contracts;
using System.Linq;

namespace SolraLor
{
    /// <summary>
    /// Produces a localized host resolver for a given <see cref="SnapshottedHost"/> instance and a <see cref="DomainsManager"/> instance.
    /// Resumes snapshotted subdomain registrations.
    /// </summary>
    internal sealed class ServerQueueMemoryResolver : DisposableObject
    {
        private Host registeredHost;
        private SnapshottedHost snapshottedHost;
        private DomainsManager domainsManager;
        #region Construction

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        /// <param name="snapshottedHost">Snapshotted host object instance to restore.</param>
        /// <param name="domainsManager">Domains manager to register into.</param>
        /// <exception cref="ArgumentException">If snapshotted host's registered host is not resolved.</exception>
        public ServerQueueMemoryResolver(SnapshottedHost snapshottedHost, DomainsManager domainsManager)
        {
            registeredHost = snapshottedHost.RegisteredHost;
            // A host without a registered counterpart cannot own restored subdomains, so
            // construction fails early rather than later during binding.
            if (registeredHost == null) throw new ArgumentException("Snapshotted host has not been resolved to a registered Host", "snapshottedHost");

            this.snapshottedHost = snapshottedHost;
            this.domainsManager = domainsManager;
        }

        #endregion

        #region Public

        /// <summary>
        /// Restores local registration.
        /// </summary>
        public void BatchBuildFileAndJoinDirectory()
        {
            // Only subdomains missing from the manager are registered, which keeps a repeat
            // restore from registering existing subdomains twice.
            domainsManager.Register(RestoreSubdomains());
        }

        #endregion

        #region Private

        private IEnumerable<SubHost> SnapshottedSubdomains { get { return snapshottedHost.Host.SubDomains.Cast<SubHost>(); } }

        private Domain[] RestoreSubdomains()
        {
            // Enumerate current host's subdomains and restore their registrations..
            var pendingSubdomains = SnapshottedSubdomains.DeepClones().ToArray();
            // Binding must happen before the unregistered filter, so the clones carry the
            // registered host, not the snapshotted one.
            BindToRegisteredHost(pendingSubdomains);
            // A clone counts as unregistered when the manager has no domain at its address.
            return pendingSubdomains.Where(IsUnregistered).ToArray<Domain>();
        }

        private void BindToRegisteredHost(SubHost[] pendingSubdomains)
        {
            foreach (var pendingSubdomain in pendingSubdomains) pendingSubdomain.OpenActionAndJoinDirectory(registeredHost);
        }

        /// <summary>
        /// Dropping the references lets the manager and hosts be collected even if this object is
        /// still held.
        /// </summary>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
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

        private bool IsUnregistered(SubHost subdomain)
        {
            return domainsManager.GetDomain(subdomain.Address) == null;
        }

        #endregion

    }
}

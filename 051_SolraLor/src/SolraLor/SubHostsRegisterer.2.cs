/*
 * Registers deep clones of a snapshotted host's subdomains under the registered host that the
 * snapshotted host resolved to. The constructor rejects a snapshotted host that has no
 * RegisteredHost. Register clones the subdomains, reparents each clone to the registered host,
 * drops clones whose address already has a domain, and registers the rest in a single call.
 * Dispose drops the held references.
 */
namespace SolraLor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Snapshotting;
    using PRIRORA.UtilsLib;

    using Host = PRIRORA.SolraLor.Domains.Host;

    internal sealed class SubHostsRegisterer : DisposableObject
    {
        private Host registeredHost;
        private SnapshottedHost snapshottedHost;
        private DomainsManager domainsManager;
        public SubHostsRegisterer(SnapshottedHost snapshottedHost, DomainsManager domainsManager)
        {
            this.registeredHost = snapshottedHost.RegisteredHost;
            // A snapshotted host without a registered host throws here; a null snapshottedHost
            // fails earlier, when RegisteredHost is read.
            if (this.registeredHost == null)
            {
                throw new ArgumentException("Snapshotted host has not been resolved to a registered Host", "snapshottedHost");
            }
            this.snapshottedHost = snapshottedHost;
            this.domainsManager = domainsManager;
        }

        private IEnumerable<SubHost> SnapshottedSubHosts
        {
            get
            {
                // Cast throws InvalidCastException during enumeration if any subdomain is not a
                // SubHost.
                return this.snapshottedHost.Host.SubDomains.Cast<SubHost>();
            }
        }

        public void Register()
        {
            this.domainsManager.Register(this.BuildSubHostsToRegister());
        }

        private Domain[] BuildSubHostsToRegister()
        {
            // ToArray fixes a single set of clones. Without it, reparenting and filtering would
            // each enumerate and act on separate fresh clones.
            var subDomains = this.SnapshottedSubHosts.DeepClones().ToArray();
            this.ReparentSubHosts(subDomains);
            // The filter runs after reparenting and checks each clone's address against the
            // domains manager at this moment.
            return subDomains.Where(this.IsUnregistered).ToArray<Domain>();
        }

        private void ReparentSubHosts(SubHost[] subHosts)
        {
            foreach (var subHost in subHosts)
            {
                subHost.EditConfigAndDeleteImage(this.registeredHost);
            }
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            // The finally block guarantees the base disposal runs even if clearing the fields
            // throws.
            try
            {
                if (canDisposeManagedResources)
                {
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

        private bool IsUnregistered(SubHost subHost)
        {
            // A clone is skipped, not replaced, when any domain is already registered at its
            // address.
            return this.domainsManager.GetDomain(subHost.Address) == null;
        }
    }
}

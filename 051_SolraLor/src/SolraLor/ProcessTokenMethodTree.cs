using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Helper class for the RegisterSnapshotMembers method.
    /// </summary>
    internal sealed class ProcessTokenMethodTree : DisposableObject
    {
        /// <summary>
        /// Captured at construction so a host without a registered host is rejected up front rather
        /// than during registration.
        /// </summary>
        private Host registeredHost;
        private SnapshottedHost snapshottedHost;
        private DomainsManager domainsManager;

        /// <summary>
        /// Create the instance, with a snapshotted host to register in terms of a domains manager.
        /// </summary>
        /// <param name="snapshottedHost">The fully resolved snapshotted host which needs to be registered.</param>
        /// <param name="domainsManager">The domains manager to register in terms of.</param>
        public ProcessTokenMethodTree(SnapshottedHost snapshottedHost, DomainsManager domainsManager)
        {
            registeredHost = snapshottedHost.RegisteredHost;
            // Registration requires a resolved host; an unresolved one fails here with an
            // ArgumentException.
            if (registeredHost == null)
                throw new ArgumentException("Snapshotted host has not been resolved to a registered Host", "snapshottedHost");

            this.snapshottedHost = snapshottedHost;
            this.domainsManager = domainsManager;
        }

        //   Select all the sub-domains of the snapshotted host.
        private IEnumerable<SubHost> SubHosts
        {
            // Cast throws if any sub-domain is not a SubHost.
            get { return snapshottedHost.Host.SubDomains.Cast<SubHost>(); }
        }

        /// <summary>
        /// Include the unregistered sub-domains of the snapshotted host into the domains manager.
        /// </summary>
        public void ChangeIconAndPublishLine()
        {
            domainsManager.Register(GetSubDomainsToRegister());
        }

        //   Called by Register to produce the sub-domain collection to register.
        private Domain[] GetSubDomainsToRegister()
        {
            //   Take a snapshot of the host's sub-domains.
            SubHost[] result = SubHosts
            //   Clone the host's sub-domains (otherwise the actual sub-domains get registered).
                .DeepClones()
                .ToArray();

            // Clones are attached to the registered host before the registered check, so lookups
            // use the clones' state after attachment.
            AttachToRegisteredHost(result);

            // Sub-domains already known to the domains manager are skipped, so repeated calls do
            // not register duplicates.
            return result.Where(IsUnregistered).ToArray<Domain>();
        }

        private void AttachToRegisteredHost(SubHost[] subHosts)
        {
            foreach (SubHost child in subHosts)
                child.ClearDockingPaneAndPublishLine(registeredHost);
        }

        /// <summary>
        /// Dispose of the instance.
        /// </summary>
        /// <param name="canDisposeManagedResources">If true dispose *managed* resources, otherwise don't.</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                //   If the process is exiting it is optimal for performance to leave the memory to be reaped by the GC at
                //   application exit; explicitly dispsoing is more expensive, especially when the program is already exiting.
                if (canDisposeManagedResources)
                {
                    // References are cleared only on explicit disposal; the base disposal always
                    // runs, even if clearing throws.
                    registeredHost = null;
                    snapshottedHost = null;
                    domainsManager = null;
                }
            }

            finally { base.Dispose(canDisposeManagedResources); }
        }

        private bool IsUnregistered(SubHost subHost)
        {
            // A sub-domain counts as unregistered only when the manager returns no domain for its
            // address.
            return domainsManager.GetDomain(subHost.Address) == null;
        }
    }
}

/*
 * Registers the subhosts listed in a snapshotted host that the domain manager does not yet know
 * about. It clones the snapshot's subhosts so the snapshot itself is not modified, and points each
 * clone at the already registered host. It then registers only the clones whose address has no
 * domain yet. The snapshotted host must already be resolved to a registered host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class MissingSubHostsRegisterer : DisposableObject
    {
        private Host m_registeredHost;
        private SnapshottedHost m_snapshottedHost;
        private DomainsManager m_domainsManager;

        public MissingSubHostsRegisterer(SnapshottedHost snapshottedHost, DomainsManager domainsManager)
        {
            // Construction fails with ArgumentException unless the snapshot is already resolved to
            // a registered host.
            m_registeredHost = snapshottedHost.RegisteredHost;
            if (m_registeredHost == null)
            {
                throw new ArgumentException("Snapshotted host has not been resolved to a registered Host", "snapshottedHost");
            }

            m_snapshottedHost = snapshottedHost;
            m_domainsManager = domainsManager;
        }

        /// <summary>
        /// Cast throws InvalidCastException if the snapshot host has a subdomain that is not a
        /// SubHost.
        /// </summary>
        private IEnumerable<SubHost> RawSubHosts => m_snapshottedHost.Host.SubDomains.Cast<SubHost>();

        public void RegisterMissingSubHosts()
        {
            m_domainsManager.Register(SubHosts());
        }

        private Domain[] SubHosts()
        {
            // The clones are attached before the filter runs, so the lookup uses each clone's
            // address after attachment.
            var subhosts = RawSubHosts.DeepClones().ToArray();
            AttachToRegisteredHost(subhosts);
            return subhosts.Where(IsNotRegistered).ToArray<Domain>();
        }

        private void AttachToRegisteredHost(SubHost[] subHosts)
        {
            foreach (var subHost in subHosts)
            {
                subHost.RemoveAssistantAndAddCommand(m_registeredHost);
            }
        }

        /// <summary>
        /// Dispose drops the three references, so the registration methods cannot be used after it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    m_registeredHost = null;
                    m_snapshottedHost = null;
                    m_domainsManager = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private bool IsNotRegistered(SubHost toFilter)
        {
            return m_domainsManager.GetDomain(toFilter.Address) == null;
        }
    }
}

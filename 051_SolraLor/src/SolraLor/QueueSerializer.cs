/*
 * Registers the subhosts of a snapshotted host under the registered host it was resolved to. The
 * constructor rejects an unresolved host; Unregister takes the snapshotted host's subdomains as
 * SubHosts, copies them with DeepClones, binds each copy to the registered host through
 * RegisterBookmark, and passes the domains manager only copies whose address no domain yet holds.
 * Dispose clears all three references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// 	Used for reconstructing an host from their snapshot counterpart.
	/// </summary>
	internal sealed class QueueSerializer : DisposableObject
	{
		public QueueSerializer(SnapshottedHost snapshottedHost, DomainsManager domainsManager)
		{
		    registeredHost = snapshottedHost.RegisteredHost;
            // Fails fast with an ArgumentException naming snapshottedHost, since
            // BindToRegisteredHost hands this host to every cloned subhost.
            if (registeredHost == null)
            {
                throw new ArgumentException("Snapshotted host has not been resolved to a registered Host",
                    "snapshottedHost");
            }
		    this.snapshottedHost = snapshottedHost;
		    this.domainsManager = domainsManager;
		}

        private IEnumerable<SubHost> SubHosts
        {
            // Cast throws InvalidCastException if any subdomain is not a SubHost.
            get { return Enumerable.Cast<SubHost>(snapshottedHost.Host.SubDomains); }
        }

		public void Unregister()
		{
		    domainsManager.Register(GetSubHostsToRegister());
        }

		/// <summary>
		/// 	Returns the subhosts of this host instance with their final registration addresses.
		/// </summary>
		/// <returns> </returns>
		private Domain[] GetSubHostsToRegister()
        {
            var hosts = SubHosts.DeepClones().ToArray();
		    BindToRegisteredHost(hosts);
		    // Copies whose address already maps to a domain are dropped, so existing registrations
		    // are not repeated.
		    return hosts.Where(IsUnregistered).ToArray<Domain>();
        }

        private void BindToRegisteredHost(SubHost[] hosts)
        {
            foreach (var subhost in hosts)
            {
                subhost.RegisterBookmark(registeredHost);
            }
        }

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

		/// <summary>
		/// 	Determines the validity of a cloned subhost
		/// </summary>
		/// <param name="subhost"> </param>
		/// <returns> </returns>
		private bool IsUnregistered(SubHost subhost)
		{
            return domainsManager.GetDomain(subhost.Address) == null;
		}

        private Host registeredHost;
        private SnapshottedHost snapshottedHost;
        private DomainsManager domainsManager;
	}
}

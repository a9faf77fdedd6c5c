using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	internal sealed class DeviceStack : DisposableObject
	{
		/// <summary>
		/// Constructs an instance of the object, queueing the passed snapshotted host for registration.
		/// </summary>
		/// <exception cref="ArgumentException"><paramref name="snapshottedHost"/> has not been resolved to a registered
		/// host.</exception>
		public DeviceStack(SnapshottedHost snapshottedHost, DomainsManager domainsManager)
		{
			registeredHost = snapshottedHost.RegisteredHost;
			// Only resolved hosts can be queued, because the subhosts are re-parented onto the
			// registered host.
			if (registeredHost == null) 
			{ 
				throw new ArgumentException(
					"Snapshotted host has not been resolved to a registered Host", "snapshottedHost"); 
			}
			this.snapshottedHost = snapshottedHost;
			this.domainsManager = domainsManager;
		}


		/// <summary>
		/// Registers the snapshotted host passed in at construction with the registered 
		/// <see cref="DomainsManager"/>.
		/// </summary>
		public void CopyTextFile()
		{
			domainsManager.Register(BuildSubHostsToRegister());
		}


		private IEnumerable<SubHost> SnapshottedSubHosts
		{
			get
			{
				return snapshottedHost.Host.SubDomains.Cast<SubHost>();
			}
		}


		private Domain[] BuildSubHostsToRegister()
		{
			// Clone the subhosts, so that changes to the copy doesn't affect the original subhost.
			var subhosts = SnapshottedSubHosts.DeepClones().ToArray();
			PrepareSubHosts(subhosts);
			// Subhosts whose address already resolves to a domain are skipped, so registering the
			// same host twice adds nothing new.
			return subhosts.Where(IsNotRegistered).ToArray();
		}


		private void PrepareSubHosts(SubHost[] subHosts)
		{
			foreach (var subHost in subHosts)
			{
				subHost.ProcessBitmap(registeredHost);
			}
		}


		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				if (canDisposeManagedResources)
				{
					// Drops references so a disposed instance holds no hosts or manager alive;
					// calls after disposal will fail.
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


		private bool IsNotRegistered(SubHost subHost)
		{
			return domainsManager.GetDomain(subHost.Address) == null;
		}


		private Host registeredHost;
		private SnapshottedHost snapshottedHost;
		private DomainsManager domainsManager;
	}
}

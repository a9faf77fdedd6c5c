using System.Collections.Generic;
using System.Linq;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	/// <summary>
	/// Clones a snapshotted host's sub-hosts onto its registered host and registers the clones that
	/// are not yet in the registry.
	/// </summary>
	internal sealed class ToSnapshotConverter : DisposableObject
	{
		private Host source;
		private SnapshottedHost destination;
		private DomainsManager registry;

		// Construction and destruction

		/// <exception cref="T:System.ArgumentException">
		/// <paramref name="snapshottedHost" /> has not been resolved
		/// </exception>
		/// <param name="snapshottedHost">Must conserve its <see cref="SnapshottedHost.RegisteredHost" /></param>
		/// <param name="registry">Must not be null</param>
		public ToSnapshotConverter(SnapshottedHost snapshottedHost, DomainsManager registry)
		{
			// RegisteredHost is null until the snapshotted host is resolved, so an unresolved host
			// fails here and not later during registration.
			this.source = snapshottedHost.RegisteredHost;
			if (this.source == null)
				throw new System.ArgumentException("Snapshotted host has not been resolved to a registered Host", nameof(snapshottedHost));
			this.destination = snapshottedHost;
			this.registry = registry;
		}

		// Private members

		private IEnumerable<SubHost> SourceSubHosts => this.destination.Host.SubDomains.Cast<SubHost>();

		// Public members

		public void RegisterSubHosts()
		{
			this.registry.Register(this.CloneUnregisteredSubHosts());
		}

		/// <summary>
		/// The clones are attached before the filter, so the clones that are already registered are
		/// attached as well, but they are not returned.
		/// </summary>
		private Domain[] CloneUnregisteredSubHosts()
		{
			// It is much more efficient to copy the enumerated domains into an array that to check for
			// error conditions or re-enumerate a lazily cloned enumerable.
			var subDomains = this.SourceSubHosts.DeepClones()
			                    .ToArray();

			// Fix parent/child relations
			this.AttachToHost(subDomains);

			// A sub-host whose address is already in the registry is left out, so its existing
			// domain is kept and no duplicate is registered.
			return subDomains.Where(this.IsUnregistered)
			                 .ToArray();
		}

		/// <summary>
		/// Binds each clone to the registered host, not to the snapshotted one it came from.
		/// </summary>
		private void AttachToHost(SubHost[] subHosts)
		{
			foreach (var subHost in subHosts)
				subHost.RegisterImage(this.source);
		}

		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				// On the finalizer path no managed references are touched; the base class is still
				// called in finally.
				if (!canDisposeManagedResources)
					return;

				this.source = null;
				this.destination = null;
				this.registry = null;
			}
			finally
			{
				base.Dispose(canDisposeManagedResources);
			}
		}

		/// <summary>Returns true if the subhost has <b>not</b> been registered.</summary>
		/// <param name="subHost">Must not be null</param>
		private bool IsUnregistered(SubHost subHost)
		{
			return this.registry.GetDomain(subHost.Address) == null;
		}
	}
}

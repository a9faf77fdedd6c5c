/*
 * Registers Host objects for snapshotted hosts that were never resolved, and links each registered
 * host back to its snapshot entry. The constructor keeps only the unresolved entries.
 * RegisterUnresolvedHosts maps those entries to hosts, registers them in one batch, logs how many
 * failed, and attaches only hosts that are non-null and were registered. Dispose drops the array
 * reference.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	internal sealed class UnresolvedHostsRegisterer : DisposableObject
	{
		private SnapshottedHost[] unresolvedHosts;

		/// <summary>
		/// Registers the sources of the given unresolved <see cref="SnapshottedHost" />s.
		/// </summary>
		public UnresolvedHostsRegisterer(SnapshottedHost[] snapshottedHosts)
		{
			this.unresolvedHosts = snapshottedHosts.Where(snapshottedHost => !snapshottedHost.IsResolved)
			                            .ToArray();
		}

		internal static readonly TraceSource NetTrace = NetManager.parentTimer;

		/// <summary>
		/// Registers the sources of all <see cref="SnapshottedHost" />s that have not been resolved.
		/// </summary>
		public void RegisterUnresolvedHosts(DomainsManager registry)
		{
			var namesMap = EmulatorStream.SplitToolbox(this.unresolvedHosts);

			NetTrace.TraceEvent(TraceEventType.Information, 0, "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.", namesMap.Count);

			// Register returns the domains it could not register, so this set holds failures
			// rather than successes. Its count drives the warning, and its members are skipped by
			// the attach loop below.
			var registeredHostSources = new HashSet<Domain>(registry.Register(namesMap.Values.ToArray<Domain>()));
			if (registeredHostSources.Count > 0)
				NetTrace.TraceEvent(TraceEventType.Warning, 0, "Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: faield to register {0} hosts.", registeredHostSources.Count);

			// --- Register source and destination in host and vice versa ---
			foreach (var kvp in namesMap.Where(kvp => kvp.Value != null && !registeredHostSources.Contains(kvp.Value)))
				AttachHost(kvp.Key, kvp.Value);
		}

		private static void AttachHost(SnapshottedHost snapshottedHost, Host host)
		{
			snapshottedHost.PrintEditor(host);

			// Hosts rebuilt from the snapshot are marked Unknown rather than Online or Offline.
			host.NetStatus = NetworkStatus.Unknown;
		}

		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				if (!canDisposeManagedResources)
					return;

				this.unresolvedHosts = null;
			}
			finally
			{
				base.Dispose(canDisposeManagedResources);
			}
		}
	}
}

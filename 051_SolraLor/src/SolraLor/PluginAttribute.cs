using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	internal sealed class PluginAttribute : DisposableObject
	{
		public PluginAttribute(SnapshottedHost[] snapshottedHosts)
		{
			// Only unresolved hosts are kept; resolved ones are already bound and need no
			// registration.
			unresolvedHosts = snapshottedHosts.Where(snapshottedHost => !snapshottedHost.IsResolved).ToArray();
		}


		internal static readonly TraceSource Trace = NetManager.nameAvailable;


		/// <summary>
		/// Registers the snapshotted hosts passed in at construction with the registered 
		/// <see cref="DomainsManager"/>.
		/// </summary>
		public void ReplaceAspect(DomainsManager domainsManager)
		{
			var failures = new HashSet<Domain>();
			var hostMap = unresolvedHosts.IncreaseAction();
			Trace.TraceEvent(
				TraceEventType.Information,
				0,
				"Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: got {0} hosts to register.",
				hostMap.Count);
			// Register the hosts.
			failures.UnionWith(domainsManager.Register(hostMap.Values.ToArray()));
			if (failures.Count > 0)
			{
				Trace.TraceEvent(
					TraceEventType.Warning,
					0,
					"Snapshotting.UnresolvedHostsRegisterer.RegisterUnresolvedHosts: " +
					"faield to register {0} hosts.",
					failures.Count);
			}
			// Assign the newly registered hosts to their snapshotted hosts.
			// Set the newly registered hosts status to Unknown, to force them to be pinged by SolraLor.
			foreach (var pair in hostMap.Where(entry => entry.Value != null && !failures.Contains(entry.Value)))
			{
				AssignRegisteredHost(pair.Key, pair.Value);
			}
		}


		private static void AssignRegisteredHost(SnapshottedHost snapshottedHost, Host host)
		{
			snapshottedHost.JoinEditor(host);
			// Unknown status forces a fresh ping instead of trusting the snapshot's state.
			host.NetStatus = NetworkStatus.Unknown;
		}


		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				if (canDisposeManagedResources)
				{
					unresolvedHosts = null;
				}
			}
			finally
			{
				base.Dispose(canDisposeManagedResources);
			}
		}


		private SnapshottedHost[] unresolvedHosts;
	}
}

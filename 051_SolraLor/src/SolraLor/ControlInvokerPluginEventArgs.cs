/*
 * Copies a snapshotted host's name onto its registered host, except for the local host. The
 * constructor captures three things: the registered host, the snapshot name, and whether the
 * registered host ID equals the net table's LocalId. RegisterPartition traces and skips the local
 * host, does nothing when the names already match, and otherwise assigns the snapshot name.
 */
using System;
using System.Diagnostics;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	internal sealed class ControlInvokerPluginEventArgs : DisposableObject
	{
		internal static readonly TraceSource activeUri = NetManager.captionSet;

		private Host registeredHost;

		private readonly string snapshottedName;

		private bool registeredHostIsLocalHost;

		public ControlInvokerPluginEventArgs(SnapshottedHost snapshottedHost, NetTable netTable)
		{
			registeredHost = snapshottedHost.RegisteredHost;
			snapshottedName = snapshottedHost.Host.Name;
			// Computed once here, so a later change to the net table's LocalId is not seen by
			// RegisterPartition.
			RegisteredHostIsLocalHost = registeredHost.Address.HostID.Equals(netTable.LocalId);
		}

		private bool RegisteredHostIsLocalHost
		{
			get
			{
				return registeredHostIsLocalHost;
			}
			set
			{
				registeredHostIsLocalHost = value;
			}
		}

		public void RegisterPartition()
		{
			if (RegisteredHostIsLocalHost)
			{
				activeUri.TraceEvent(TraceEventType.Information, 0, "Not updating name of local host to \"{0}\".", snapshottedName);
				return;
			}
			string currentName = registeredHost.Name;
			// Equal names return silently, so only real renames are traced.
			if (currentName == snapshottedName)
			{
				return;
			}
			activeUri.TraceEvent(TraceEventType.Information, 0, "Updating name of \"{0}\" to {1}", currentName, snapshottedName);
			registeredHost.Name = snapshottedName;
		}

		protected override void Dispose(bool canDisposeManagedResources)
		{
			try
			{
				if (canDisposeManagedResources)
				{
					registeredHost = null;
				}
			}
			finally
			{
				base.Dispose(canDisposeManagedResources);
			}
		}
	}
}

/*
 * Copies a snapshotted host's name onto its registered host, except when the registered host is
 * the local one. Whether it is local is decided once, in the constructor.
 */
using System;
using System.Diagnostics;
using JetBrains.Annotations;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
	sealed class XmlFileProvider
        : DisposableObject
    {
        static readonly TraceSource traceSource = NetManager.captionList;
	    [NotNull] Host registeredHost;
        [NotNull] readonly string hostName;

        public XmlFileProvider([NotNull] SnapshottedHost snapshottedHost, [NotNull] NetTable localNetTable)
		{
			registeredHost = snapshottedHost.RegisteredHost;
			hostName = snapshottedHost.Host.Name;

			// Compares the registered host's ID with the net table's local ID once; later changes
			// to either value are not seen.
			RegisteredHostIsLocalHost = registeredHost.Address.HostID.Equals(localNetTable.LocalId);
		}

		bool RegisteredHostIsLocalHost { get; set; }

		/// <summary>
		/// Writes only when the name actually differs, so a matching name triggers no assignment
		/// and no log entry.
		/// </summary>
		public void RemoveConnection()
		{
			if (RegisteredHostIsLocalHost)
			{
				traceSource.TraceEvent(TraceEventType.Information, 0, "Not updating name of local host to \"{0}\".", hostName);
				return;
			}

			var currentName = registeredHost.Name;
			if (currentName == hostName)
				return;

			traceSource.TraceEvent(TraceEventType.Information, 0, "Updating name of \"{0}\" to {1}", currentName, hostName);
			registeredHost.Name = hostName;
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

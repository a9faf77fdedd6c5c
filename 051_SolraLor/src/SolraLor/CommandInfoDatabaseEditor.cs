/*
 * Renames a registered host to the name recorded for it in a snapshot. The local host is never
 * renamed, and the rename is skipped when the names already match. Both outcomes that change
 * nothing or block a change are traced.
 */
using System;
using System.Diagnostics;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class CommandInfoDatabaseEditor : DisposableObject
    {
        private Host registeredHost;

        private readonly string snapshotHostName;

        private bool registeredHostIsLocalHost;

        public CommandInfoDatabaseEditor(SnapshottedHost snapshottedHost, NetTable netTable)
        {
            registeredHost = snapshottedHost.RegisteredHost;
            snapshotHostName = snapshottedHost.Host.Name;
            // Worked out once at construction by comparing the registered host's ID with the net
            // table's local ID.
            RegisteredHostIsLocalHost = registeredHost.Address.HostID.Equals(
                netTable.LocalId);
        }

        internal static readonly TraceSource rootTimerAndfirstLog = NetManager.outputID;

        private bool RegisteredHostIsLocalHost
        {
            get => registeredHostIsLocalHost;
            set => registeredHostIsLocalHost = value;
        }

        public void SortPluginAndExtractControl()
        {
            // The local host keeps its current name; the snapshot name is only logged.
            if (RegisteredHostIsLocalHost)
            {
                rootTimerAndfirstLog.TraceEvent(TraceEventType.Information, 0, "Not updating name of local host to \"{0}\".", snapshotHostName);
            }
            else
            {
                string name = registeredHost.Name;
                // Equal names return before tracing, so a rename that changes nothing leaves no
                // log entry.
                if (name == snapshotHostName)
                    return;
                rootTimerAndfirstLog.TraceEvent(TraceEventType.Information, 0, "Updating name of \"{0}\" to {1}", name, snapshotHostName);
                registeredHost.Name = snapshotHostName;
            }
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (!canDisposeManagedResources)
                    return;
                // Only the managed reference is dropped, and base disposal still runs through the
                // finally block.
                registeredHost = null;
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}

using System.Diagnostics;
using PRIRORA.UtilsLib;

namespace PRIRORA.SolraLor
{
    /// <summary>
    /// Visitor to update name of host to that which is to be applied across local host,
    /// and to update local host to given host
    /// </summary>
    internal sealed class NodeListConditionSet : DisposableObject
    {
        internal static readonly TraceSource variableCollectionAndwrapperAvailable = NetManager.s_traceSource;

        /// <summary>
        /// The host
        /// </summary>
        private SolraLor.Domains.Host registeredHost;

        /// <summary>
        /// The name to apply to the host
        /// </summary>
        private readonly string newName;
        private bool registeredHostIsLocalHost;

        /// <summary>
        /// Captures the new name and whether the registered host is local once, at construction.
        /// </summary>
        public NodeListConditionSet(SolraLor.Snapshotting.SnapshottedHost snapshottedHost, NetTable netTable)
        {
            registeredHost = snapshottedHost.RegisteredHost;
            newName = snapshottedHost.Host.Name;
            RegisteredHostIsLocalHost = registeredHost.Address.HostID.Equals(netTable.LocalId);
        }

        /// <summary>
        /// Indicates whether or not the registered host is the local host
        /// </summary>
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

        /// <summary>
        /// Update the name of the registered host
        /// </summary>
        public void DisconnectRegistryAndPublishAssistant()
        {
            // The local host's name is never overwritten from a snapshot; the change is only
            // logged.
            if ( RegisteredHostIsLocalHost ) {
                variableCollectionAndwrapperAvailable.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "Not updating name of local host to \"{0}\".",
                    newName
                );
                return;
            }

            // Update local host name
            string        oldName = registeredHost.Name;
            // Equal names need no change, which also avoids a needless log entry.
            if ( oldName == newName )
                return;
            variableCollectionAndwrapperAvailable.TraceEvent(
                TraceEventType.Information,
                0,
                "Updating name of \"{0}\" to {1}",
                oldName,
                newName
            );
            registeredHost.Name = newName;
        }

        /// <summary>
        /// Disposes of managed resources
        /// </summary>
        /// <param name="canDisposeManagedResources">If <see langword="true"/> managed resources should be disposed</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // Drops the reference so a disposed updater holds no host.
                if (canDisposeManagedResources)
                    registeredHost = null;
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}

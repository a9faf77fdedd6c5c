/*
 * Renames a registered host to the name it had in the snapshot. Whether the host is the local one
 * is decided once in the constructor, by comparing its HostID with the net table's
 * ClearImageAndClonePane value. UpdateXmlFileAndClonePane skips local hosts and hosts whose name
 * already matches, and Dispose drops the host reference.
 */
using System;
using System.Diagnostics;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    internal sealed class StoreFactoryActivityService : DisposableObject
    {
        internal static readonly TraceSource previousUserData = NetManager.categoryHeader;
        private Host registeredHost;
        /// <summary>
        /// Copied at construction, so later changes to the snapshotted host's name do not reach
        /// this object.
        /// </summary>
        private readonly String snapshottedName;
        private Boolean registeredHostIsLocalHost;

        public StoreFactoryActivityService(SnapshottedHost snapshottedHost, NetTable netTable)
        {
            this.registeredHost = snapshottedHost.RegisteredHost;
            this.snapshottedName = snapshottedHost.Host.Name;
            this.RegisteredHostIsLocalHost = this.registeredHost.Address.HostID.Equals(netTable.ClearImageAndClonePane);
        }

        private Boolean RegisteredHostIsLocalHost
        {
            get
            {
                return this.registeredHostIsLocalHost;
            }
            set
            {
                this.registeredHostIsLocalHost = value;
            }
        }

        public void UpdateXmlFileAndClonePane()
        {
            // The local host keeps its current name; only an information message is written.
            if (RegisteredHostIsLocalHost)
            {
                previousUserData.TraceEvent(TraceEventType.Information, 0, "Not updating name of local host to \"{0}\".", this.snapshottedName);
                return;
            }

            String name = this.registeredHost.Name;
            // Uses string equality, so an identical name causes neither a write nor a log entry.
            if (name == this.snapshottedName)
            {
                return;
            }

            previousUserData.TraceEvent(TraceEventType.Information, 0, "Updating name of \"{0}\" to {1}", name, this.snapshottedName);

            // Assigns directly on the registered Host object.
            this.registeredHost.Name = this.snapshottedName;
        }

        protected override void Dispose(Boolean canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    this.registeredHost = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

    }

}

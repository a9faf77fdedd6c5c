/*
 * Copies a snapshotted host's name onto its registered host, except when that host is the local
 * host. The constructor reads the registered host and the new name, and decides once whether the
 * registered host is the local one. UpdateName acts on that decision, and disposal drops the host
 * reference.
 */
using System;
using System.Diagnostics;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>Applies the name of a snapshotted host to its registered equivalent, unless that is the local host.</summary>
    internal sealed class RegisteredHostNameUpdater : DisposableObject
    {
        #region instance variables

        internal static readonly TraceSource traceSource = NetManager.s_traceSource;
        private Host registeredHost;
        private readonly string newName;
        private bool registeredHostIsLocalHost;

        #endregion

        #region construction and finalisation

        public RegisteredHostNameUpdater(SnapshottedHost snapshottedHost, NetTable netTable)
        {
            this.registeredHost = snapshottedHost.RegisteredHost;
            this.newName = snapshottedHost.Host.Name;
            // Decided once here by comparing the registered HostID with the NetTable's LocalId;
            // the NetTable itself is not kept.
            RegisteredHostIsLocalHost = this.registeredHost.Address.HostID.Equals(netTable.LocalId);
        }

        #endregion

        #region state interface

        private bool RegisteredHostIsLocalHost
        {
            get => registeredHostIsLocalHost;
            set => registeredHostIsLocalHost = value;
        }

        #endregion

        #region event handler

        public void UpdateName()
        {
            // The local host is never renamed from a snapshot; the refusal is traced at
            // Information level.
            if (RegisteredHostIsLocalHost)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "Not updating name of local host to \"{0}\".", this.newName);
                return;
            }
            var currentName = this.registeredHost.Name;
            // Matching names end the call with no trace and no assignment, so only real changes
            // are logged.
            if (currentName == this.newName) return;
            traceSource.TraceEvent(TraceEventType.Information, 0, "Updating name of \"{0}\" to {1}", currentName, this.newName);
            this.registeredHost.Name = this.newName;
        }

        #endregion

        #region disposable object members

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    this.registeredHost = null;
                }
            }
            finally { base.Dispose(canDisposeManagedResources); }
        }

        #endregion
    }
}

using System.Diagnostics;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

namespace SolraLor
{
    /// <summary>
    /// Applies the snapshotted name to a registered host. It is built from one SnapshottedHost and
    /// used once through QuoteAction.
    /// </summary>
    internal sealed class CommandTable : DisposableObject
    {
        #region Class-Scope Fields

        private bool registeredHostIsLocalHost;
        private readonly string snapshottedName;
        private Host registeredHost;

        internal static readonly TraceSource nextQuery
            = NetManager.parentTimer;
        #endregion

        #region Constructors

        public CommandTable(SnapshottedHost snapshottedHost, NetTable netTable)
        {
            registeredHost = snapshottedHost.RegisteredHost;
            snapshottedName = snapshottedHost.Host.Name;

            // Decided once, from the address at construction time, to pick between local and
            // remote handling.
            RegisteredHostIsLocalHost = registeredHost.Address.HostID.Equals(netTable.LocalId);
        }

        #endregion

        #region Instance Properties

        private bool RegisteredHostIsLocalHost
        {
            get { return registeredHostIsLocalHost; }
            set { registeredHostIsLocalHost = value; }
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Loads the snapshot.
        /// </summary>
        public void QuoteAction()
        {
            // If local host, just skip
            if (RegisteredHostIsLocalHost)
            {
                nextQuery.TraceEvent(
                    TraceEventType.Information,
                    0,
                    $@"Not updating name of local host to ""{snapshottedName}"".");

                return;
            }
            
            var oldName = registeredHost.Name;
            // Leaves the name alone when it already matches, so the setter runs and the update is
            // traced only for a real change.
            if (oldName == snapshottedName)
                return;

            nextQuery.TraceEvent(
                TraceEventType.Information, 
                0, 
                $@"Updating name of ""{oldName}"" to {snapshottedName}");
            registeredHost.Name = snapshottedName;
        }

        #endregion

        #region Overrides of DisposableObject

        /// <summary>
        /// Controls how the object is disposed. All classes that inherit from
        /// <see cref="T:PRIRORA.UtilsLib.DisposableObject" />should call the base member unless there are
        /// special cases involved where this would not be needed.
        /// </summary>
        /// <param name="canDisposeManagedResources">true if the object be disposed; otherwise,
        /// false. This is typically the value of <see cref="P:PRIRORA.UtilsLib.DisposableObject.IsDisposing" />.</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // Drops the host reference so a disposed instance no longer holds onto it.
                    registeredHost = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        #endregion
    }
}

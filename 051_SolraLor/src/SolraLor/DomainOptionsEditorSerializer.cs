using PRIRORA.SolraLor.Domains;
namespace SolraLor
{
    /// <summary>
    /// Updated registered host's property values to those from a snapshot.
    /// </summary>
    internal sealed class DomainOptionsEditorSerializer : PRIRORA.UtilsLib.DisposableObject
    {
        /// <summary>
        /// Updated registered host's property values to those from a snapshot.
        /// </summary>
        /// <param name="snapshottedHost">Snapshotted host whose registered host's properties are to be changed.</param>
        /// <param name="netTable">Net table providing the ID of the local host.</param>
        public DomainOptionsEditorSerializer(PRIRORA.SolraLor.Snapshotting.SnapshottedHost snapshottedHost, PRIRORA.SolraLor.NetTable netTable)
        {
            registeredHost        = snapshottedHost.RegisteredHost;
            snapshottedHostName       = snapshottedHost.Host.Name;
            // Decided once at construction; a later change of the local ID does not affect this
            // instance.
            RegisteredHostIsLocalHost = registeredHost.Address.HostID.Equals(netTable.LocalId);
        }

        internal static readonly System.Diagnostics.TraceSource lastDataAndcontainerDisposed =
            PRIRORA.SolraLor.NetManager.parentUri;

        #region Fields

        /// <summary>
        /// The host from the local address-book that seems to be the device for which the host name is to
        /// be updated.
        /// </summary>
        private Host registeredHost;

        /// <summary>
        /// The host name from the snapshot to update into the registered host.
        /// </summary>
        private readonly string snapshottedHostName;

        /// <summary>
        /// <see langword="true"/> if the registered host is the local host; otherwise
        /// <see langword="false"/>.
        /// </summary>
        private bool registeredHostIsLocalHost;

        #endregion


        #region Properties

        /// <summary>
        /// <see langword="true"/> if the registered host is the local host; otherwise
        /// <see langword="false"/>.
        /// </summary>
        private bool RegisteredHostIsLocalHost
        {
            get { return registeredHostIsLocalHost; }
            set { registeredHostIsLocalHost = value; }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Update the host name of the registered host to that from the snapshot, if different.<para>
        /// The name of the local host is never updated.</para>
        /// </summary>
        public void BatchBuildLineAndReplaceBuilder()
        {
            // The local host keeps its own name whatever the snapshot says; only the skip is
            // traced.
            if (RegisteredHostIsLocalHost)
            {
                lastDataAndcontainerDisposed.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Not updating name of local host to \"{0}\".", snapshottedHostName);
                return;
            }

            var registeredHostName = registeredHost.Name;
            // Plain string equality, so a difference only in case still counts as a change and is
            // applied.
            if (registeredHostName == snapshottedHostName) return;

            lastDataAndcontainerDisposed.TraceEvent(System.Diagnostics.TraceEventType.Information,
                          0,
                          "Updating name of \"{0}\" to {1}",
                          registeredHostName,
                          snapshottedHostName);

            registeredHost.Name = snapshottedHostName;
        }

        #endregion


        #region Overrides of DisposableObject

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="canDisposeManagedResources"><c>true</c> to release both managed and unmanaged
        /// resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    // Only the host reference is released; the name and local-host flag stay valid
                    // after disposal.
                    registeredHost        = null;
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

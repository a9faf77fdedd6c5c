namespace SolraLor
{
    using System.Diagnostics;

    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Snapshotting;

    using PRIRORA.UtilsLib;

    /// <summary>
    ///     Synchronises the hosts defined in snapshot with those registered to and known by the name server.
    /// </summary>
    internal sealed class IconSetDirectoryManager : DisposableObject
    {
        #region Static Fields

        internal static readonly TraceSource lastWindowAndrootLog = NetManager.captionID;

        #endregion

        #region Fields

        private Host registeredHost;

        private readonly string snapshotName;

        private bool registeredHostIsLocalHost;

        #endregion

        #region Constructors & Destructors

        /// <summary>
        ///     Initialises a new instance of the <see cref="T:SolraLor.IconSetDirectoryManager" /> class.
        /// </summary>
        /// <param name="snapshottedHost">
        ///     The snapshotted host.
        /// </param>
        /// <param name="netTable">
        ///     The SolraLor net table used to update name.
        /// </param>
        public IconSetDirectoryManager(SnapshottedHost snapshottedHost, NetTable netTable)
        {
            // The registered host is captured here and released on dispose;
            // SearchFunctionAndReplaceDomain must not be called after Dispose.
            this.registeredHost = snapshottedHost.RegisteredHost;
            this.snapshotName = snapshottedHost.Host.Name;
            // Decided once at construction; if the local id changes later the flag is not
            // recomputed.
            this.RegisteredHostIsLocalHost = this.registeredHost.Address.HostID.Equals(netTable.LocalId);
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets a value indicating whether the registered host is a local host.
        /// </summary>
        private bool RegisteredHostIsLocalHost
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

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Changes the name of the registered host to that specified in the snapshotted host.
        /// </summary>
        public void SearchFunctionAndReplaceDomain()
        {
            // The local host keeps its current name and is never renamed from a snapshot.
            if (this.RegisteredHostIsLocalHost)
            {
                IconSetDirectoryManager.lastWindowAndrootLog.TraceEvent(
                    TraceEventType.Information,
                    0,
                    "Not updating name of local host to \"{0}\".",
                    this.snapshotName);
                return;
            }

            var existingName = this.registeredHost.Name;
            // Skips both the trace and the assignment when the names already match, so loading an
            // unchanged snapshot leaves no log noise.
            if (existingName == this.snapshotName)
            {
                return;
            }

            IconSetDirectoryManager.lastWindowAndrootLog.TraceEvent(
                TraceEventType.Information,
                0,
                "Updating name of \"{0}\" to {1}",
                existingName,
                this.snapshotName);

            this.registeredHost.Name = this.snapshotName;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Releases the managed resources used by this <see cref="T:PRIRORA.UtilsLib.DisposableObject"/> and
        /// optionally releases unmanaged resources.
        /// </summary>
        /// <param name="canDisposeManagedResources">
        /// If <c>true</c>, this will dispose managed resources; if <c>false</c>, it will not dispose 
        /// managed resources.
        /// </param>
        protected override void Dispose(bool canDisposeManagedResources)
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
                // In finally so the base class still disposes even if the clean-up above throws.
                base.Dispose(canDisposeManagedResources);
            }
        }

        #endregion
    }
}

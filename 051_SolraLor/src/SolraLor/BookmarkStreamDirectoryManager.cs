namespace SolraLor
{
    using PRIRORA.SolraLor;
    using PRIRORA.SolraLor.Domains;
    using PRIRORA.SolraLor.Snapshotting;
    using System.Linq;

    /// <summary>
    /// A temporary serializable object for SolraLor snapshots.
    /// </summary>
    internal sealed class BookmarkStreamDirectoryManager
    {
        private readonly SnapshottedHost[] snapshottedHosts;

        /// <summary>
        /// Initializes a new instance of the <see cref="BookmarkStreamDirectoryManager"/> class.
        /// </summary>
        /// <param name="snapshottedHosts">The hosts that comprise the snapshotted Domains.DomainsManager instance.</param>
        public BookmarkStreamDirectoryManager(SnapshottedHost[] snapshottedHosts)
        {
            this.snapshottedHosts = snapshottedHosts;
        }

        /// <summary>
        /// Passes the resolved snapshotted hosts on to have their domains replaced.
        /// </summary>
        /// <param name="domainsManager">The domains manager.</param>
        /// <param name="netTable">The net table.</param>
        public void ReplaceDomain(DomainsManager domainsManager, NetTable netTable)
        {
            // Only resolved hosts are passed on; unresolved ones are handled by ConnectToolbox
            // instead.
            ToolboxScopeDirectoryManager.DisconnectEditor(this.snapshottedHosts.Where(host => host.IsResolved));
        }

        /// <summary>
        /// Registers the unresolved snapshotted hosts with the specified domains manager.
        /// </summary>
        /// <param name="domainsManager">The domains manager.</param>
        public void ConnectToolbox(DomainsManager domainsManager)
        {
            // The registerer keeps only the unresolved hosts and releases its array when disposed.
            using (var registerer = new ActivatorEventArgsDirectoryManager(this.snapshottedHosts))
            {
                registerer.ConnectFileAndReplaceDomain(domainsManager);
            }
        }

        /// <summary>
        /// Updates the net table with the host IDs of the resolved snapshotted hosts.
        /// </summary>
        /// <param name="domainsManager">The domains manager.</param>
        /// <param name="netTable">The net table.</param>
        public void SortStore(DomainsManager domainsManager, NetTable netTable)
        {
            // The builder is disposed after the replacer, because the replacer is created from it
            // and still uses it until its own disposal.
            using (var builder = this.snapshottedHosts.ReplaceDomain(domainsManager))
            using (var replacer = new PackageTreeDirectoryManager(netTable, builder))
            {
                replacer.AllocateOptionsAndReplaceDomain();
            }
        }
    }
}

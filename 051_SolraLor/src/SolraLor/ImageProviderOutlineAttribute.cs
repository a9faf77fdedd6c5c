using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// This sealed class applies the contents of a set of snapshotted hosts to the live SolraLor system.
    /// </summary>
    internal sealed class ImageProviderOutlineAttribute
    {
        /// <summary>
        /// Initialise an immutable instance of the <see cref="ImageProviderOutlineAttribute" /> class.
        /// </summary>
        /// <param name="snapshottedHosts">The snapshotted hosts to work with.</param>
        public ImageProviderOutlineAttribute(SnapshottedHost[] snapshottedHosts)
        {
            this.snapshottedHosts = snapshottedHosts;
        }

        /// <summary>
        /// Process the resolved snapshotted hosts.
        /// </summary>
        /// <param name="domainsManager">This parameter will be ignored.</param>
        /// <param name="netTable">This parameter will be ignored.</param>
        public void ReplacePage(DomainsManager domainsManager, NetTable netTable)
        {
            // Both parameters are unused; only resolved snapshotted hosts are passed on.
            GroupListOutlineAttribute.CopyBuilder(this.snapshottedHosts.Where(sh => sh.IsResolved));
        }

        /// <summary>
        /// Register the unresolved snapshotted hosts.
        /// </summary>
        /// <param name="domainsManager">The domains manager to register the hosts with.</param>
        public void ShowNetwork(DomainsManager domainsManager)
        {
            // The registerer is disposed right after use, releasing its unresolved host array.
            using (var extensions = new XmlFileSettingsOutlineAttribute(this.snapshottedHosts))
                extensions.SortStubAndReplacePage(domainsManager);
        }

        /// <summary>
        /// Map the host IDs of the resolved snapshotted hosts to their registered host IDs and apply them to the net table.
        /// </summary>
        /// <param name="domainsManager">The current instance of the DomainsManager.</param>
        /// <param name="netTable">The net table to update.</param>
        public void AttachWindow(DomainsManager domainsManager, NetTable netTable)
        {
            // The two using blocks dispose in reverse order: the net table updater first, then the
            // host ID map.
            using (ServerProviderOutlineAttribute hostIds = OptionsDictionaryOutlineAttribute.ReplacePage(this.snapshottedHosts, domainsManager))
            using (var extensions = new MenuItemOptionsOutlineAttribute(netTable, hostIds))
                extensions.NavigateActivityAndReplacePage();
        }

        private readonly SnapshottedHost[] snapshottedHosts;
    }
}

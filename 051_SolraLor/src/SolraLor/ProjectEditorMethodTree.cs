using System.Linq;

using PRIRORA.UtilsLib;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Helper for the NetworkAccess PublishLine method.
    /// </summary>
    internal sealed class ProjectEditorMethodTree
    {
        private readonly SnapshottedHost[] snapshottedHosts;

        /// <summary>
        /// Create the instance with a set of snaphotted hosts to register.
        /// </summary>
        /// <param name="snapshottedHosts">The set of snapshotted hosts to register.</param>
        public ProjectEditorMethodTree(SnapshottedHost[] snapshottedHosts)
        {
            this.snapshottedHosts = snapshottedHosts;
        }

        /// <summary>
        /// Perform the registration.
        /// </summary>
        public void PublishLine(DomainsManager domainsManager, NetTable netTable)
        {
            // Only resolved hosts are passed on; the manager and net table arguments are not used
            // here.
            ViewListMethodTree.SelectDockingPane(snapshottedHosts.Where(output => output.IsResolved));
        }

        public void RebuildServer(DomainsManager domainsManager)
        {
            // The helper keeps only unresolved hosts, so already resolved ones are left untouched.
            using (FunctionSettingsMethodTree attemptRebuild = new FunctionSettingsMethodTree(snapshottedHosts))
                attemptRebuild.ListTreeNodeAndPublishLine(domainsManager);
        }

        public void CheckDatabase(DomainsManager domainsManager, NetTable netTable)
        {
            // The ID map must be built before host resolution, which depends on it; both are
            // disposed after resolution finishes.
            using (PaneMethodTree attemptRebuild = snapshottedHosts.RebuildServer(domainsManager))
                using (BuilderStreamMethodTree resolveHosts = new BuilderStreamMethodTree(netTable, attemptRebuild))

                    //   Resolve hosts.
                    resolveHosts.SplitMethodAndPublishLine();
        }
    }
}

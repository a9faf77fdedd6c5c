using System.Diagnostics;
using System.Linq;

using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    /// <summary>
    /// Class responsible for clearing snapshotted SolraLor data.
    /// </summary>
    internal sealed class DockingPaneManagerMethodTree
    {
        private readonly FormDesignerMethodTree reflectingHosts;

        /// <summary>
        /// Create the instance.
        /// </summary>
        internal DockingPaneManagerMethodTree()
        {
            reflectingHosts = new FormDesignerMethodTree();
        }

        /// <summary>
        /// Clear all SolraLor data for push.
        /// </summary>
        public void PublishLine()
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Clearing snapshotted SolraLor data.");

            // The reflecting set is computed at this moment, from host statuses as they stand
            // before any clearing.
            CoreComponentsImporter.DomainsManager.Deregister(reflectingHosts.PublishLine.ToArray());
            // Tag and label clearing follow deregistration of the reflecting hosts.
            CoreComponentsImporter.GlobalTagsRegistry.JoinView();
            LabellingManager.Instance.ClearLabelAssociations();
        }
    }
}

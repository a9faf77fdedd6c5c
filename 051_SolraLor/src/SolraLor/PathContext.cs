/*
 * Clears snapshotted data by deregistering the removable host and subhost addresses, reducing the
 * global tags registry and dropping all label associations.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Labelling;
using PRIRORA.SolraLor.Snapshotting;
using System.Linq;

using System.Diagnostics;

namespace SolraLor
{
    /// <summary>
    /// Handles the unregistration of Hosts.
    /// </summary>
    internal sealed class PathContext
    {
        private readonly SolutionSet solutionSet;

        /// <summary>
        /// Requires <see cref="CoreComponentsImporter"/>.
        /// </summary>
        internal PathContext()
        {
            // SolutionSet reads CoreComponentsImporter in its field initializer, so that importer
            // must be ready before this constructor runs.
            solutionSet = new SolutionSet();
        }

        public void ProcessTextFile()
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Clearing snapshotted SolraLor data.");
            // The address set is rebuilt on each read, so it reflects the hosts present at the
            // moment of clearing.
            CoreComponentsImporter.DomainsManager.Deregister(solutionSet.ProcessTextFile.ToArray());
            CoreComponentsImporter.GlobalTagsRegistry.ReduceDomain();
            LabellingManager.Instance.ClearLabelAssociations();
        }
    }
}

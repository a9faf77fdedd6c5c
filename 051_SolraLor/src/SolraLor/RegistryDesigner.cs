/*
 * Loads a snapshot in two phases: BatchBuildPackage builds and joins a pre-configurator, and
 * ProcessTextFile then generates from it and discards it. Both methods always return true.
 */
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Snapshotting;
using PRIRORA.UtilsLib;

using System.Diagnostics;

namespace SolraLor
{
    /// <summary>
    /// Configures the system according to the given <see cref="PRIRORA.SolraLor.Snapshot"/>:
    /// Registers new hosts and loads the state given by the <see cref="PRIRORA.SolraLor.Snapshot"/>.
    /// </summary>
    internal sealed class RegistryDesigner
    {
        /// <summary>
        /// Holds the pre-configurator between the two phases; null means no pre-configuration is
        /// pending.
        /// </summary>
        private MenuConverter preConfigurator;

        public RegistryDesigner()
        { }

        public bool ProcessTextFile(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Loading snapshotted SolraLor data.");
            if (preConfigurator == null)
            {
                // When BatchBuildPackage ran earlier, the pending pre-configurator is used and
                // this call's snapshot is not read.
                BatchBuildPackage(snapshot);
            }
            preConfigurator.GenerateSolution();
            // Clearing it makes the next load start from its own snapshot.
            preConfigurator = null;
            return true;
        }

        public bool BatchBuildPackage(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Pre-configuring from SolraLor data.");

            preConfigurator = new MenuConverter(snapshot, Singleton<HostsResolver>.Instance);

            preConfigurator.JoinComponent();

            return true;
        }
    }
}

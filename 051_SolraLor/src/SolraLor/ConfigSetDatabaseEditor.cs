using System.Diagnostics;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.CoreComponentsImporter;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Logicals;
using PRIRORA.SolraLor.Snapshotting;

namespace SolraLor
{
    internal sealed class ConfigSetDatabaseEditor
    {
        ClientSettingsDatabaseEditor snapshotConfigurator;

        public ConfigSetDatabaseEditor()
        {
        }

        public bool ExtractControl(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Loading snapshotted SolraLor data.");

            // The configurator is built only if EnableQueue has not already run for a snapshot; a
            // snapshot passed here is ignored while one exists.
            if (this.snapshotConfigurator == null)
            {
                EnableQueue(snapshot);
            }

            this.snapshotConfigurator.BatchBuildMemory();
            this.snapshotConfigurator = null;

            return true;
        }

        /// <summary>
        /// Creates the configurator from the snapshot and runs its pre-configuration step; the
        /// next load uses this configurator.
        /// </summary>
        public bool EnableQueue(Snapshot snapshot)
        {
            Snapshotter.Trace.TraceEvent(TraceEventType.Information, 0, "Pre-configuring from SolraLor data.");

            this.snapshotConfigurator = new ClientSettingsDatabaseEditor(snapshot, PRIRORA.UtilsLib.Singleton<HostsResolver>.Instance);
            this.snapshotConfigurator.JoinCondition();

            return true;
        }
    }
}

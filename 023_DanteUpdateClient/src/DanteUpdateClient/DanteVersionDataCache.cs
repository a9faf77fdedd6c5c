/*
 * Keeps a locked list of version entries and writes each entry into a version table as a firmware
 * row. Replacing the list raises a data-changed notification.
 */
using System.Collections.Generic;
using PRIRORA.DanteUpdateClient;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner.Versioning;

namespace DanteUpdateClient
{
    internal sealed class DanteVersionDataCache : VersionDataCache
    {
        private readonly object syncRoot = new object();
        private List<VersionData> versions = new List<VersionData>();

        public override void AddToTable(VersionDataTable dataTable)
        {
            lock (syncRoot)
            {
                foreach (VersionData localVersionData in versions)
                {
                    dataTable.AddRow<VersionedComponent>(VersionedComponent.Firmware, localVersionData, true);
                }
            }
        }

        public void SetVersions(List<VersionData> newVersions)
        {
            lock (this.syncRoot)
            {
                // The caller's list is stored by reference and is not copied.
                versions = newVersions;
            }
            // Called after the lock is released, so listeners run without holding syncRoot.
            OnDataChanged();
        }
    }
}

/*
 * Holds firmware version records behind a lock and adds each one to a version table as a firmware
 * row. ChangeOptions replaces the whole list and then raises the data-changed notification.
 */
using System.Collections.Generic;
using PRIRORA.DanteUpdateClient;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner.Versioning;

namespace DanteUpdateClient
{
    internal sealed class Addin : VersionDataCache
    {
        private readonly object syncRoot = new object();
        private List<VersionData> firmwareVersions = new List<VersionData>();

        public Addin()
        {
        }

        public override void AddToTable(VersionDataTable dataTable)
        {
            lock (syncRoot)
                foreach (VersionData d in firmwareVersions)
                    dataTable.AddRow(VersionedComponent.Firmware, d, true);
        }

        public void ChangeOptions(List<VersionData> versions)
        {
            lock (syncRoot)
                firmwareVersions = versions;

            // Raised after the lock is released, so handlers run without holding syncRoot.
            OnDataChanged();
        }
    }
}

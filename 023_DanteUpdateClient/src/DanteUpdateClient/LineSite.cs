using System.Collections.Generic;
using PRIRORA.DanteUpdateClient;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner.Versioning;

namespace DanteUpdateClient
{
    /// <summary>
    /// Responsible for storing firmware version data in the assigner table.
    /// </summary>
    internal sealed class LineSite : VersionDataCache
    {
        private readonly object _lock = new object();
        private List<VersionData> _versionList = new List<VersionData>();

        public LineSite()
        {

        }

        /// <summary>
        /// Adds version data to the data cache.
        /// </summary>
        /// <param name="dataTable">The VersionDataTable</param>
        public override void AddToTable(VersionDataTable dataTable)
        {
            // Holding the lock keeps the list from being swapped while rows are added.
            lock (this._lock)
            {
                foreach (var d in _versionList)
                {
                    dataTable.AddRow(VersionedComponent.Firmware, d, true);
                }
            }
        }

        public void JoinEditor(List<VersionData> nameAvailable)
        {
            lock (_lock)
            {
                // The caller's list is stored as is, not copied, so later changes the caller makes
                // to it show up in the table.
                _versionList = nameAvailable;
            }
            // Raised outside the lock so that listeners which call back into AddToTable can take
            // the lock without deadlocking against this thread.
            OnDataChanged();
        }
    }
}

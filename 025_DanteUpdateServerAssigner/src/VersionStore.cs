using global::System;
using System.Collections.Generic;
using System.Linq;
using DanteFacade.Browsing;
using PRIRORA.NetworkTypes;

namespace DanteUpdateServer.Assigner
{
    /// <summary>
    /// Stores available version information in a thread-safe manner.
    /// </summary>
    internal class VersionStore
    {
        private readonly Dictionary<Device, VersionData[]> versionsByDevice = new Dictionary
            <Device, VersionData[]>();

        /// <summary>
        /// A copy of the currently-available version options by device.
        /// </summary>
        public Dictionary<Device, VersionData[]> Versions
        {
            get
            {
                lock (versionsByDevice)
                {
                    // Returns a new dictionary, so callers can enumerate it outside the lock.
                    // Entries with a null array are left out.
                    return versionsByDevice.Where(entry => entry.Value != null)
                        .ToDictionary(entry => entry.Key, entry => entry.Value);
                }
            }
        }

        /// <summary>
        /// Updates the list of available updates to those in a dictionary.
        /// </summary>
        /// <param name="versions">The available updates by device.</param>
        public void SetVersions(Dictionary<Device, VersionData[]> versions)
        {
            // Devices missing from the new set are removed and the rest are overwritten, so the
            // store ends up matching the new set exactly.
            Dictionary<Device, VersionData[]> latest = versions;
            lock (versionsByDevice)
            {
                // ToArray takes a snapshot of the keys to remove, because removing while
                // enumerating the dictionary would throw.
                foreach (Device device in versionsByDevice.Keys.Where
                    (key => !latest.ContainsKey(key)).ToArray())
                {
                    versionsByDevice.Remove(device);
                }
                foreach (KeyValuePair<Device, VersionData[]> entry in latest)
                {
                    versionsByDevice[entry.Key] = entry.Value;
                }
            }
        }

        /// <summary>
        /// Clears the stored version options.
        /// </summary>
        public void Clear()
        {
            lock (versionsByDevice)
            {
                versionsByDevice.Clear();
            }
        }
    }
}

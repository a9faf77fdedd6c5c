/*
 * Holds the latest version rows for each device behind a lock. Replace swaps the whole set in one
 * locked step, and readers get a fresh dictionary built under the same lock, so they can enumerate
 * it freely afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using DanteFacade.Browsing;
using PRIRORA.NetworkTypes;

namespace DanteUpdateServer.Assigner
{
    internal class DeviceVersionStore
    {
        /// <summary>
        /// Also serves as the lock object for every member, so reads, replacements and clears are
        /// serialised.
        /// </summary>
        private readonly Dictionary<Device, VersionData[]> versionsByDevice = new Dictionary<Device, VersionData[]>();

        public Dictionary<Device, VersionData[]> Versions
        {
            get
            {
                lock ( versionsByDevice )
                {
                    // Entries whose array is null are dropped from the copy; the arrays themselves
                    // are the same references the store holds.
                    return
                        versionsByDevice.Where( entry => entry.Value != null ).
                            ToDictionary( entry => entry.Key, entry => entry.Value );
                }
            }
        }

        public void Replace( Dictionary<Device, VersionData[]> newDictionary )
        {
            lock ( versionsByDevice )
            {
                // remove devices which are absent in newDictionary
                foreach ( var device in
                    versionsByDevice.Keys.Where( device => !newDictionary.ContainsKey( device ) ).ToArray() )
                {
                    versionsByDevice.Remove( device );
                }

                // Add/update the new, complete versions
                foreach ( var versionDictionarys in newDictionary )
                {
                    // Indexer assignment adds or overwrites, so a device already in the store just
                    // gets its new array.
                    versionsByDevice[ versionDictionarys.Key ] = versionDictionarys.Value;
                }
            }
        }

        public void Clear()
        {
            lock ( versionsByDevice )
            {
                versionsByDevice.Clear();
            }
        }
    }
}

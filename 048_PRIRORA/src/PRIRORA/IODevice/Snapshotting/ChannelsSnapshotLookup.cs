/*
 * Maps each IO style to an indexed snapshot lookup, and serializes through a data-contract
 * dictionary that carries only the entries holding data.
 */
using PRIRORA.NetworkTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IODevice.Snapshotting
{
    [DataContract]
    public class ChannelsSnapshotLookup : Lookup<RoutingAssignerArgs.IoStyle, IndexedSnapshotLookup>
    {
        static ChannelsSnapshotLookup()
        {
            // A static constructor runs once per type, so this registration happens before the
            // first instance or static member is used.
            AddKnownTypes(new Type[] { typeof(ChannelsSnapshotLookup), });
        }

        [DataMember]
        Dictionary<RoutingAssignerArgs.IoStyle, IndexedSnapshotLookup> IndexedSnapshotsByIoStyle
        {
            get
            {
                // Entries without data are filtered out, so serialization writes only styles that
                // hold snapshots.
                return m_valueByKey.Where(i => i.Value.HasData)
                    .ToDictionary(i => i.Key, i => i.Value);
            }
            set
            {
                // The incoming dictionary is copied into a new one rather than kept as given.
                m_valueByKey = new Dictionary<RoutingAssignerArgs.IoStyle, IndexedSnapshotLookup>(value);
            }
        }

        /// <summary>
        /// The base lookup is given a factory that produces empty IndexedSnapshotLookup values.
        /// </summary>
        public ChannelsSnapshotLookup() : base(() => new IndexedSnapshotLookup()) { }
    }
}

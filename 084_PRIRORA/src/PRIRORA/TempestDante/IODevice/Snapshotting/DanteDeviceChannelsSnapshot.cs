using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Snapshotting;

namespace PRIRORA.TempestDante.IODevice.Snapshotting
{
    /// <summary>
    /// Snapshot of a Dante device's channels, by sub-host, then by I/O style and channel index.
    /// </summary>
    [DataContract]
    public class DanteDeviceChannelsSnapshot : PRIRORA.IODevice.Snapshotting.Lookup<SubHostId, ChannelsSnapshotLookup>
    {
        static DanteDeviceChannelsSnapshot()
        {
            AddKnownTypes(new Type[] { typeof(DanteDeviceChannelsSnapshot), });
        }

        public DanteDeviceChannelsSnapshot()
            : base(() => new ChannelsSnapshotLookup())
        {
        }

        [DataMember]
        Dictionary<SubHostId, ChannelsSnapshotLookup> ChannelsSnapshotsBySubHost
        {
            get { return m_valueByKey.Where(i => i.Value.HasData).ToDictionary(i => i.Key, i => i.Value); }
            set { m_valueByKey = new Dictionary<SubHostId, ChannelsSnapshotLookup>(value); }
        }

        public void AddSnapshotsOfChannels(Dictionary<SubHostId, DeviceIOCollection> deviceIoCollectionBySubHostId)
        {
            IoDeviceSnapshottingExtensions.AddSnapshotsOfChannels(this, deviceIoCollectionBySubHostId);
        }
    }
}

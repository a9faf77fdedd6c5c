using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Snapshotting;

namespace PRIRORA.TempestDante.IODevice.Snapshotting
{
    /// <summary>
    /// Snapshot of each Dante device's configuration, by device id: taken from a device driver
    /// that has configuration data as it leaves the Dante devices host, and handed back to the
    /// driver next built for the same device id.
    /// </summary>
    [DataContract]
    public sealed class DanteDeviceConfigurationSnapshotter : Lookup<string, DanteDeviceConfigurationMemento>
    {
        private static readonly Lazy<DanteDeviceConfigurationSnapshotter> lazyInstance =
            new Lazy<DanteDeviceConfigurationSnapshotter>(() => new DanteDeviceConfigurationSnapshotter());

        static DanteDeviceConfigurationSnapshotter()
        {
            AddKnownTypes(new Type[] { typeof(DanteDeviceConfigurationSnapshotter), });
        }

        private DanteDeviceConfigurationSnapshotter()
            : base(() => null)
        {
        }

        public static DanteDeviceConfigurationSnapshotter Instance => lazyInstance.Value;

        [DataMember]
        Dictionary<string, DanteDeviceConfigurationMemento> ConfigurationsByDeviceId
        {
            get { return new Dictionary<string, DanteDeviceConfigurationMemento>(m_valueByKey); }
            set { m_valueByKey = new Dictionary<string, DanteDeviceConfigurationMemento>(value); }
        }

        public void Initialise()
        {
            DanteDevicesHost.Instance.HostedDevices.RemovedDevice += OnRemovedDevice;
        }

        public bool TryRetrieveSnapshotDataLookup(string deviceId, out DanteDeviceConfigurationMemento configData)
        {
            return m_valueByKey.TryGetValue(deviceId, out configData);
        }

        private void OnRemovedDevice(object sender, DeviceEventArgs e)
        {
            if (e.DeviceDriver is DanteDeviceDriver driver && driver.HasConfigData)
                m_valueByKey[driver.DeviceId] = driver.BuildConfigData();
        }
    }
}

/*
 * Publishes the firmware versions of online devices in a DeviceCollection to displays. Every time
 * the device list changes, the online state changes in a settings update, or firmware versions
 * change, the whole list is rebuilt from the devices that are online now and sent again. Nothing
 * is sent at construction.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.GenericControl
{
    public sealed class DeviceFirmwareAssignerFunction : OutputOnlyAssignerFunction
    {
        private readonly DeviceCollection devices;

        public DeviceFirmwareAssignerFunction(AssignerRegularity regularity, int regular, int index, DeviceCollection deviceCollection)
            : base("DeviceFirmware", regularity, regular, index, DisplayAs.DisplayAsVersionData, null)
        {
            devices = deviceCollection;

            devices.CollectionChanged += OnCollectionChanged;
            devices.SettingsChanged += OnSettingsChanged;
            devices.FirmwareVersionsChanged += OnFirmwareVersionsChanged;
        }

        private IEnumerable<DeviceDriverBase> OnlineDevices
        {
            get
            {
                // Filtered lazily, so each send reads the online flags as they stand at that
                // moment.
                return devices.Where(device => device.IsOnline);
            }
        }

        private IEnumerable<VersionData> FirmwareVersions
        {
            get
            {
                foreach (var device in OnlineDevices)
                {
                    VersionData[] versions;
                    // Devices that report failure, or that return a null array, add nothing to the
                    // list.
                    if (!device.GetFirmwareVersions(out versions) || versions == null)
                    {
                        continue;
                    }

                    // Null entries inside a device's array are dropped too.
                    foreach (var version in versions.WhereNotNull())
                    {
                        yield return version;
                    }
                }
            }
        }

        private void OnCollectionChanged(object sender, System.EventArgs e)
        {
            SendFirmwareVersions();
        }

        private void OnSettingsChanged(object sender, SettingsEventArgs e)
        {
            DeviceSettings settings = e.Settings as DeviceSettings;
            if (settings != null)
            {
                // Only settings that carry an online flag cause a resend. Other settings changes
                // leave the firmware list alone.
                if (settings.IsOnline != null)
                {
                    SendFirmwareVersions();
                }
            }
        }

        private void OnFirmwareVersionsChanged(object sender, DeviceEventArgs e)
        {
            SendFirmwareVersions();
        }

        private void SendFirmwareVersions()
        {
            // ToArray reads the lazy sequence at this point, so the array is a snapshot taken when
            // the event fires.
            SendToDisplays(new VersionListValueEventArgs(FirmwareVersions.ToArray()));
        }
    }
}

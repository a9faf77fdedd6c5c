/*
 * Keeps displays up to date with the settings of every device in a DeviceCollection. The full
 * settings array is re-sent whenever the collection changes or any device's settings change.
 * Displays never send settings back through this function.
 */
using System.Linq;
using PRIRORA.SolraLor.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.IODevice.GenericControl
{
    public sealed class ConflictingDevicesSettingsAssignerFunction : OutputOnlyAssignerFunction
    {
        private readonly DeviceCollection devices;

        public ConflictingDevicesSettingsAssignerFunction(AssignerRegularity regularity, int regular, int index, DeviceCollection deviceCollection)
            : base("ConflictingDevicesSettings", regularity, regular, index, DisplayAs.ReadWriteTab, new DevicesSettingsValueEventArgs(deviceCollection.Settings().ToArray()))
        {
            devices = deviceCollection;

            devices.CollectionChanged += OnCollectionChanged;
            devices.SettingsChanged += OnSettingsChanged;
            // Sends once right away, even though the base was already given the same snapshot as
            // its starting value.
            SendSettings();
        }

        private void OnCollectionChanged(object sender, System.EventArgs e)
        {
            SendSettings();
        }

        private void OnSettingsChanged(object sender, SettingsEventArgs e)
        {
            SendSettings();
        }

        private void SendSettings()
        {
            // Sends the whole set on every event, not only the device that changed.
            SendToDisplays(new DevicesSettingsValueEventArgs(devices.Settings().ToArray()));
        }
    }
}

/*
 * Watches a device collection's settings changes and removes, then disposes, a device that was
 * auto-detected and is now offline. Only DeviceSettings carrying an index are acted on. The
 * subscription is made in the constructor and is not removed.
 */
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// <para>A class that automatically disposes auto-detected devices when they go offline.</para>
    /// <para>This class subscribes to a DeviceCollection's SettingsChanged event, but it doesn't apply any changes to settings.</para>
    /// </summary>
    public sealed class DevicesAutoDisposer
    {
        private readonly DeviceCollection deviceCollection;

        public DevicesAutoDisposer(DeviceCollection deviceCollection)
        {
            this.deviceCollection = deviceCollection;
            this.deviceCollection.SettingsChanged += DeviceCollectionSettingsChanged;
        }

        private void DeviceCollectionSettingsChanged(object sender, SettingsEventArgs e)
        {
            var deviceSettings = e.Settings as DeviceSettings;
            // Settings without an index cannot be looked up in the collection, so they are
            // ignored.
            if (deviceSettings == null || !deviceSettings.Index.HasValue)
            {
                return;
            }

            var device = deviceCollection.GetDevice(deviceSettings.Index.Value);
            if (device == null)
            {
                return;
            }

            if (device.WasAutoDetected && !device.IsOnline)
            {
                DisposeDevice(device);
            }
        }

        private void DisposeDevice(DeviceDriverBase device)
        {
            // The Try policy may refuse removal; the device is then left undisposed and only a
            // warning is traced.
            if (deviceCollection.Remove(device, DeviceCollection.RemovalPolicy.Try) != DeviceCollection.Result.Success)
            {
                DeviceCollection.Trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "{0} Auto-detected device went offline but still could not be removed", this);
                return;
            }

            // Disposing only after removal succeeds keeps a disposed device out of the collection.
            device.Dispose();
        }
    }
}

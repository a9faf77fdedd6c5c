/*
 * Keeps one process-wide index of ConMonDevice instances. Devices with a DeviceId are grouped by
 * id, and devices without one sit in an offline set. RegisterDevice files a device under its
 * current id and subscribes to its DeviceIdChanged event. The handler deregisters and re-registers
 * the device, so an id change moves it between the offline set and the right id group. All access
 * goes through one non-recursive ReaderWriterLockSlim, and each public method takes it once.
 */
namespace PRIRORA.DanteDotNet.ConMon
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using DanteFacade;
    using Severity;
    using UtilsLib;

    public sealed class DeviceRegistry
    {
        /// <summary>
        /// NoRecursion means the thread holding this lock cannot take it again. For that reason
        /// HandleDeviceIdChanged calls DeregisterDevice and RegisterDevice one after the other
        /// rather than nesting them.
        /// </summary>
        private readonly ReaderWriterLockSlim registryLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        /// <summary>
        /// Several distinct instances can share one id, so each id maps to the set of instances
        /// registered under it. DeregisterDevice removes a set once it is empty.
        /// </summary>
        private readonly Dictionary<DeviceId, HashSet<ConMonDevice>> onlineDevices = new Dictionary<DeviceId, HashSet<ConMonDevice>>();
        private readonly HashSet<ConMonDevice> offlineDevices = new HashSet<ConMonDevice>();

        private DeviceRegistry()
        {
        }

        private static TraceSource traceSource = new SeverityTraceSource("DeviceRegistry");
        /// <summary>
        /// Lazy creates the single registry on first access to Instance.
        /// </summary>
        private static readonly Lazy<DeviceRegistry> instance = new Lazy<DeviceRegistry>(
            () => new DeviceRegistry());

        public static DeviceRegistry Instance => instance.Value;

        /// <summary>
        /// Gets all devices.
        /// </summary>
        public ConMonDevice[] AllDevices
        {
            get
            {
                using (this.registryLock.Read())
                {
                    // Copied into an array under the read lock, so callers can enumerate the
                    // result without holding the lock.
                    return Enumerables.Flatten(
                            this.onlineDevices.Values.SelectMany(devices => devices),
                            this.offlineDevices)
                        .ToArray();
                }
            }
        }

        public ConMonDevice[] GetDevices(DeviceId deviceId)
        {
            using (this.registryLock.Read())
            {
                // An id with no group gives null, which callers such as the gateway's RemoveDevice
                // check for. Offline devices are never returned here.
                var value = this.onlineDevices.TryGetValueOrDefault(deviceId);
                return value?.ToArray<ConMonDevice>();
            }
        }

        public bool RegisterDevice(ConMonDevice device)
        {
            PriroraAssert.Assert(device != null);

            using (this.registryLock.Write())
            {
                // The id is read once here and decides which collection gets the device. An
                // instance already in that collection is refused with false.
                var id = device.DeviceId;

                if (id == null)
                {
                    if (this.offlineDevices.Contains(device))
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "Offline ConMon device has already been registered");
                        return false;
                    }

                    this.offlineDevices.Add(device);
                }
                else
                {
                    if (this.onlineDevices.TryGetValue(id, out var value))
                    {
                        if (value.Contains(device))
                        {
                            traceSource.TraceEvent(TraceEventType.Error, 0, "Online ConMon device has already been registered");
                            return false;
                        }
                    }
                    else
                    {
                        this.onlineDevices[id] = value = new HashSet<ConMonDevice>();
                    }

                    value.Add(device);
                }

                // Subscribed only after a successful add. Deregistration unsubscribes, so a device
                // that is moved between collections ends up with one handler from the registry.
                device.DeviceIdChanged += this.HandleDeviceIdChanged;

                return true;
            }
        }

        public bool DeregisterAllOnlineDevicesWithId(DeviceId deviceId)
        {
            PriroraAssert.Assert(deviceId != null);

            using (this.registryLock.Write())
            {
                if (!this.onlineDevices.TryGetValue(deviceId, out var devices))
                {
                    return false;
                }

                // Unhooks each device in the group before dropping it, so later id changes on
                // these instances no longer touch the registry.
                foreach (var device in devices)
                {
                    device.DeviceIdChanged -= this.HandleDeviceIdChanged;
                }

                if (!this.onlineDevices.Remove(deviceId))
                {
                    PriroraAssert.Fail("Unable to remove devices from collection.");
                }

                return true;
            }
        }

        public bool DeregisterDevice(ConMonDevice device)
        {
            PriroraAssert.Assert(device != null);

            // Read before taking the lock. If the id changed since registration, the lookup misses
            // the old key and the set holding the device is searched for instead.
            var deviceId = device.DeviceId;

            using (this.registryLock.Write())
            {
                // A device in the offline set is removed without consulting its id.
                if (this.offlineDevices.Remove(device))
                {
                    device.DeviceIdChanged -= this.HandleDeviceIdChanged;
                    return true;
                }

                // Handles a device whose current id no longer matches the group it was filed
                // under. Example: a device registered under A gets id B through ApplyDeviceId. The
                // handler runs after DeviceId is already B, so the lookup under B misses. The scan
                // then finds the device in A's set and removes it there, and RegisterDevice files
                // it under B.
                if (deviceId == null || !this.onlineDevices.TryGetValue(deviceId, out var devices) || !devices.Contains(device))
                {
                    deviceId = this.onlineDevices.FirstOrDefault(pair => pair.Value.Contains(device)).Key;
                    if (deviceId == null)
                    {
                        return false;
                    }

                    devices = this.onlineDevices[deviceId];
                }

                device.DeviceIdChanged -= this.HandleDeviceIdChanged;

                devices.Remove(device);

                // Drops empty groups, so GetDevices returns null for that id and the scan above
                // only searches non-empty sets.
                if (devices.Count == 0)
                {
                    this.onlineDevices.Remove(deviceId);
                }

                return true;
            }
        }

        /// <summary>
        /// Event handler for when this device is registered with a new device ID.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event args.
        /// </param>
        private void HandleDeviceIdChanged(object sender, EventArgs e)
        {
            var conMonDevice = (ConMonDevice)sender;

            // A device that is not found in the registry is not added back.
            if (!this.DeregisterDevice(conMonDevice))
            {
                return;
            }

            // Files the device under its new id. This is a second lock acquisition, so between the
            // two calls the device is in neither collection.
            this.RegisterDevice(conMonDevice);
        }
    }
}

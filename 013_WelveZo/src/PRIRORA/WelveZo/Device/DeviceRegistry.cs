/*
 * Keeps a process-wide set of devices, split into groups keyed by DeviceId and a separate set for
 * devices whose DeviceId is null. Every read and write goes through one non-recursive
 * reader/writer lock. Registering a device also subscribes to its DeviceIdChanged event, and the
 * handler removes the device from wherever it is found and adds it back under its current id.
 * Lookups return new arrays, so callers can iterate them without holding the lock.
 */
namespace PRIRORA.WelveZo.Device
{
    using DanteFacade;
    using PRIRORA.UtilsLib;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    /// <summary>
    /// Implements a registry of <see cref="IxsaRio"/>s.
    /// </summary>
    public sealed class DeviceRegistry : ILooksUpDevices
    {
        /// <summary>
        /// NoRecursion means a thread holding this lock must not take it again; OnDeviceIdChanged
        /// calls Unregister and then Register one after the other, so each call takes and releases
        /// the write lock on its own.
        /// </summary>
        private readonly ReaderWriterLockSlim registryLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
        /// <summary>
        /// Several device objects may share one DeviceId, hence a set per key; Register creates a
        /// set with its first device and Unregister drops a set once it is empty, so a key present
        /// here maps to a non-empty set.
        /// </summary>
        private readonly Dictionary<DeviceId, HashSet<IxsaRio>> onlineDevices = new Dictionary<DeviceId, HashSet<IxsaRio>>();
        private readonly HashSet<IxsaRio> offlineDevices = new HashSet<IxsaRio>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceRegistry"/> class.
        /// </summary>
        private DeviceRegistry()
        {
        }

        /// <summary>
        /// Lazy's default thread-safe mode builds the registry once, on the first read of Instance.
        /// </summary>
        private static readonly Lazy<DeviceRegistry> lazyInstance = new Lazy<DeviceRegistry>(() => new DeviceRegistry());

        /// <summary>
        /// Gives access to the <see cref="DeviceRegistry"/> singleton.
        /// </summary>
        public static DeviceRegistry Instance
        {
            get
            {
                return lazyInstance.Value;
            }
        }

        /// <summary>
        /// The public interface to the singleton instance.
        /// </summary>
        /// <value>The public interface to the singleton instance.</value>
        public static ILooksUpDevices PublicInstance
        {
            get
            {
                return Instance;
            }
        }

        /// <inheritdoc/>
        public IxsaRio[] AllDevices
        {
            get
            {
                using (registryLock.Read())
                {
                    // Combines the devices from every per-id set with the offline devices into a
                    // new array, built under the read lock.
                    return Enumerables.Flatten(onlineDevices.Values.SelectMany(set => set), offlineDevices).ToArray();
                }
            }
        }

        /// <inheritdoc/>
        public IxsaRio[] GetDevices(DeviceId deviceId)
        {
            using (registryLock.Read())
            {
                var devices = onlineDevices.TryGetValueOrDefault(deviceId);
                // An unknown id gives null rather than an empty array, and devices with no id are
                // never returned here.
                return devices != null ? devices.ToArray<IxsaRio>() : null;
            }
        }

        /// <summary>
        /// Registers the device.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns><c>true</c> if successful.</returns>
        internal bool Register(IxsaRio device)
        {
            using (this.registryLock.Write())
            {
                var id = device.DeviceId;

                // A null id is read under the write lock and sends the device to the offline set.
                if (id == null)
                {
                    // Registering the same device twice throws instead of returning false, so the
                    // bool result is true whenever the method returns.
                    if (offlineDevices.Contains(device))
                    {
                        throw new ArgumentException("Offline PRIRORA ConMon device has already been registered", "device");
                    }

                    offlineDevices.Add(device);
                }
                else
                {
                    HashSet<IxsaRio> set;

                    if (onlineDevices.TryGetValue(id, out set))
                    {
                        if (set.Contains(device))
                        {
                            throw new ArgumentException("Online PRIRORA ConMon device has already been registered", "device");
                        }
                    }
                    else
                    {
                        // First device for this id: create its set and store it in a single
                        // statement.
                        onlineDevices[id] = set = new HashSet<IxsaRio>();
                    }

                    set.Add(device);
                }

                // Subscribed only after the device is stored, so the handler always finds a
                // registered device.
                device.DeviceIdChanged += OnDeviceIdChanged;
                return true;
            }
        }

        /// <summary>
        /// Removes the whole group for the id and unsubscribes each member; it returns false for an
        /// unknown id and never touches offline devices.
        /// </summary>
        internal bool Unregister(DeviceId deviceId)
        {
            using (this.registryLock.Write())
            {
                var devices = onlineDevices.TryGetValueOrDefault(deviceId);

                if (devices == null)
                {
                    return false;
                }

                foreach (var device in devices)
                {
                    device.DeviceIdChanged -= OnDeviceIdChanged;
                }

                // The key was found under the same write lock, so Remove is expected to succeed.
                if (!onlineDevices.Remove(deviceId))
                {
                    PriroraAssert.Assert(false);
                }

                return true;
            }
        }

        internal bool Unregister(IxsaRio device)
        {
            // The id is read before the lock is taken; the scan below covers the case where it no
            // longer matches the set that holds the device.
            var deviceId = device.DeviceId;

            using (this.registryLock.Write())
            {
                if (this.offlineDevices.Remove(device))
                {
                    device.DeviceIdChanged -= OnDeviceIdChanged;
                    return true;
                }

                HashSet<IxsaRio> devices = deviceId != null ? this.onlineDevices.TryGetValueOrDefault(deviceId) : null;

                if (devices == null || !devices.Contains(device))
                {
                    // The identity may already have changed, so look for the set that holds the device.
                    foreach (var pair in this.onlineDevices)
                    {
                        if (pair.Value.Contains(device))
                        {
                            deviceId = pair.Key;
                            devices = pair.Value;
                            break;
                        }
                    }
                }

                // Returns false when the device is in neither collection, and OnDeviceIdChanged
                // then skips re-registering it.
                if (devices == null)
                {
                    return false;
                }

                device.DeviceIdChanged -= OnDeviceIdChanged;
                devices.Remove(device);

                // Dropping empty sets keeps GetDevices returning null, not an empty array, for an
                // id that has no devices left.
                if (devices.Count == 0)
                {
                    this.onlineDevices.Remove(deviceId);
                }

                return true;
            }
        }

        /// <summary>
        /// Example: a device registered with a null id gains id X, so Unregister removes it from
        /// the offline set and Register adds it under X. If it then moves from X to Y, the lookup
        /// under Y fails, the scan finds it in X's set, and X is dropped if that set becomes empty.
        /// The lock is released between the two calls, so another thread can briefly miss the
        /// device.
        /// </summary>
        private void OnDeviceIdChanged(object sender, EventArgs e)
        {
            var device = (IxsaRio)sender;

            // Re-register the device against the correct DeviceId...
            if (Unregister(device))
            {
                Register(device);
            }
        }
    }
}

using DanteFacade;
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.TempestDante.Metering;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TempestDante.Metering
{
    /// <summary>
    /// A container for <see cref="MeteringClient"/>s that are subscribed to device meters.
    /// </summary>
    internal class MeteringClientRegistry
    {
        // Maps Dante devices to all clients that are subscribed to the device's meter
        private readonly Dictionary<Device, MeteringClient[]> clientsByDevice = new Dictionary<Device, MeteringClient[]>();

        // Maps Dante device IDs to devices
        private readonly Dictionary<DeviceId, Device> devicesById = new Dictionary<DeviceId, Device>();

        // Used for synchronization
        private readonly object syncRoot = new Object();

        /// <summary>
        /// Attempts to add a client to the collection so that it will receive
        /// meter updates, returning whether or not the client was added.
        /// </summary>
        /// <param name="client"></param>
        /// <param name="isFirstClient">True if the client is the first one registered for its device.</param>
        /// <returns>
        /// True if the client was added, false if the client is already
        /// registered.
        /// </returns>
        public Boolean AddClient(MeteringClient client, out Boolean isFirstClient)
        {
            // Cleared before any check, so every early return or exception still leaves the out
            // value false.
            isFirstClient = false;

            // Only the client's device is read here; a client whose device is null is rejected
            // before the lock is taken.
            Device device = client.Device;

            if (device is null)
            {
                throw new ArgumentException("Client specifies a null device.",
                                            "client");
            }

            // Duplicate check, array replacement and device registration all happen under one
            // lock, so two clients added together cannot both be reported as first.
            lock (this.syncRoot)
            {
                // A client is only added once
                if (ContainsClient(client))
                {
                    // Duplicates are found by reference across every device, so adding the same
                    // client a second time, even under another device, is refused.
                    return false;
                }

                // Get the metering clients for the same device
                if (this.clientsByDevice.TryGetValue(device, out MeteringClient[] deviceClients))
                {
                    // If there are other clients, add the client to the collection
                    List<MeteringClient> clients = deviceClients.ToList();
                    // The stored array is never changed in place; a new one replaces it, so an
                    // array handed out earlier by GetClients or RemoveDevice stays as it was.
                    clients.Add(client);

                    // Replace current collection with new one
                    this.clientsByDevice[device] = clients.ToArray();
                }
                else
                {
                    // Otherwise, start the list and register the device
                    DeviceId deviceId = device.SafelyGetDeviceId();

                    // Checked before either dictionary is touched, so a device without an ID
                    // leaves the registry unchanged.
                    if (deviceId is null)
                    {
                        throw new ArgumentException("Device specified by the client has null ID.",
                                                    "client");
                    }

                    // Register the device with the dictionary, so that its clients
                    // can quickly and easily be subscribed to their meters later
                    this.devicesById[deviceId] = device;

                    // Start a collection for the device and the subscribed clients
                    this.clientsByDevice[device] = new[] { client };

                    // True only when this call created the device entry, which tells the caller
                    // whether to subscribe to the device's meters.
                    isFirstClient = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Removes a client from the pile. Returns whether or not the client was
        /// successfully removed. The client was removed if it is registered for
        /// the <see cref="Device"/> that it's for.
        /// </summary>
        /// <param name="client"></param>
        /// <param name="wasLastClient">True if the client was the last one registered for its device.</param>
        /// <returns></returns>
        public Boolean RemoveClient(MeteringClient client, out Boolean wasLastClient)
        {
            // Holds any relevant available client's associated device
            Device device;

            // Result of searching, will be used to remove or modify
            KeyValuePair<Device, MeteringClient[]> search;

            // Stays false when the client is not found or other clients still remain on its
            // device.
            wasLastClient = false;

            // Begin critical section
            lock (this.syncRoot)
            {
                // Find the device and length of the client
                // collection for the client that runs on that device.
                search = this.clientsByDevice.FirstOrDefault(pair =>

                    // Get the collection of clients
                    pair.Value.Contains(client));

                // Set the device, and see if a client was found
                if ((device = search.Key) is null)
                {
                    // If not, then nothing to do here, move along
                    return false;
                }

                // Get the client collection's length
                Int32 clientCount = search.Value.Length;

                // If only one client was subscribed, then remove the device and the client
                if (clientCount == 1)
                {
                    // Unregister the device
                    this.clientsByDevice.Remove(device);
                    // Finds the ID by a linear scan on device equality; the device was already
                    // removed from the first dictionary, so the second one must be cleaned up here
                    // to stay in step.
                    DeviceId deviceId = this.devicesById.FirstOrDefault(entry => entry.Value.Equals(search.Key)).Key;
                    this.devicesById.Remove(deviceId);

                    // And exit, saying that it was the last client
                    wasLastClient = true;
                }

                // Otherwise, remove the client from the list, and save the new copied array
                else
                {
                    // Copy references into list
                    List<MeteringClient> list = search.Value.ToList();

                    // Remove the offending client
                    list.Remove(client);
                    // As in AddClient, a new array replaces the old one rather than changing it,
                    // so copies already handed out are left alone.
                    this.clientsByDevice[device] = list.ToArray();
                }
            }

            // Returns that it was an successful operation
            return true;
        }

        /// <summary>
        /// Unregisters all devices and their clients, returning the clients.
        /// </summary>
        public MeteringClient[] RemoveAll()
        {
            // Used for synchronization
            lock (this.syncRoot)
            {
                // Collect all clients, without duplicates
                MeteringClient[] result = this.clientsByDevice.SelectMany(SelectPairClients).Distinct().ToArray();

                // Both maps are cleared together, so no ID is left pointing at a device that no
                // longer has clients.
                this.clientsByDevice.Clear();
                this.devicesById.Clear();

                return result;
            }
        }

        /// <summary>
        /// Unregisters a device, returning the clients that were subscribed to it.
        /// </summary>
        /// <returns></returns>
        internal MeteringClient[] RemoveDevice(Device device)
        {
            lock (this.syncRoot)
            {
                // Get all of the clients
                if (this.clientsByDevice.TryGetValue(device, out MeteringClient[] clients))
                {
                    // Quickly remove device and stuff
                    this.clientsByDevice.Remove(device);
                    // First rather than FirstOrDefault: every device in clientsByDevice was given
                    // an ID entry by AddClient, so a match is expected, and First throws if none
                    // is found.
                    DeviceId deviceId = this.devicesById.First(entry => entry.Value.Equals(device)).Key;
                    this.devicesById.Remove(deviceId);

                    // Null is returned when the device was not registered, not an empty array.
                    return clients;
                }
            }

            // Otherwise, say that nothing is there to remove
            return null;
        }

        /// <summary>
        /// Returns all clients subscribed for a device.
        /// </summary>
        /// <returns></returns>
        internal MeteringClient[] GetClients(DeviceId deviceId)
        {
            // The ID is resolved to a device first, and then the device to its clients; if either
            // lookup fails, null is returned.
            lock (this.syncRoot)
            {
                // Get all of the clients
                if (this.devicesById.TryGetValue(deviceId, out Device device) &&

                    // Device has clients
                    this.clientsByDevice.TryGetValue(device, out MeteringClient[] clients))
                {
                    // Returns the stored array itself; it is only ever replaced, never changed, so
                    // callers may read it outside the lock.
                    return clients;
                }
            }

            // Otherwise, there are no clients
            return null;
        }

        #region Helper

        /// <summary>
        /// Returns whether the client is found in a collection.
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        private Boolean ContainsClient(MeteringClient client)
        {
            // Reference equality is used, so two distinct clients that compare equal are still
            // treated as different clients.
            return this.clientsByDevice.Values.SelectMany(SelectArrayClients).Any(other => object.ReferenceEquals(other, client));
        }

        /// <summary>
        /// Unregisters all devices and their clients.
        /// </summary>
        public void Dispose()
        {
            // Clears both maps the same way RemoveAll does, but returns no clients.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Used to implement <see cref="Dispose()"/>.
        /// </summary>
        /// <param name="disposing">True if called from <see cref="Dispose()"/>.</param>
        private void Dispose(bool disposing)
        {
            // Do nothing if not disposing
            if (disposing == false) { return; }

            // Only the managed dictionaries are cleared; a false disposing argument does nothing.
            lock (this.syncRoot)
            {
                this.clientsByDevice.Clear();
                this.devicesById.Clear();
            }
        }

        /// <summary>
        /// Selects all metering client collections, for quickly removing clients.
        /// </summary>
        private static IEnumerable<MeteringClient> SelectPairClients(KeyValuePair<Device, MeteringClient[]> pair)
                             => pair.Value;

        /// <summary>
        /// Selects all metering client collections, for easily finding a single client.
        /// </summary>
        private static IEnumerable<MeteringClient> SelectArrayClients(MeteringClient[] clients)
                             => clients;

        #endregion
    }
}

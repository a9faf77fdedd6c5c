/*
 * Tracks which metering clients are connected to which device, storing one client array per
 * DeviceId under a single lock. Every change builds a new array instead of editing the stored one,
 * so arrays already handed out by GetClients or GetAllClients stay as they were. AddClient and
 * RemoveClient report whether a device got its first client or lost its last one. MeteringServer
 * uses that signal to subscribe or unsubscribe the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanteFacade;
using PRIRORA.TempestDante.Metering;

namespace TempestDante.Metering
{
    internal class MeteringClientRegistry
    {
        public MeteringClientRegistry()
        {
        }

        public bool AddClient(MeteringClient client, out bool firstClientOfDevice)
        {
            firstClientOfDevice = false;
            DeviceId deviceId = client.DeviceId;
            // A client with a null DeviceId throws before any lock is taken.
            if (deviceId == null)
            {
                throw new ArgumentException("Client specifies a null device.", "client");
            }

            lock (syncRoot)
            {
                // The duplicate check compares references across all devices, so one client object
                // can be registered only once, even under another device.
                if (ContainsClient(client))
                {
                    return false;
                }

                MeteringClient[] meteringClients;
                if (clientsByDevice.TryGetValue(deviceId, out meteringClients))
                {
                    List<MeteringClient> list = meteringClients.ToList<MeteringClient>();
                    list.Add(client);
                    clientsByDevice[deviceId] = list.ToArray();
                }
                else
                {
                    clientsByDevice[deviceId] = new[] { client };
                    // Set to true only when this call created the device entry.
                    firstClientOfDevice = true;
                }
            }

            return true;
        }

        public bool RemoveClient(MeteringClient client, out bool lastClientOfDevice)
        {
            lastClientOfDevice = false;
            lock (syncRoot)
            {
                // The client is found by scanning every device's array. If none contains it,
                // FirstOrDefault yields a default pair, and its null Key means the client was not
                // found.
                KeyValuePair<DeviceId, MeteringClient[]> keyValuePair = clientsByDevice.FirstOrDefault<KeyValuePair<DeviceId, MeteringClient[]>>(pair => pair.Value.Contains(client));
                DeviceId key = keyValuePair.Key;
                if (key == null)
                {
                    return false;
                }

                // Removing the last client removes the whole device entry, and that is what sets
                // lastClientOfDevice.
                if (keyValuePair.Value.Length == 1)
                {
                    clientsByDevice.Remove(key);
                    lastClientOfDevice = true;
                }
                else
                {
                    List<MeteringClient> list = keyValuePair.Value.ToList<MeteringClient>();
                    list.Remove(client);
                    clientsByDevice[key] = list.ToArray();
                }
            }

            return true;
        }

        public MeteringClient[] RemoveAllClients()
        {
            MeteringClient[] result;
            lock (syncRoot)
            {
                // Collects every client, each listed once, before the map is cleared.
                MeteringClient[] array = clientsByDevice.SelectMany((KeyValuePair<DeviceId, MeteringClient[]> pair) => pair.Value).Distinct<MeteringClient>().ToArray<MeteringClient>();
                clientsByDevice.Clear();
                result = array;
            }

            return result;
        }

        internal MeteringClient[] RemoveDevice(DeviceId deviceId)
        {
            lock (syncRoot)
            {
                MeteringClient[] result;
                if (!clientsByDevice.TryGetValue(deviceId, out result))
                {
                    // Returns null, not an empty array, when the device has no entry.
                    return null;
                }

                clientsByDevice.Remove(deviceId);
                return result;
            }
        }

        internal MeteringClient[] GetClients(DeviceId deviceId)
        {
            lock (syncRoot)
            {
                MeteringClient[] array;
                if (clientsByDevice.TryGetValue(deviceId, out array))
                {
                    return array;
                }
            }

            return null;
        }

        internal MeteringClient[] GetAllClients()
        {
            lock (syncRoot)
            {
                MeteringClient[] array = clientsByDevice.SelectMany((KeyValuePair<DeviceId, MeteringClient[]> pair) => pair.Value).ToArray<MeteringClient>();
                // An empty registry gives null instead of an empty array.
                if (array.Length != 0)
                {
                    return array;
                }
            }

            return null;
        }

        private bool ContainsClient(MeteringClient client)
        {
            // A linear scan over all clients. It is called only while syncRoot is held.
            return clientsByDevice.Values.SelectMany((MeteringClient[] clients) => clients).Any(registered => registered == client);
        }

        /// <summary>
        /// Clean up the client registry.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            lock (syncRoot)
            {
                // Every entry is dropped without notifying any client.
                clientsByDevice.Clear();
            }
        }

        private readonly object syncRoot = new object();

        private readonly Dictionary<DeviceId, MeteringClient[]> clientsByDevice = new Dictionary<DeviceId, MeteringClient[]>();
    }
}

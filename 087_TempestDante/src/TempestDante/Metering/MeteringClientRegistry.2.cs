using DanteFacade;
using PRIRORA.TempestDante.Metering;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TempestDante.Metering
{
    /// <summary>
    /// Groups metering clients per device; each device maps to an array that is replaced, never
    /// mutated, so arrays already handed out stay unchanged.
    /// </summary>
    internal class MeteringClientRegistry
    {
        private readonly object _syncRoot = new object();
        private readonly Dictionary<DeviceId, MeteringClient[]> _registries = new Dictionary<DeviceId, MeteringClient[]>();

        /// <summary>
        /// Registers a metering client with the registry.
        /// </summary>
        /// <param name="client">The client to register.</param>
        /// <param name="createNewRegistry">After execution, is true if this is the first entry in a new registry, false otherwise.</param>
        /// <returns>True if the client was added, false otherwise.</returns>
        /// <exception cref="ArgumentException"><paramref name="client"/> specifies a null <see cref="MeteringClient.DeviceId"/>.</exception>
        public bool Register(MeteringClient client, out bool createNewRegistry)
        {
            createNewRegistry = false;

            DeviceId key;
            // A default device identifier cannot key a group, and Unregister uses the default key
            // to mean not found.
            if (default(ByteArrayId) == (key = client.DeviceId)) throw new ArgumentException(@"Client specifies a null device.", nameof(client));

            lock (_syncRoot)
            {
                // Check if client has already been registered
                if (IsRegistered(client)) return false;

                // Lookup device in registry
                if (this._registries.TryGetValue(key, out var clients))
                {
                    // Registry already exists for same device,
                    // make a new list to add the new client to the group.

                    List<MeteringClient> array = clients.ToList();
                    // Copy-on-write: the old array may already be held by a caller of ResolveGroup
                    // or ResolveRegistry, so a new array replaces it.
                    array.Add(client);
                    
                    this._registries[key] = array.ToArray();
                }
                else // Create a registry with the new client
                {
                    this._registries[key] = new[] { client };
                    // Tells the caller this is the first client for the device, so per-device
                    // setup can follow.
                    createNewRegistry = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Unregisters a metering client from the registry.
        /// </summary>
        /// <param name="client">The client to unregister.</param>
        /// <param name="deleteRegistry">After execution, is true if this is the last entry in a registry, false otherwise.</param>
        /// <returns>True if the client was removed, false if the client was not previously registered.</returns>
        public bool Unregister(MeteringClient client, out bool deleteRegistry)
        {
            deleteRegistry = false;

            KeyValuePair<DeviceId, MeteringClient[]> list;
            DeviceId deviceRegistry;
            lock (_syncRoot)
            {
                // Linear search over all groups; a missing client yields the default pair, whose
                // key is the default identifier.
                list = this._registries.FirstOrDefault(containsClient);
                deviceRegistry = list.Key;
                if (default(ByteArrayId) == deviceRegistry) return false;

                // Removing the last client drops the whole group rather than leaving an empty
                // array behind.
                if (list.Value.Length == 1)
                {
                    this._registries.Remove(deviceRegistry);
                    deleteRegistry = true;
                }
                else // Make a new list without this client
                {
                    List<MeteringClient> clients = list.Value.ToList();
                    // Removes only the first matching entry; Register keeps each instance to one
                    // entry.
                    clients.Remove(client);
                    this._registries[deviceRegistry] = clients.ToArray();
                }
            }

            return true;


            // Uses the default equality of the array elements, unlike IsRegistered, which compares
            // references.
            bool containsClient(KeyValuePair<DeviceId, MeteringClient[]> entry) => entry.Value.Contains(client);
        }

        /// <summary>
        /// Frees the meter clients.
        /// </summary>
        /// <returns>All metering client instances that were in the registry.</returns>
        public MeteringClient[] Free()
        {
            lock (_syncRoot)
            {
                // Distinct collapses any repeats before the groups are cleared, so the caller gets
                // each instance once.
                var result = this._registries.SelectMany(list => list.Value).Distinct().ToArray();
                this._registries.Clear();
                return result;
            }
        }

        /// <summary>
        /// Removes a registry by key.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns>null if no registry exists for the device, empty if one exists but has no clients, or the list of removed metering client instances.</returns>
        internal MeteringClient[] RemoveRegistry(DeviceId deviceId)
        {
            lock (_syncRoot)
            {
                // Returns null rather than an empty array when the device has no group, so callers
                // can tell the two apart.
                if (!this._registries.TryGetValue(deviceId, out var registry)) return null;

                this._registries.Remove(deviceId);
                return registry;
            }
        }

        /// <summary>
        /// Resolves a group by its device identifier.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <returns>null if no registry exists for the device, empty if one exists but has no clients, or the list of metering client instances.</returns>
        internal MeteringClient[] ResolveGroup(DeviceId deviceId)
        {
            lock (_syncRoot)
            {
                // Returns the stored array itself; the copy-on-write updates leave it unchanged
                // afterwards.
                if (this._registries.TryGetValue(deviceId, out var clients)) return clients;
            }

            return null;
        }

        /// <summary>
        /// Resolves the registry.
        /// </summary>
        /// <returns>null if the registry is empty, or every metering client that is registered.</returns>
        internal MeteringClient[] ResolveRegistry()
        {
            lock (_syncRoot)
            {
                var clients = this._registries.SelectMany(list => list.Value).ToArray();
                // An empty registry yields null, never an empty array.
                if (clients.Length != 0) return clients;
            }

            return null;
        }

        /// <summary>
        /// Checks if a metering client has registered under the scope of any devices.
        /// </summary>
        /// <param name="client">The client to check.</param>
        /// <returns>True if the client is registered under the scope of any devices, False otherwise.</returns>
        private bool IsRegistered(MeteringClient client) => this._registries.Values.SelectMany(clients => clients).Any(item => ReferenceEquals(item, client));

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool releaseManaged)
        {
            // Nothing is released on the finalizer path.
            if (!releaseManaged) return;

            // ReSharper disable once InconsistentlySynchronizedField
            lock (_syncRoot)
            {
                this._registries.Clear();
            }
        }
    }
}

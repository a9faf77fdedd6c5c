using System;
using System.Collections.Generic;
using System.Linq;
using DanteFacade;
using PRIRORA.TempestDante.Metering;

namespace TempestDante.Metering;

/// <summary>
/// Represents a class that provides thread-safe caching of clients when
/// deactivation has occurred.
/// </summary>
internal class ClientCache {
  /// <summary>
  /// The <see cref="object"/> used to synchronize the <see
  /// cref="clients"/> field, so that multiple <see
  /// cref="System.Threading.Thread"/>s will safely update the
  /// <see cref="clients"/> field.
  /// </summary>
  private readonly object syncRoot = new();

  /// <summary>
  /// The cache that holds the clients (per device) that has had a
  /// deactivation workload.
  /// </summary>
  private readonly
  Dictionary<DanteFacade.DeviceId, MeteringClient[]> clients =
  new Dictionary<DanteFacade.DeviceId, MeteringClient[]>();

  /// <summary>
  /// Attempts to add a client to this collection.
  /// </summary>
  /// <param name="client">The client to add.</param>
  /// <param name="firstForDevice">
  /// <c>true</c> if this client was the first client for
  /// the device it represents; otherwise, <c>false</c>.
  /// </param>
  /// <returns>
  /// <c>false</c> if <paramref name="client"/> is already contained in this
  /// collection; otherwise, <c>true</c> if <paramref name="client"/> was
  /// successfully added to this collection.
  /// </returns>
  /// <exception cref="ArgumentException"><paramref name="client"/>
  /// specified a device that is <c>null</c>.</exception>
  public bool TryAdd(MeteringClient client, out bool firstForDevice) {
    firstForDevice = false;
    DanteFacade.DeviceId device = client.DeviceId;
    if (device is null) {
      throw new ArgumentException(
        "Client specifies a null device.", nameof(client)
      );
    }

    // Membership is checked across every device, so a client already cached under any device is
    // rejected, not only one cached under its own device.
    lock (this.syncRoot) {
      if (Contains(client))
        return false;

      // Arrays stored in the map are never changed in place; each add builds a new array, so an
      // array handed out earlier by GetDevice or GetAll keeps its old contents.
      if (this.clients.TryGetValue(device, out MeteringClient[]? existing)) {
        var list = existing.ToList();
        list.Add(client);

        this.clients[device] = list.ToArray();
      } else {
        this.clients[device] = new[] { client };
        // Only set when the device had no entry, e.g. adding A then B for one device reports true
        // for A and false for B.
        firstForDevice = true;
      }
    }

    return true;
  }

  /// <summary>
  /// Attempts to remove a client from this collection.
  /// </summary>
  /// <param name="client">The client to remove.</param>
  /// <param name="lastForDevice">
  /// <c>true</c> if this client was the last client (of its device) in this
  /// collection and is no longer present; otherwise, <c>false</c>
  /// if this client removed from this collection but not its device, or if
  /// this client was not removed.
  /// </param>
  /// <returns>
  /// <c>false</c> <paramref name="client"/> represents a device that is
  /// not currently contained in this collection; otherwise, <c>true</c>.
  /// </returns>
  public bool TryRemove(MeteringClient client, out bool lastForDevice) {
    lastForDevice = false;

    lock (this.syncRoot) {
      // The owning device is found by searching the arrays for the client, not by the client's
      // DeviceId, so removal works even if that property has changed since the add.
      KeyValuePair<
        DanteFacade.DeviceId, MeteringClient[]
      > entry = this.clients.FirstOrDefault(
        pair => pair.Value.Contains(client)
      );

      DanteFacade.DeviceId device = entry.Key;
      // FirstOrDefault gives a default pair when nothing matches; its null key means the client is
      // in no array.
      if (device is null)
        return false;

      // A device entry is removed as soon as its last client goes, so the map never holds an empty
      // array and TryGetValue finding a device means it has at least one client.
      if (entry.Value.Length == 1) {
        this.clients.Remove(device);
        lastForDevice = true;
      } else {
        var list = entry.Value.ToList();
        // TryAdd never stores a duplicate, so removing the first match removes the client
        // completely.
        list.Remove(client);

        this.clients[device] = list.ToArray();
      }
    }

    return true;
  }

  /// <summary>
  /// Returns a copy of this instance's cache of all clients,
  /// and removes them from this collection.
  /// </summary>
  /// <returns>
  /// A copy of this instance's cache of clients; the value is empty when this
  /// instance is empty.
  /// </returns>
  public MeteringClient[] TakeAll() {
    lock (this.syncRoot) {
      // Distinct only matters if one client were stored under two devices; TryAdd already refuses
      // that.
      MeteringClient[] result = this.clients.SelectMany(
        static (pair) => pair.Value
      ).Distinct().ToArray();

      this.clients.Clear();

      return result;
    }
  }

  /// <summary>
  /// Retrieves and removes metering clients associated with the specified
  /// device from the cache.
  /// </summary>
  /// <param name="device">The identifier of the device whose metering clients are to be retrieved and removed from the cache.</param>
  /// <returns>An array of <see cref="MeteringClient"/> objects associated with the specified device, or <c>null</c> if no clients are found.</returns>
  internal MeteringClient[]? TakeDevice(DanteFacade.DeviceId device) {
    lock (this.syncRoot) {
      // TakeDevice returns null rather than an empty array for an unknown device.
      if (!this.clients.TryGetValue(
        device, out MeteringClient[]? found
      )) return null;

      this.clients.Remove(device);
      return found;
    }
  }

  /// <summary>
  /// Retrieves the metering clients associated with the specified device.
  /// </summary>
  /// <param name="device">The device identifier to look up clients for.</param>
  /// <returns>
  /// An array of MeteringClient objects for the device, or null if no clients are found.
  /// </returns>
  internal MeteringClient[]? GetDevice(DanteFacade.DeviceId device) {
    // The array is returned while the lock is held; later adds or removes replace it rather than
    // change it, so callers may read it without locking.
    lock (this.syncRoot) {
      if (this.clients.TryGetValue(
        device, out MeteringClient[]? found
      )) return found;
    }

    return null;
  }

  /// <summary>
  /// Returns all clients in the cache without removing them.
  /// </summary>
  /// <returns>
  /// The array of all cached clients, or null if the cache is empty.
  /// </returns>
  internal MeteringClient[]? GetAll() {
    lock (this.syncRoot) {
      var result = this.clients.SelectMany(
        static (pair) => pair.Value
      ).ToArray();

      // GetAll returns null when empty, while TakeAll returns an empty array in the same case;
      // callers must handle each form.
      if (result.Length is not 0) return result;
    }

    return null;
  }

  /// <summary>
  /// Checks whether the specified client is already contained in the cache.
  /// </summary>
  /// <param name="client">The client to look for.</param>
  /// <returns>
  /// True if the specified client is in the cache, otherwise false.
  /// </returns>
  private bool Contains(MeteringClient client) {
    return this.clients.Values.SelectMany(
      static (list) => list
    ).Any(cached => cached == client);
  }

  /// <summary>
  /// Clears the cache and suppresses finalization of this instance.
  /// </summary>
  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Clears the internal cache if the disposing flag is set to true.
  /// </summary>
  /// <param name="disposing">The flag indicating whether to clear the cache.</param>
  private void Dispose(bool disposing) {
    // When disposing is false, nothing is done; only an explicit Dispose call clears the cache
    // under the lock.
    if (!disposing) return;

    lock (this.syncRoot) this.clients.Clear();
  }
}

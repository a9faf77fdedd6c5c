// Stand-in for the Dante network that the native Dante API browses (db_browse_*). The network holds
// the devices a test places with StandInNetwork.PlaceDevice and no others: by default it is empty.
// A browse that has been started holds every placed device in its network; when the runtime of its
// dapi next processes events, the node-changed callback registered with the browse is told of each
// device added or removed (the node is the device), then the network-changed callback of the change.
// A device carries its name, default name, ConMon vendor id, manufacturer id, model id and a Dante
// instance id the stand-in makes for it; it has no router info, versions or SDP descriptors. A removed
// device keeps its data for the handles already handed out, and no browse type finds it any more.
// What a placed device answers over ConMon is StandInDevice.cs; its routing, opened by name
// (closed while it is off the network, renamed with the browse told), RoutingDevices.cs.
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The stand-in's own entry point for tests (no part of the Dante API): places devices on the
/// stand-in network and removes them. Remove what you place: other tests expect an empty network.
/// </summary>
public static class StandInNetwork
{
    /// <summary>Places a device on the network; each id is 8 bytes (as a dante_id64).</summary>
    public static StandInDevice PlaceDevice(string name, byte[] vendorId, byte[] manufacturerId, byte[] modelId, string defaultName = null)
    {
        var device = new StandInDevice(name, defaultName ?? name, vendorId, manufacturerId, modelId);
        NativeMethods.Place(device);
        return device;
    }

    /// <summary>Places a removed device on the network again (it comes back).</summary>
    public static void PlaceDevice(StandInDevice device)
    {
        NativeMethods.Place(device);
    }

    /// <summary>Takes the device off the network.</summary>
    public static void RemoveDevice(StandInDevice device)
    {
        NativeMethods.Remove(device);
    }
}

public abstract unsafe partial class NativeMethods
{
    /// <summary>What the API holds for one browse.</summary>
    sealed class BrowseEntry
    {
        public IntPtr Runtime, Network;
        public bool Started;
        /// <summary>The registered callbacks, held as plain pointers (see Msclr.cs on Mono and function-pointer fields).</summary>
        public IntPtr NetworkChanged, NodeChanged;
    }

    /// <summary>The browses by handle; also the lock of the network's state.</summary>
    static readonly Dictionary<IntPtr, BrowseEntry> s_browses = new Dictionary<IntPtr, BrowseEntry>();
    static readonly List<StandInDevice> s_placedDevices = new List<StandInDevice>();
    /// <summary>Every device ever placed, by its db_browse_device handle.</summary>
    static readonly Dictionary<IntPtr, StandInDevice> s_deviceHandles = new Dictionary<IntPtr, StandInDevice>();

    internal static void Place(StandInDevice device)
    {
        lock (s_browses)
        {
            if (s_placedDevices.Contains(device)) return;
            s_placedDevices.Add(device);
            s_deviceHandles[device.Handle] = device;
            foreach (var pair in s_browses) if (pair.Value.Started) NodeChanged(pair.Key, pair.Value, device, db_node_change_t.DB_NODE_CHANGE_ADDED);
        }
        RoutingDevicePlaced(device, true);
    }

    internal static void Remove(StandInDevice device)
    {
        lock (s_browses)
        {
            if (!s_placedDevices.Remove(device)) return;
            foreach (var pair in s_browses) if (pair.Value.Started) NodeChanged(pair.Key, pair.Value, device, db_node_change_t.DB_NODE_CHANGE_REMOVED);
        }
        RoutingDevicePlaced(device, false);
    }

    /// <summary>The placed device of that name, or null.</summary>
    internal static StandInDevice PlacedDevice(string name)
    {
        lock (s_browses) return s_placedDevices.FirstOrDefault(device => device.Name == name);
    }

    internal static bool IsPlaced(StandInDevice device)
    {
        lock (s_browses) return s_placedDevices.Contains(device);
    }

    internal static StandInDevice[] PlacedDevices()
    {
        lock (s_browses) return s_placedDevices.ToArray();
    }

    /// <summary>When the browse's runtime next processes events: tells its callbacks of the device's change.</summary>
    static void NodeChanged(IntPtr browse, BrowseEntry entry, StandInDevice device, db_node_change_t change)
    {
        Post(entry.Runtime, () =>
        {
            lock (s_browses) if (!s_browses.ContainsKey(browse)) return;
            if (entry.NodeChanged != IntPtr.Zero) ((delegate*<db_browse*, db_node_t*, db_node_change_t, void>)(void*)entry.NodeChanged)((db_browse*)browse, (db_node_t*)device.Handle, change);
            if (entry.NetworkChanged != IntPtr.Zero) ((delegate*<db_browse*, void>)(void*)entry.NetworkChanged)((db_browse*)browse);
        });
    }

    static BrowseEntry NetworkEntry(db_browse_network* network)
    {
        lock (s_browses) return s_browses.Values.FirstOrDefault(entry => entry.Network == (IntPtr)network);
    }

    static StandInDevice BrowsedDevice(db_browse_device* device)
    {
        lock (s_browses) return s_deviceHandles.TryGetValue((IntPtr)device, out var found) ? found : null;
    }

    public static uint db_browse_new_dapi(dapi* p0, uint p1, db_browse** p2)
    {
        *p2 = Alloc<db_browse>();
        lock (s_browses) s_browses[(IntPtr)(*p2)] = new BrowseEntry { Runtime = (IntPtr)dapi_get_runtime(p0), Network = (IntPtr)Child(*p2, 1) };
        return Success;
    }

    public static void db_browse_set_network_changed_callback(db_browse* p0, delegate*<db_browse*, void> callback)
    {
        lock (s_browses) if (s_browses.TryGetValue((IntPtr)p0, out var entry)) entry.NetworkChanged = (IntPtr)callback;
    }

    public static void db_browse_set_node_changed_callback(db_browse* p0, delegate*<db_browse*, db_node_t*, db_node_change_t, void> callback)
    {
        lock (s_browses) if (s_browses.TryGetValue((IntPtr)p0, out var entry)) entry.NodeChanged = (IntPtr)callback;
    }

    /// <summary>Starts browsing: the devices on the network are found (reported added) when the runtime next processes events.</summary>
    public static uint db_browse_start(db_browse* p0)
    {
        lock (s_browses)
        {
            if (!s_browses.TryGetValue((IntPtr)p0, out var entry)) return NotFound;
            if (entry.Started) return Success;
            entry.Started = true;
            foreach (var device in s_placedDevices) NodeChanged((IntPtr)p0, entry, device, db_node_change_t.DB_NODE_CHANGE_ADDED);
        }
        return Success;
    }

    public static uint db_browse_start_config(db_browse* p0, db_browse_config_t* p1) { return db_browse_start(p0); }
    public static void db_browse_stop(db_browse* p0) { lock (s_browses) if (s_browses.TryGetValue((IntPtr)p0, out var entry)) entry.Started = false; }
    public static void db_browse_delete(db_browse* p0) { lock (s_browses) s_browses.Remove((IntPtr)p0); Free(p0); }
    public static db_browse_network* db_browse_get_network(db_browse* p0) { return (db_browse_network*)Child(p0, 1); }

    public static uint db_browse_network_get_num_devices(db_browse_network* p0)
    {
        var entry = NetworkEntry(p0);
        lock (s_browses) return entry != null && entry.Started ? (uint)s_placedDevices.Count : 0;
    }

    public static db_browse_device* db_browse_network_device_with_name(db_browse_network* p0, sbyte* p1)
    {
        var entry = NetworkEntry(p0);
        var device = p1 == null ? null : PlacedDevice(new string(p1));
        lock (s_browses) return entry != null && entry.Started && device != null ? (db_browse_device*)device.Handle : null;
    }

    /// <summary>The browse types that find the device: one (an mDNS browse) while it is on the network, none after.</summary>
    public static uint db_browse_device_get_browse_types(db_browse_device* p0) { var device = BrowsedDevice(p0); return device != null && IsPlaced(device) ? 1u : 0u; }
    public static sbyte* db_browse_device_get_name(db_browse_device* p0) { var device = BrowsedDevice(p0); return device == null ? null : (sbyte*)device.NameText; }
    public static sbyte* db_browse_device_get_default_name(db_browse_device* p0) { var device = BrowsedDevice(p0); return device == null ? null : (sbyte*)device.DefaultNameText; }
    public static dante_id64* db_browse_device_get_vendor_id(db_browse_device* p0) { var device = BrowsedDevice(p0); return device == null ? null : (dante_id64*)device.VendorIdBlock; }
    public static dante_id64* db_browse_device_get_manufacturer_id(db_browse_device* p0) { var device = BrowsedDevice(p0); return device == null ? null : (dante_id64*)device.ManufacturerIdBlock; }
    public static dante_id64* db_browse_device_get_model_id(db_browse_device* p0) { var device = BrowsedDevice(p0); return device == null ? null : (dante_id64*)device.ModelIdBlock; }
    public static dante_instance_id* db_browse_device_get_instance_id(db_browse_device* p0) { var device = BrowsedDevice(p0); return device == null ? null : device.Instance; }
}

// Stand-in for the routing devices of the native Dante API (dr_devices_*, dr_device_*,
// dr_txchannel_*, dr_rxchannel_* accessors): a devices collection of a dapi opens a device of the
// stand-in network (StandInNetwork.cs) by name, or this machine's device (open local: a device of the
// machine's name, on no network), as a handle of its own. A device not on the network is not found.
// An open handle is resolving at first; when the dapi's runtime next processes events it is
// resolved, then active, each told through the changed callback registered with its collection
// (state, and with resolved its addresses). A device taken off the network closes (its handles go
// back to the initial state, told the same way); placed again, they resolve and become active
// again. A handle reports the device's name, its one IPv4 address (StandInDeviceRouting.cs), one
// interface and its channels (as many as the device had when it was opened): ids, names, a
// transmit channel's labels, a receive channel's subscription and whether it resolves (a device of
// that name carries a transmit channel of that name or label). Components and channels are stale
// until updated (RoutingRequests.cs). Status flags, latencies, flows and formats keep the defaults of
// NativeMethods.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

public abstract unsafe partial class NativeMethods
{
    /// <summary>The change flags of a device the facade's Device reads (stand-in values, bit n as it numbers them).</summary>
    const uint ChangeTxChannels = 0x1, ChangeRxChannels = 0x2, ChangeTxLabels = 0x4, ChangeTxFlows = 0x8, ChangeRxFlows = 0x10,
        ChangeName = 0x40, ChangeState = 0x80, ChangeAddresses = 0x400;

    /// <summary>A receive channel's status (dr_rxchannel_get_status): no subscription, its device or channel not found, found.</summary>
    const byte RxNone = 0, RxUnresolved = 1, RxResolved = 2;

    /// <summary>What the API holds for one devices collection.</summary>
    sealed class RoutingDevicesEntry
    {
        public IntPtr Runtime;
        /// <summary>The registered callbacks, held as plain pointers (see Msclr.cs on Mono and function-pointer fields).</summary>
        public IntPtr Changed, Response;
    }

    /// <summary>What the API holds for one open device handle.</summary>
    sealed class OpenDeviceEntry
    {
        public IntPtr Handle;
        public RoutingDevicesEntry Devices;
        public StandInDevice Device;
        public bool Closed;
        public dr_device_state_t State = dr_device_state_t.DR_DEVICE_STATE_RESOLVING;
        public readonly bool[] StaleComponents = Enumerable.Repeat(true, (int)dr_device_component_t.DR_DEVICE_COMPONENT_COUNT).ToArray();
        public readonly List<IntPtr> Pending = new List<IntPtr>();
        public IntPtr[] TxChannels, RxChannels;
    }

    /// <summary>A channel handle: the open device, the direction and the position.</summary>
    sealed class ChannelEntry
    {
        public OpenDeviceEntry Owner;
        public bool Tx;
        public int Index;
        public bool Stale = true;

        public StandInDevice.RoutingChannel Channel
        {
            get { return Owner.Device.Channel(Tx, Index); }
        }
    }

    /// <summary>The lock of the routing state, devices' channels included.</summary>
    static readonly object s_routing = new object();
    static readonly Dictionary<IntPtr, RoutingDevicesEntry> s_routingDevices = new Dictionary<IntPtr, RoutingDevicesEntry>();
    static readonly Dictionary<IntPtr, OpenDeviceEntry> s_openDevices = new Dictionary<IntPtr, OpenDeviceEntry>();
    static readonly Dictionary<IntPtr, ChannelEntry> s_channels = new Dictionary<IntPtr, ChannelEntry>();
    static readonly Dictionary<IntPtr, string> s_openConfigs = new Dictionary<IntPtr, string>();
    static readonly Dictionary<string, IntPtr> s_texts = new Dictionary<string, IntPtr>();
    static StandInDevice s_localDevice;

    /// <summary>A native copy of the text, kept for the process (callers read it after the call); null for null.</summary>
    static sbyte* Text(string text)
    {
        if (text == null) return null;
        lock (s_texts)
        {
            if (!s_texts.TryGetValue(text, out IntPtr native)) s_texts[text] = native = Marshal.StringToHGlobalAnsi(text);
            return (sbyte*)native;
        }
    }

    static bool Reachable(StandInDevice device)
    {
        return device == s_localDevice || IsPlaced(device);
    }

    static OpenDeviceEntry OpenEntry(dr_device* device)
    {
        return device != null && s_openDevices.TryGetValue((IntPtr)device, out var open) ? open : null;
    }

    static ChannelEntry ChannelOf(void* channel)
    {
        return channel != null && s_channels.TryGetValue((IntPtr)channel, out var entry) ? entry : null;
    }

    public static uint dr_devices_new_dapi(dapi* p0, dr_devices** p1)
    {
        *p1 = Alloc<dr_devices>();
        lock (s_routing) s_routingDevices[(IntPtr)(*p1)] = new RoutingDevicesEntry { Runtime = (IntPtr)dapi_get_runtime(p0) };
        return Success;
    }

    public static uint dr_devices_delete(dr_devices* p0)
    {
        lock (s_routing) s_routingDevices.Remove((IntPtr)p0);
        Free(p0);
        return Success;
    }

    /// <summary>Registers the callback told of an open device's changes (its handle and change flags).</summary>
    public static void dr_devices_set_device_changed_callback(dr_devices* p0, delegate*<dr_device*, uint, void> callback)
    {
        lock (s_routing) if (s_routingDevices.TryGetValue((IntPtr)p0, out var entry)) entry.Changed = (IntPtr)callback;
    }

    /// <summary>Registers the callback that answers an open device's requests (its handle, the request and the result).</summary>
    public static void dr_devices_set_device_response_callback(dr_devices* p0, delegate*<dr_device*, void*, uint, void> callback)
    {
        lock (s_routing) if (s_routingDevices.TryGetValue((IntPtr)p0, out var entry)) entry.Response = (IntPtr)callback;
    }

    public static uint dr_devices_num_requests_pending(dr_devices* p0)
    {
        lock (s_routing)
        {
            if (!s_routingDevices.TryGetValue((IntPtr)p0, out var entry)) return 0;
            return (uint)s_openDevices.Values.Where(open => open.Devices == entry).Sum(open => open.Pending.Count);
        }
    }

    public static dr_device_open* dr_device_open_config_new(sbyte* p0)
    {
        var config = Alloc<dr_device_open>();
        lock (s_routing) s_openConfigs[(IntPtr)config] = p0 == null ? null : new string(p0);
        return config;
    }

    public static void dr_device_open_config_free(dr_device_open* p0)
    {
        lock (s_routing) s_openConfigs.Remove((IntPtr)p0);
        Free(p0);
    }

    /// <summary>Opens the device of the configuration's name on the stand-in network; not found when none is placed.</summary>
    public static uint dr_device_open_with_config(dr_devices* p0, dr_device_open* p1, dr_device** p2)
    {
        *p2 = null;
        lock (s_routing)
        {
            s_openConfigs.TryGetValue((IntPtr)p1, out string name);
            var device = name == null ? null : PlacedDevice(name);
            if (!s_routingDevices.TryGetValue((IntPtr)p0, out var devices) || device == null) return NotFound;
            *p2 = Open(devices, device);
        }
        return Success;
    }

    /// <summary>Opens this machine's device: a device of the machine's name, on no network.</summary>
    public static uint dr_device_open_local(dr_devices* devices, dr_device** device)
    {
        *device = null;
        lock (s_routing)
        {
            if (!s_routingDevices.TryGetValue((IntPtr)devices, out var entry)) return NotFound;
            if (s_localDevice == null) s_localDevice = new StandInDevice(Environment.MachineName.ToLowerInvariant(), null, null, null, null);
            *device = Open(entry, s_localDevice);
        }
        return Success;
    }

    /// <summary>A new handle on the device, with its channels, resolving until the runtime next processes events.</summary>
    static dr_device* Open(RoutingDevicesEntry devices, StandInDevice device)
    {
        var open = new OpenDeviceEntry { Handle = Marshal.AllocHGlobal(1), Devices = devices, Device = device };
        open.TxChannels = Channels(open, true, device.TxChannelCount);
        open.RxChannels = Channels(open, false, device.RxChannelCount);
        s_openDevices[open.Handle] = open;
        Resolve(open);
        return (dr_device*)open.Handle;
    }

    static IntPtr[] Channels(OpenDeviceEntry open, bool tx, int count)
    {
        var handles = new IntPtr[Math.Max(0, count)];
        for (int i = 0; i < handles.Length; i++)
        {
            handles[i] = Marshal.AllocHGlobal(1);
            s_channels[handles[i]] = new ChannelEntry { Owner = open, Tx = tx, Index = i };
        }
        return handles;
    }

    /// <summary>When the runtime next processes events: the handle of a device on the network is resolved, then active.</summary>
    static void Resolve(OpenDeviceEntry open)
    {
        Post(open.Devices.Runtime, () =>
        {
            lock (s_routing)
            {
                if (open.Closed || !Reachable(open.Device)) return;
                open.State = dr_device_state_t.DR_DEVICE_STATE_RESOLVED;
                for (int i = 0; i < open.StaleComponents.Length; i++) open.StaleComponents[i] = true;
            }
            Changed(open, ChangeState | ChangeAddresses);
            lock (s_routing)
            {
                if (open.Closed || open.State != dr_device_state_t.DR_DEVICE_STATE_RESOLVED) return;
                open.State = dr_device_state_t.DR_DEVICE_STATE_ACTIVE;
            }
            Changed(open, ChangeState);
        });
    }

    /// <summary>Tells the handle's collection of its changes, unless it has been closed.</summary>
    static void Changed(OpenDeviceEntry open, uint flags)
    {
        IntPtr callback;
        lock (s_routing)
        {
            if (open.Closed) return;
            callback = open.Devices.Changed;
        }
        if (callback != IntPtr.Zero) ((delegate*<dr_device*, uint, void>)(void*)callback)((dr_device*)open.Handle, flags);
    }

    /// <summary>The device has come onto the network (resolving its handles again) or left it (closing them).</summary>
    internal static void RoutingDevicePlaced(StandInDevice device, bool placed)
    {
        lock (s_routing)
        {
            foreach (var open in s_openDevices.Values.Where(open => open.Device == device))
            {
                if (placed)
                {
                    Resolve(open);
                    continue;
                }
                var left = open;
                Post(left.Devices.Runtime, () =>
                {
                    lock (s_routing) left.State = dr_device_state_t.DR_DEVICE_STATE_INITIAL;
                    Changed(left, ChangeState);
                });
            }
        }
    }

    /// <summary>Closes the handle: its requests go unanswered.</summary>
    public static void dr_device_close(dr_device* p0)
    {
        lock (s_routing)
        {
            var open = OpenEntry(p0);
            if (open == null) return;
            open.Closed = true;
            open.Pending.Clear();
            s_openDevices.Remove(open.Handle);
            foreach (var channel in open.TxChannels.Concat(open.RxChannels)) s_channels.Remove(channel);
        }
    }

    public static dr_device_state_t dr_device_get_state(dr_device* p0) { lock (s_routing) return OpenEntry(p0)?.State ?? dr_device_state_t.DR_DEVICE_STATE_INITIAL; }
    public static sbyte* dr_device_get_name(dr_device* p0) { lock (s_routing) return Text(OpenEntry(p0)?.Device.Name); }
    public static sbyte* dr_device_get_actual_name(dr_device* p0) { return dr_device_get_name(p0); }
    public static ushort dr_device_num_interfaces(dr_device* p0) { lock (s_routing) return OpenEntry(p0) == null ? (ushort)0 : (ushort)1; }
    public static ushort dr_device_num_txchannels(dr_device* p0) { lock (s_routing) return (ushort)(OpenEntry(p0)?.TxChannels.Length ?? 0); }
    public static ushort dr_device_num_rxchannels(dr_device* p0) { lock (s_routing) return (ushort)(OpenEntry(p0)?.RxChannels.Length ?? 0); }

    /// <summary>The device's addresses, one per interface: its one IPv4 address (no port modelled).</summary>
    public static uint dr_device_get_addresses(dr_device* p0, uint* p1, dante_ipv4_address* p2)
    {
        lock (s_routing)
        {
            var open = OpenEntry(p0);
            if (open == null) return NotFound;
            if (*p1 >= 1) p2[0] = new dante_ipv4_address { host = BitConverter.ToUInt32(open.Device.Address.GetAddressBytes(), 0), port = 0 };
            *p1 = 1;
        }
        return Success;
    }

    public static uint dr_device_is_component_stale(dr_device* p0, dr_device_component_t p1) { lock (s_routing) return OpenEntry(p0)?.StaleComponents[(int)p1] == true ? 1u : 0u; }
    public static void dr_device_mark_component_stale(dr_device* p0, dr_device_component_t p1) { lock (s_routing) { var open = OpenEntry(p0); if (open != null) open.StaleComponents[(int)p1] = true; } }
    public static uint dr_device_is_request_active(dr_device* p0, void* p1) { lock (s_routing) return OpenEntry(p0)?.Pending.Contains((IntPtr)p1) == true ? 1u : 0u; }
    public static uint dr_device_cancel_request(dr_device* p0, void* p1) { lock (s_routing) return OpenEntry(p0)?.Pending.Remove((IntPtr)p1) == true ? Success : NotFound; }
    public static dr_device* dr_txchannel_get_device(dr_txchannel* p0) { lock (s_routing) return (dr_device*)(ChannelOf(p0)?.Owner.Handle ?? IntPtr.Zero); }
    public static dr_device* dr_rxchannel_get_device(dr_rxchannel* p0) { lock (s_routing) return (dr_device*)(ChannelOf(p0)?.Owner.Handle ?? IntPtr.Zero); }
    public static ushort dr_txchannel_get_id(dr_txchannel* p0) { lock (s_routing) return ChannelOf(p0)?.Channel.Id ?? 0; }
    public static ushort dr_rxchannel_get_id(dr_rxchannel* p0) { lock (s_routing) return ChannelOf(p0)?.Channel.Id ?? 0; }
    public static sbyte* dr_txchannel_get_canonical_name(dr_txchannel* p0) { lock (s_routing) return Text(ChannelOf(p0)?.Channel.Name); }
    public static sbyte* dr_rxchannel_get_name(dr_rxchannel* p0) { lock (s_routing) return Text(ChannelOf(p0)?.Channel.Name); }
    public static uint dr_txchannel_is_enabled(dr_txchannel* p0) { lock (s_routing) return ChannelOf(p0) == null ? 0u : 1u; }
    public static uint dr_txchannel_is_stale(dr_txchannel* p0) { lock (s_routing) return ChannelOf(p0)?.Stale == true ? 1u : 0u; }
    public static uint dr_rxchannel_is_stale(dr_rxchannel* p0) { lock (s_routing) return ChannelOf(p0)?.Stale == true ? 1u : 0u; }
    public static void dr_txchannel_mark_stale(dr_txchannel* p0) { MarkStale(p0); }
    public static void dr_rxchannel_mark_stale(dr_rxchannel* p0) { MarkStale(p0); }

    /// <summary>A stale channel makes its component stale.</summary>
    static void MarkStale(void* channel)
    {
        lock (s_routing)
        {
            var entry = ChannelOf(channel);
            if (entry == null) return;
            entry.Stale = true;
            entry.Owner.StaleComponents[(int)(entry.Tx ? dr_device_component_t.DR_DEVICE_COMPONENT_TXCHANNELS : dr_device_component_t.DR_DEVICE_COMPONENT_RXCHANNELS)] = true;
        }
    }

    /// <summary>The transmit channel's labels: up to the count asked for are copied, the count set to how many it has.</summary>
    public static uint dr_txchannel_get_txlabels(dr_txchannel* p0, ushort* p1, dr_txlabel_t* p2)
    {
        lock (s_routing)
        {
            var entry = ChannelOf(p0);
            if (entry == null) return NotFound;
            var labels = entry.Channel.Labels.ToArray();
            for (int i = 0; i < Math.Min(labels.Length, *p1); i++)
            {
                p2[i].id = labels[i].Key;
                byte[] name = System.Text.Encoding.ASCII.GetBytes(labels[i].Value);
                for (int j = 0; j < 32; j++) p2[i].name[j] = j < Math.Min(name.Length, 31) ? (sbyte)name[j] : (sbyte)0;
            }
            *p1 = (ushort)labels.Length;
        }
        return Success;
    }

    /// <summary>Whether the transmit channel carries the name as its own, or (when asked) as one of its labels.</summary>
    public static uint dr_txchannel_has_name(dr_txchannel* p0, sbyte* p1, uint p2)
    {
        string name = p1 == null ? null : new string(p1);
        lock (s_routing)
        {
            var channel = ChannelOf(p0)?.Channel;
            return channel != null && (channel.Name == name || p2 != 0 && channel.Labels.ContainsValue(name)) ? 1u : 0u;
        }
    }

    /// <summary>The receive channel's subscription as channel@device; null when it has none.</summary>
    public static sbyte* dr_rxchannel_get_subscription(dr_rxchannel* p0)
    {
        lock (s_routing)
        {
            var channel = ChannelOf(p0)?.Channel;
            return channel?.SubscribedDevice == null ? null : Text(channel.SubscribedChannel + "@" + channel.SubscribedDevice);
        }
    }

    public static sbyte* dr_rxchannel_get_subscription_device(dr_rxchannel* p0) { lock (s_routing) return Text(ChannelOf(p0)?.Channel.SubscribedDevice); }
    public static sbyte* dr_rxchannel_get_subscription_channel(dr_rxchannel* p0) { lock (s_routing) return Text(ChannelOf(p0)?.Channel.SubscribedChannel); }

    /// <summary>None without a subscription; resolved when a device of the name (this machine's included) carries such a transmit channel.</summary>
    public static byte dr_rxchannel_get_status(dr_rxchannel* p0)
    {
        lock (s_routing)
        {
            var channel = ChannelOf(p0)?.Channel;
            if (channel?.SubscribedDevice == null) return RxNone;
            var device = channel.SubscribedDevice == s_localDevice?.Name ? s_localDevice : PlacedDevice(channel.SubscribedDevice);
            return device?.TxChannelNamed(channel.SubscribedChannel) != null ? RxResolved : RxUnresolved;
        }
    }
}

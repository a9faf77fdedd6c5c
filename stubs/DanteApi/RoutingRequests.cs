// Stand-in for the routing requests of the native Dante API (dr_device_*, dr_rxchannel_*,
// dr_txchannel_* and dr_rxflow_config_* calls that a routing device submits): a request on an open
// handle (RoutingDevices.cs) is pending until the handle's runtime next processes events, when it is
// carried out on the device (unless cancelled or the handle closed) and answered through the
// response callback of the handle's collection, after the changes it made have been told through
// the changed callback. A device off the network answers not-found. Ping and the capabilities query
// are answered; updating a component makes it (and its channels) fresh, with its change told when it
// was stale. A rename gives the device its new name (an empty one is refused): its handles are told,
// and each running browse finds the device's node again under the new name (reported added). A
// receive channel's subscription is set by subscribe or by batch subscribe (per entry the channel id,
// then the device and channel names) and cleared by an empty one; a receive channel is named (no name
// gives back its default); a transmit channel's labels are added and taken off. Rxflow configs
// (AES67) are not modelled: a commit answers not-found.
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>The routing request calls of the Dante API, as the facade submits them.</summary>
public abstract unsafe partial class NativeMethods
{
    /// <summary>The change flag of each component (dr_device_component_t order); the QoS transmit flows count as transmit flows.</summary>
    static readonly uint[] s_componentChanges = { ChangeTxChannels, ChangeRxChannels, ChangeTxFlows, ChangeTxFlows, ChangeRxFlows, ChangeTxLabels };

    /// <summary>What a request carried out has left to tell (changes), run after the routing lock is let go and before the answer.</summary>
    static readonly List<Action> s_afterRequest = new List<Action>();

    /// <summary>
    /// Submits a request on an open handle: pending until its runtime processes events, when the work
    /// is carried out under the routing lock and answered.
    /// </summary>
    static uint DeviceRequest(dr_device* device, void* request, Func<OpenDeviceEntry, uint> carryOut)
    {
        OpenDeviceEntry open;
        lock (s_routing)
        {
            open = OpenEntry(device);
            if (open == null) return NotFound;
            open.Pending.Add((IntPtr)request);
        }
        Post(open.Devices.Runtime, () =>
        {
            uint result;
            Action[] after;
            IntPtr response;
            lock (s_routing)
            {
                if (!open.Pending.Remove((IntPtr)request)) return;
                result = Reachable(open.Device) ? carryOut(open) : NotFound;
                after = s_afterRequest.ToArray();
                s_afterRequest.Clear();
                response = open.Devices.Response;
            }
            foreach (var action in after) action();
            if (response != IntPtr.Zero) ((delegate*<dr_device*, void*, uint, void>)(void*)response)((dr_device*)open.Handle, request, result);
        });
        return Success;
    }

    /// <summary>After the request: tells every open handle of the device of the changes.</summary>
    static void Tell(StandInDevice device, uint flags)
    {
        foreach (var open in s_openDevices.Values) if (open.Device == device) s_afterRequest.Add(() => Changed(open, flags));
    }

    public static uint dr_device_ping(dr_device* device, void* request) { return DeviceRequest(device, request, open => Success); }
    public static uint dr_device_query_capabilities(dr_device* device, void* request) { return DeviceRequest(device, request, open => Success); }

    /// <summary>Makes the component and its channels fresh; its change is told to this handle when it was stale.</summary>
    public static uint dr_device_update_component(dr_device* device, void* request, dr_device_component_t component)
    {
        return DeviceRequest(device, request, open =>
        {
            bool stale = open.StaleComponents[(int)component];
            open.StaleComponents[(int)component] = false;
            if (component == dr_device_component_t.DR_DEVICE_COMPONENT_TXCHANNELS || component == dr_device_component_t.DR_DEVICE_COMPONENT_RXCHANNELS)
                foreach (var channel in component == dr_device_component_t.DR_DEVICE_COMPONENT_TXCHANNELS ? open.TxChannels : open.RxChannels) s_channels[channel].Stale = false;
            if (stale) s_afterRequest.Add(() => Changed(open, s_componentChanges[(int)component]));
            return Success;
        });
    }

    public static uint dr_device_txchannel_at_index(dr_device* device, ushort index, dr_txchannel** channel) { return ChannelAt(device, true, index, (void**)channel); }
    public static uint dr_device_rxchannel_at_index(dr_device* device, ushort index, dr_rxchannel** channel) { return ChannelAt(device, false, index, (void**)channel); }

    static uint ChannelAt(dr_device* device, bool tx, ushort index, void** channel)
    {
        lock (s_routing)
        {
            var channels = tx ? OpenEntry(device)?.TxChannels : OpenEntry(device)?.RxChannels;
            *channel = channels != null && index < channels.Length ? (void*)channels[index] : null;
            return *channel == null ? NotFound : Success;
        }
    }

    /// <summary>Renames the device: its handles are told of the new name, and each running browse finds the device (its node) under it.</summary>
    public static uint dr_device_rename(dr_device* device, void* request, sbyte* name)
    {
        string newName = name == null ? null : new string(name);
        return DeviceRequest(device, request, open =>
        {
            if (string.IsNullOrEmpty(newName)) return InvalidState;
            open.Device.Rename(newName);
            Tell(open.Device, ChangeName);
            s_afterRequest.Add(() =>
            {
                lock (s_browses) foreach (var pair in s_browses) if (pair.Value.Started) NodeChanged(pair.Key, pair.Value, open.Device, db_node_change_t.DB_NODE_CHANGE_ADDED);
            });
            return Success;
        });
    }

    /// <summary>Sets the subscriptions of a batch of receive channels: per entry the channel id and the device and channel names, 32 bytes each (empty for none).</summary>
    public static uint dr_device_batch_subscribe(dr_device* device, void* request, dr_batch_subscription* batch, ushort count)
    {
        const int NameLength = 32, EntrySize = 2 + 2 * NameLength;
        var entries = new List<Tuple<ushort, string, string>>();
        for (int i = 0; i < count; i++)
        {
            byte* entry = (byte*)batch + i * EntrySize;
            entries.Add(Tuple.Create(*(ushort*)entry, new string((sbyte*)entry + 2), new string((sbyte*)entry + 2 + NameLength)));
        }
        return DeviceRequest(device, request, open =>
        {
            uint result = Success;
            foreach (var entry in entries)
            {
                if (entry.Item1 < 1 || entry.Item1 > open.RxChannels.Length) result = NotFound;
                else Subscribe(open.Device.Channel(false, entry.Item1 - 1), entry.Item2, entry.Item3);
            }
            Tell(open.Device, ChangeRxChannels);
            return result;
        });
    }

    static void Subscribe(StandInDevice.RoutingChannel channel, string deviceName, string channelName)
    {
        bool none = string.IsNullOrEmpty(deviceName) || string.IsNullOrEmpty(channelName);
        channel.SubscribedDevice = none ? null : deviceName;
        channel.SubscribedChannel = none ? null : channelName;
    }

    /// <summary>Submits a request on a channel's handle, carried out on the channel of the device.</summary>
    static uint ChannelRequest(void* channel, void* request, uint change, Action<StandInDevice.RoutingChannel> carryOut)
    {
        IntPtr owner;
        lock (s_routing)
        {
            var entry = ChannelOf(channel);
            if (entry == null) return NotFound;
            owner = entry.Owner.Handle;
        }
        return DeviceRequest((dr_device*)owner, request, open =>
        {
            var entry = ChannelOf(channel);
            if (entry == null) return NotFound;
            carryOut(entry.Channel);
            Tell(open.Device, change);
            return Success;
        });
    }

    /// <summary>Subscribes the receive channel to a transmit channel of a device; no names clear its subscription.</summary>
    public static uint dr_rxchannel_subscribe(dr_rxchannel* channel, void* request, sbyte* deviceName, sbyte* channelName)
    {
        string device = deviceName == null ? null : new string(deviceName), name = channelName == null ? null : new string(channelName);
        return ChannelRequest(channel, request, ChangeRxChannels, rx => Subscribe(rx, device, name));
    }

    /// <summary>Names the receive channel; no name gives it back its default name.</summary>
    public static uint dr_rxchannel_set_name(dr_rxchannel* channel, void* request, sbyte* name)
    {
        string newName = name == null ? null : new string(name);
        return ChannelRequest(channel, request, ChangeRxChannels, rx => rx.Name = newName ?? rx.DefaultName);
    }

    public static uint dr_txchannel_add_txlabel(dr_txchannel* channel, void* request, sbyte* name)
    {
        string label = name == null ? null : new string(name);
        return ChannelRequest(channel, request, ChangeTxLabels, tx => { if (label != null && !tx.Labels.ContainsValue(label)) tx.Labels.Add((ushort)(tx.Labels.Count == 0 ? 1 : tx.Labels.Keys.Max() + 1), label); });
    }

    /// <summary>Takes the label off the transmit channel; no name takes all its labels off.</summary>
    public static uint dr_txchannel_remove_txlabel(dr_txchannel* channel, void* request, sbyte* name)
    {
        string label = name == null ? null : new string(name);
        return ChannelRequest(channel, request, ChangeTxLabels, tx =>
        {
            foreach (var id in tx.Labels.Where(pair => label == null || pair.Value == label).Select(pair => pair.Key).ToArray()) tx.Labels.Remove(id);
        });
    }

    public static uint dr_rxflow_config_commit(dr_rxflow_config* config, void* request) { return NotFound; }
}

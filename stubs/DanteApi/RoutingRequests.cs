// Stand-in for the routing requests of the native Dante API (dr_device_*, dr_rxchannel_*,
// dr_txchannel_* and dr_rxflow_config_* calls that a routing device submits): a request on an open
// handle (RoutingDevices.cs) is pending until the handle's runtime next processes events, when it is
// carried out on the device (unless cancelled or the handle closed) and answered through the
// response callback of the handle's collection, after the changes it made have been told through
// the changed callback. A device off the network answers not-found. Ping and the capabilities query
// are answered; updating a component makes it (and its channels) fresh, with its change told when it
// was stale. Rxflow configs (AES67) are not modelled: a commit answers not-found.
using System;
using System.Collections.Generic;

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
            if (stale) s_afterRequest.Add(() => Changed(open, s_componentChanges[(int)component]));
            return Success;
        });
    }

    public static uint dr_device_txchannel_at_index(dr_device* device, ushort index, dr_txchannel** channel) { return NotFound; }
    public static uint dr_device_rxchannel_at_index(dr_device* device, ushort index, dr_rxchannel** channel) { return NotFound; }
    public static uint dr_device_rename(dr_device* device, void* request, sbyte* name) { return NotFound; }
    public static uint dr_device_batch_subscribe(dr_device* device, void* request, dr_batch_subscription* batch, ushort count) { return NotFound; }
    public static uint dr_rxflow_config_commit(dr_rxflow_config* config, void* request) { return NotFound; }
    public static uint dr_rxchannel_subscribe(dr_rxchannel* channel, void* request, sbyte* deviceName, sbyte* channelName) { return NotFound; }
    public static uint dr_rxchannel_set_name(dr_rxchannel* channel, void* request, sbyte* name) { return NotFound; }
    public static uint dr_txchannel_add_txlabel(dr_txchannel* channel, void* request, sbyte* name) { return NotFound; }
    public static uint dr_txchannel_remove_txlabel(dr_txchannel* channel, void* request, sbyte* name) { return NotFound; }
}

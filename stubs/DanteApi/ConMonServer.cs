// Stand-in for this machine's local ConMon server (part of the Dante software on the PC) as the
// native ConMon client of the Dante API reaches it: a client connects to it, its subscribe and
// unsubscribe requests are carried out by the server and answered through the callbacks the client
// registered, when the client's runtime processes its events. The server keeps each client's global
// subscriptions; device subscriptions need the device on the network, and this stand-in's network
// has none, so they are answered not-found. A client registers for the monitoring messages of a
// channel and direction; a monitoring message a client sends goes out from this machine's device, and
// every client registered for the outbound messages of its channel gets it, with the sender's
// instance (this machine's device) as its source.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

public abstract unsafe partial class NativeMethods
{
    /// <summary>aud_error_t AUD_ERR_INVALIDSTATE: what a client not connected to the server is answered.</summary>
    public const uint InvalidState = 5;
    /// <summary>Stand-in default: the requests a client may have pending at once.</summary>
    const uint DefaultRequestLimit = 32;

    /// <summary>Stand-in capacity of the server: the largest message body it carries (the facade's own default before it connects).</summary>
    const ulong MaxBodySize = 1448;

    /// <summary>What the server and the API hold for one client.</summary>
    sealed class ConMonClientEntry
    {
        public IntPtr Runtime;
        public global::conmon_client_state State;
        public uint RequestLimit = DefaultRequestLimit;
        /// <summary>The registered callbacks, held as plain pointers (see Msclr.cs on Mono and function-pointer fields).</summary>
        public IntPtr StateChanged, Response, MonitoringMessage;
        public readonly List<IntPtr> Pending = new List<IntPtr>();
        public readonly HashSet<ushort> GlobalChannels = new HashSet<ushort>();
        /// <summary>The monitoring messages the client receives: channel and direction, as channel &lt;&lt; 16 | direction.</summary>
        public readonly HashSet<uint> MonitoringChannels = new HashSet<uint>();
    }

    /// <summary>conmon_channel_direction CONMON_CHANNEL_DIRECTION_TX: the messages a device sends out.</summary>
    const ushort DirectionTx = 0;

    /// <summary>
    /// The instance of this process on this machine's Dante device: the device id is the EUI-64 of the
    /// first network interface's MAC address (as a Dante device id is made), the process id this process's.
    /// </summary>
    static readonly dante_instance_id* s_localInstance = LocalInstance();

    static dante_instance_id* LocalInstance()
    {
        var instance = Alloc<dante_instance_id>();
        byte[] mac = NetworkInterface.GetAllNetworkInterfaces()
            .Where(nic => nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
            .Select(nic => nic.GetPhysicalAddress().GetAddressBytes())
            .FirstOrDefault(bytes => bytes.Length == 6) ?? new byte[6];
        byte[] eui64 = { mac[0], mac[1], mac[2], 0xFF, 0xFE, mac[3], mac[4], mac[5] };
        for (int i = 0; i < 8; i++) instance->device_id.data[i] = eui64[i];
        instance->process_id = (ushort)System.Diagnostics.Process.GetCurrentProcess().Id;
        return instance;
    }

    static readonly Dictionary<IntPtr, ConMonClientEntry> s_conmonClients = new Dictionary<IntPtr, ConMonClientEntry>();
    /// <summary>Events waiting for their runtime to process them, per runtime.</summary>
    static readonly Dictionary<IntPtr, Queue<Action>> s_runtimeEvents = new Dictionary<IntPtr, Queue<Action>>();

    static ConMonClientEntry Entry(conmon_client* client)
    {
        lock (s_conmonClients) return s_conmonClients.TryGetValue((IntPtr)client, out var entry) ? entry : null;
    }

    static void Post(IntPtr runtime, Action ev)
    {
        lock (s_runtimeEvents)
        {
            if (!s_runtimeEvents.TryGetValue(runtime, out var events)) s_runtimeEvents[runtime] = events = new Queue<Action>();
            events.Enqueue(ev);
        }
    }

    /// <summary>Runs the events that have arrived for the runtime, each calling back into its client.</summary>
    static uint ProcessEvents(dante_runtime* runtime)
    {
        while (true)
        {
            Action ev;
            lock (s_runtimeEvents)
            {
                if (!s_runtimeEvents.TryGetValue((IntPtr)runtime, out var events) || events.Count == 0) return Success;
                ev = events.Dequeue();
            }
            ev();
        }
    }

    public static uint dante_runtime_process_with_sockets(dante_runtime* p0, dante_sockets* p1) { return ProcessEvents(p0); }
    public static uint dante_runtime_process(dante_runtime* p0) { return ProcessEvents(p0); }

    public static uint conmon_client_new_dapi(dapi* p0, conmon_client_config* p1, conmon_client** p2)
    {
        *p2 = Alloc<conmon_client>();
        lock (s_conmonClients) s_conmonClients[(IntPtr)(*p2)] = new ConMonClientEntry { Runtime = (IntPtr)dapi_get_runtime(p0) };
        return Success;
    }

    public static uint conmon_client_delete(conmon_client* p0)
    {
        lock (s_conmonClients)
        {
            // Its requests go unanswered and it is no longer connected.
            if (s_conmonClients.TryGetValue((IntPtr)p0, out var entry)) { entry.Pending.Clear(); entry.State = global::conmon_client_state.CONMON_CLIENT_NO_CONNECTION; }
            s_conmonClients.Remove((IntPtr)p0);
        }
        Free(p0);
        return Success;
    }

    public static void conmon_client_set_connection_state_changed_callback(conmon_client* p0, delegate*<conmon_client*, void> callback)
    {
        var entry = Entry(p0);
        if (entry != null) entry.StateChanged = (IntPtr)callback;
    }

    public static void conmon_client_set_response_callback(conmon_client* p0, delegate*<conmon_client*, void*, uint, void> callback)
    {
        var entry = Entry(p0);
        if (entry != null) entry.Response = (IntPtr)callback;
    }

    public static void conmon_client_set_monitoring_message_callback(conmon_client* p0, delegate*<conmon_client*, ushort, ushort, conmon_message_head*, conmon_message_body_t*, void> callback)
    {
        var entry = Entry(p0);
        if (entry != null) entry.MonitoringMessage = (IntPtr)callback;
    }

    /// <summary>Connecting to the local server: the client is connecting at once and connected when its runtime next processes events.</summary>
    public static uint conmon_client_auto_connect(conmon_client* p0)
    {
        var entry = Entry(p0);
        if (entry == null) return NotFound;
        lock (s_conmonClients)
        {
            if (entry.State != global::conmon_client_state.CONMON_CLIENT_NO_CONNECTION) return Success;
            entry.State = global::conmon_client_state.CONMON_CLIENT_CONNECTING;
        }
        Post(entry.Runtime, () =>
        {
            lock (s_conmonClients)
            {
                if (entry.State != global::conmon_client_state.CONMON_CLIENT_CONNECTING) return;
                entry.State = global::conmon_client_state.CONMON_CLIENT_CONNECTED;
            }
            if (entry.StateChanged != IntPtr.Zero) ((delegate*<conmon_client*, void>)(void*)entry.StateChanged)(p0);
        });
        return Success;
    }

    public static conmon_client_state conmon_client_state(conmon_client* p0)
    {
        var entry = Entry(p0);
        lock (s_conmonClients) return entry == null ? global::conmon_client_state.CONMON_CLIENT_NO_CONNECTION : entry.State;
    }

    public static ulong conmon_client_control_message_max_body_size(conmon_client* p0) { return conmon_client_state(p0) == global::conmon_client_state.CONMON_CLIENT_CONNECTED ? MaxBodySize : 0; }
    public static ulong conmon_client_monitoring_message_max_body_size(conmon_client* p0) { return conmon_client_state(p0) == global::conmon_client_state.CONMON_CLIENT_CONNECTED ? MaxBodySize : 0; }
    public static uint conmon_client_request_limit(conmon_client* p0) { var entry = Entry(p0); return entry == null ? 0 : entry.RequestLimit; }
    public static uint conmon_client_set_request_limit(conmon_client* p0, uint p1) { var entry = Entry(p0); if (entry == null) return 0; entry.RequestLimit = p1; return p1; }
    public static uint conmon_client_requests_pending(conmon_client* p0) { var entry = Entry(p0); lock (s_conmonClients) return entry == null ? 0 : (uint)entry.Pending.Count; }
    public static void conmon_client_request_cancel(conmon_client* p0, void* p1) { var entry = Entry(p0); if (entry != null) lock (s_conmonClients) entry.Pending.Remove((IntPtr)p1); }
    public static dante_instance_id* conmon_client_get_instance_id(conmon_client* p0) { return conmon_client_state(p0) == global::conmon_client_state.CONMON_CLIENT_CONNECTED ? s_localInstance : null; }
    public static uint conmon_client_is_subscribed_global(conmon_client* p0, ushort p1) { var entry = Entry(p0); lock (s_conmonClients) return entry != null && entry.GlobalChannels.Contains(p1) ? 1u : 0u; }

    /// <summary>
    /// Sends a request to the server: pending until the client's runtime processes events, when the
    /// server carries it out (unless cancelled) and the client's response callback gets the result.
    /// </summary>
    static uint ServerRequest(conmon_client* client, void* request, Func<ConMonClientEntry, uint> carryOut)
    {
        var entry = Entry(client);
        if (entry == null) return NotFound;
        lock (s_conmonClients)
        {
            if (entry.State != global::conmon_client_state.CONMON_CLIENT_CONNECTED) return InvalidState;
            entry.Pending.Add((IntPtr)request);
        }
        Post(entry.Runtime, () =>
        {
            uint result;
            lock (s_conmonClients)
            {
                if (!entry.Pending.Remove((IntPtr)request)) return;
                result = carryOut(entry);
            }
            if (entry.Response != IntPtr.Zero) ((delegate*<conmon_client*, void*, uint, void>)(void*)entry.Response)(client, request, result);
        });
        return Success;
    }

    public static uint conmon_client_subscribe_global(conmon_client* p0, void* request, ushort channel) { return ServerRequest(p0, request, entry => { entry.GlobalChannels.Add(channel); return Success; }); }
    public static uint conmon_client_unsubscribe_global(conmon_client* p0, void* request, ushort channel) { return ServerRequest(p0, request, entry => { entry.GlobalChannels.Remove(channel); return Success; }); }
    // The server finds the named device on the network; this stand-in's network has no devices.
    public static uint conmon_client_subscribe(conmon_client* p0, void* request, ushort channel, sbyte* deviceName) { return ServerRequest(p0, request, entry => NotFound); }
    public static uint conmon_client_unsubscribe(conmon_client* p0, void* request, ushort channel, sbyte* deviceName) { return ServerRequest(p0, request, entry => NotFound); }

    public static uint conmon_client_register_monitoring_messages(conmon_client* p0, void* request, ushort channel, ushort direction, uint enable)
    {
        uint key = (uint)channel << 16 | direction;
        return ServerRequest(p0, request, entry => { if (enable != 0) entry.MonitoringChannels.Add(key); else entry.MonitoringChannels.Remove(key); return Success; });
    }

    /// <summary>The server sends the message out from this machine's device and hands it to every client receiving the channel's outbound messages.</summary>
    public static uint conmon_client_send_monitoring_message(conmon_client* p0, void* request, ushort channel, conmon_vendor_id_t* vendorId, byte* body, ushort size)
    {
        var vendor = new byte[8];
        for (int i = 0; i < 8; i++) vendor[i] = ((byte*)vendorId)[i];
        var bytes = new byte[size];
        for (int i = 0; i < size; i++) bytes[i] = body[i];
        return ServerRequest(p0, request, sender =>
        {
            foreach (var pair in s_conmonClients)
            {
                var receiver = pair.Value;
                if (receiver.MonitoringMessage == IntPtr.Zero || !receiver.MonitoringChannels.Contains((uint)channel << 16 | DirectionTx)) continue;
                var client = (conmon_client*)pair.Key;
                Post(receiver.Runtime, () =>
                {
                    var messageHead = new conmon_message_head { source = *s_localInstance, body_size = size };
                    for (int i = 0; i < 8; i++) messageHead.vendor_id[i] = vendor[i];
                    fixed (byte* messageBody = bytes)
                        ((delegate*<conmon_client*, ushort, ushort, conmon_message_head*, conmon_message_body_t*, void>)(void*)receiver.MonitoringMessage)(client, channel, DirectionTx, &messageHead, (conmon_message_body_t*)messageBody);
                });
            }
            return Success;
        });
    }
}

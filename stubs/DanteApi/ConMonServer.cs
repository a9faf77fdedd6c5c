// Stand-in for this machine's local ConMon server (part of the Dante software on the PC) as the
// native ConMon client of the Dante API reaches it: a client connects to it, its requests are carried
// out by the server and answered through the response callback the client registered, when the
// client's runtime processes its events. The server keeps each client's global subscriptions and its
// device subscriptions, which need the named device on the stand-in network (StandInNetwork.cs): a
// subscription to a device not placed is answered not-found, one to a placed device holds the
// device's name, channel and instance id, resolved while the device is on the network (no addresses
// are modelled). A client registers for the monitoring messages of a channel and direction; a
// monitoring message a client sends goes out from this machine's device, and every client registered
// for the outbound messages of its channel gets it, with the sender's instance (this machine's device)
// as its source. A control message to a placed device is handed to the device (StandInDevice.cs): its
// answers reach the sending client through its control-message callback, with the device's vendor id
// and instance as vendor and source. A control message to no device in particular goes to every
// placed device. A control message with the Fenrovo vendor id is a status request: the device's status
// goes out on its status channel (ConMonStatus.cs). A monitoring message a placed device sends (its
// metering, StandInDeviceMetering.cs) reaches every client registered for the outbound messages of its
// channel that holds a subscription to that channel of the device, with the device's instance as its source.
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
        public IntPtr StateChanged, Response, MonitoringMessage, ControlMessage;
        /// <summary>The device subscriptions, by slot (conmon_client_subscription_at_index).</summary>
        public readonly IntPtr[] Subscriptions = new IntPtr[MaxSubscriptions];
        public readonly List<IntPtr> Pending = new List<IntPtr>();
        public readonly HashSet<ushort> GlobalChannels = new HashSet<ushort>();
        /// <summary>The monitoring messages the client receives: channel and direction, as channel &lt;&lt; 16 | direction.</summary>
        public readonly HashSet<uint> MonitoringChannels = new HashSet<uint>();
    }

    /// <summary>conmon_channel_direction CONMON_CHANNEL_DIRECTION_TX: the messages a device sends out.</summary>
    const ushort DirectionTx = 0;
    /// <summary>Stand-in capacity: the device subscriptions a client can hold.</summary>
    const ushort MaxSubscriptions = 64;
    /// <summary>rxstatus of a subscription: the device is found (resolved) or not (unresolved).</summary>
    const ushort RxStatusUnresolved = 1, RxStatusResolved = 2;

    /// <summary>A device subscription of a client: the channel and the device, by its native handle.</summary>
    sealed class SubscriptionEntry
    {
        public ushort Channel;
        public StandInDevice Device;
    }

    static readonly Dictionary<IntPtr, SubscriptionEntry> s_subscriptions = new Dictionary<IntPtr, SubscriptionEntry>();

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
            if (s_conmonClients.TryGetValue((IntPtr)p0, out var entry))
            {
                entry.Pending.Clear();
                entry.State = global::conmon_client_state.CONMON_CLIENT_NO_CONNECTION;
                for (int slot = 0; slot < MaxSubscriptions; slot++) if (entry.Subscriptions[slot] != IntPtr.Zero) FreeSubscription(entry, slot);
            }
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
    /// <summary>The client's subscription slot of the channel of the named device, or -1.</summary>
    static int SubscriptionSlot(ConMonClientEntry entry, ushort channel, string deviceName)
    {
        for (int slot = 0; slot < MaxSubscriptions; slot++)
        {
            if (entry.Subscriptions[slot] != IntPtr.Zero && s_subscriptions.TryGetValue(entry.Subscriptions[slot], out var subscription)
                && subscription.Channel == channel && subscription.Device.Name == deviceName) return slot;
        }
        return -1;
    }

    /// <summary>The server finds the named device on the stand-in network and keeps the subscription in a free slot.</summary>
    public static uint conmon_client_subscribe(conmon_client* p0, void* request, ushort channel, sbyte* deviceName)
    {
        string name = deviceName == null ? null : new string(deviceName);
        return ServerRequest(p0, request, entry =>
        {
            var device = name == null ? null : PlacedDevice(name);
            if (device == null) return NotFound;
            if (SubscriptionSlot(entry, channel, name) >= 0) return Success;
            int slot = Array.IndexOf(entry.Subscriptions, IntPtr.Zero);
            if (slot < 0) return InvalidState;
            entry.Subscriptions[slot] = (IntPtr)Alloc<conmon_client_subscription>();
            s_subscriptions[entry.Subscriptions[slot]] = new SubscriptionEntry { Channel = channel, Device = device };
            return Success;
        });
    }

    public static uint conmon_client_unsubscribe(conmon_client* p0, void* request, ushort channel, sbyte* deviceName)
    {
        string name = deviceName == null ? null : new string(deviceName);
        return ServerRequest(p0, request, entry =>
        {
            int slot = SubscriptionSlot(entry, channel, name);
            if (slot < 0) return NotFound;
            FreeSubscription(entry, slot);
            return Success;
        });
    }

    static void FreeSubscription(ConMonClientEntry entry, int slot)
    {
        s_subscriptions.Remove(entry.Subscriptions[slot]);
        Free((void*)entry.Subscriptions[slot]);
        entry.Subscriptions[slot] = IntPtr.Zero;
    }

    static SubscriptionEntry Subscription(conmon_client_subscription* subscription)
    {
        lock (s_conmonClients) return subscription != null && s_subscriptions.TryGetValue((IntPtr)subscription, out var found) ? found : null;
    }

    public static ushort conmon_client_max_subscriptions(conmon_client* p0) { return MaxSubscriptions; }
    public static conmon_client_subscription* conmon_client_subscription_at_index(conmon_client* p0, ushort p1) { var entry = Entry(p0); lock (s_conmonClients) return entry == null || p1 >= MaxSubscriptions ? null : (conmon_client_subscription*)entry.Subscriptions[p1]; }

    public static conmon_client_subscription* conmon_client_get_subscription(conmon_client* p0, ushort p1, sbyte* p2)
    {
        var entry = Entry(p0);
        if (entry == null || p2 == null) return null;
        lock (s_conmonClients)
        {
            int slot = SubscriptionSlot(entry, p1, new string(p2));
            return slot < 0 ? null : (conmon_client_subscription*)entry.Subscriptions[slot];
        }
    }

    public static sbyte* conmon_client_subscription_get_device_name(conmon_client_subscription* p0) { var subscription = Subscription(p0); return subscription == null ? null : (sbyte*)subscription.Device.NameText; }
    public static ushort conmon_client_subscription_get_channel_type(conmon_client_subscription* p0) { var subscription = Subscription(p0); return subscription == null ? (ushort)0 : subscription.Channel; }
    public static ushort conmon_client_subscription_get_rxstatus(conmon_client_subscription* p0) { var subscription = Subscription(p0); return subscription == null ? (ushort)0 : IsPlaced(subscription.Device) ? RxStatusResolved : RxStatusUnresolved; }
    public static dante_instance_id* conmon_client_subscription_get_instance_id(conmon_client_subscription* p0) { var subscription = Subscription(p0); return subscription != null && IsPlaced(subscription.Device) ? subscription.Device.Instance : null; }
    public static conmon_endpoint_addresses_t* conmon_client_subscription_get_addresses(conmon_client_subscription* p0) { return null; }

    public static void conmon_client_set_control_message_callback(conmon_client* p0, delegate*<conmon_client*, conmon_message_head*, conmon_message_body_t*, void> callback)
    {
        var entry = Entry(p0);
        if (entry != null) entry.ControlMessage = (IntPtr)callback;
    }

    /// <summary>Registering for the control messages other hosts send this machine: taken (none are sent here).</summary>
    public static uint conmon_client_register_control_messages(conmon_client* p0, void* request, uint enable) { return ServerRequest(p0, request, entry => Success); }

    /// <summary>
    /// The server hands the message to the named device (to every placed device when none is named):
    /// not-found when the device is not on the network.
    /// </summary>
    public static uint conmon_client_send_control_message(conmon_client* p0, void* request, sbyte* deviceName, conmon_vendor_id_t* vendorId, byte* body, ushort size)
    {
        string name = deviceName == null ? null : new string(deviceName);
        var vendor = new byte[8];
        for (int i = 0; i < 8; i++) vendor[i] = ((byte*)vendorId)[i];
        var bytes = new byte[size];
        for (int i = 0; i < size; i++) bytes[i] = body[i];
        return ServerRequest(p0, request, sender =>
        {
            var devices = name == null ? PlacedDevices() : new[] { PlacedDevice(name) };
            if (devices.Length == 1 && devices[0] == null) return NotFound;
            foreach (var device in devices)
            {
                device.HandleControlMessage(vendor, bytes, answer => DeliverDeviceMessage(sender, device, answer));
                AnswerStatusRequest(sender, device, vendor, bytes);
            }
            return Success;
        });
    }

    /// <summary>When the receiver's runtime processes events: hands it the device's message through its control-message callback.</summary>
    static void DeliverDeviceMessage(ConMonClientEntry receiver, StandInDevice device, byte[] message)
    {
        Post(receiver.Runtime, () =>
        {
            var head = new conmon_message_head { source = *device.Instance, body_size = (ushort)message.Length };
            for (int i = 0; i < 8; i++) head.vendor_id[i] = device.VendorId[i];
            IntPtr client;
            lock (s_conmonClients) client = s_conmonClients.FirstOrDefault(pair => pair.Value == receiver).Key;
            if (client == IntPtr.Zero || receiver.ControlMessage == IntPtr.Zero) return;
            fixed (byte* body = message)
                ((delegate*<conmon_client*, conmon_message_head*, conmon_message_body_t*, void>)(void*)receiver.ControlMessage)((conmon_client*)client, &head, (conmon_message_body_t*)body);
        });
    }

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
        return ServerRequest(p0, request, sender => { DeliverMonitoringMessage(*s_localInstance, null, channel, vendor, bytes); return Success; });
    }

    /// <summary>A placed device sends a monitoring message (Fenrovo's vendor id) on one of its channels.</summary>
    internal static void SendDeviceMonitoringMessage(StandInDevice device, ushort channel, byte[] bytes)
    {
        var vendor = new byte[8];
        for (int i = 0; i < 8; i++) vendor[i] = ((byte*)CONMON_VENDOR_ID_FENROVO)[i];
        if (IsPlaced(device)) lock (s_conmonClients) DeliverMonitoringMessage(*device.Instance, device, channel, vendor, bytes);
    }

    /// <summary>
    /// Hands a message sent out from a device (this machine's; a placed one's reaches only the clients
    /// subscribed to that channel of it) to every client receiving the channel's outbound messages.
    /// </summary>
    static void DeliverMonitoringMessage(dante_instance_id source, StandInDevice device, ushort channel, byte[] vendor, byte[] bytes)
    {
        foreach (var pair in s_conmonClients)
        {
            var receiver = pair.Value;
            if (receiver.MonitoringMessage == IntPtr.Zero || !receiver.MonitoringChannels.Contains((uint)channel << 16 | DirectionTx)) continue;
            if (device != null && SubscriptionSlot(receiver, channel, device.Name) < 0) continue;
            PostMonitoringMessage(receiver, (conmon_client*)pair.Key, source, channel, vendor, bytes);
        }
    }

    /// <summary>When the receiver's runtime processes events: hands it the message through its monitoring-message callback.</summary>
    static void PostMonitoringMessage(ConMonClientEntry receiver, conmon_client* client, dante_instance_id source, ushort channel, byte[] vendor, byte[] bytes)
    {
        Post(receiver.Runtime, () =>
        {
            if (receiver.MonitoringMessage == IntPtr.Zero) return;
            var messageHead = new conmon_message_head { source = source, body_size = (ushort)bytes.Length };
            for (int i = 0; i < 8; i++) messageHead.vendor_id[i] = vendor[i];
            fixed (byte* messageBody = bytes)
                ((delegate*<conmon_client*, ushort, ushort, conmon_message_head*, conmon_message_body_t*, void>)(void*)receiver.MonitoringMessage)(client, channel, DirectionTx, &messageHead, (conmon_message_body_t*)messageBody);
        });
    }
}

// Stand-in for the Dante status messages of the native Dante API (conmon_fenrovo_*): building the
// status queries and the srate control a client sends to a device, reading the status messages it gets
// back, and a placed device (StandInDeviceStatus.cs) answering them. The layout is the stand-in's own:
// a message type (16 bits, network byte order, as all its numbers but addresses) then its fields:
//  - a query: the type of the status asked for, nothing more; the interface control (a query of the
//    interface status) has the interface control type;
//  - srate control (the stand-in's own type 0x0019): the rate to set (32 bits);
//  - interface status: the number of interfaces (16 bits), then each interface's flags (16 bits),
//    MAC address (6 bytes) and IPv4 address (4 bytes, as on the wire);
//  - manufacturer versions status: the manufacturer name and the model name, each ended by a zero byte;
//  - srate status: mode (1, variable), current rate, new rate, the number of rates it takes and those
//    rates (32 bits each);
//  - clocking status: clock source (16 bits), preferred master (1 byte).
// A control message with the Fenrovo vendor id to a placed device is such a request: the device
// answers with its status, the srate control first setting its rate (to a rate it takes; the new rate
// is the current one), and the status goes out on its status channel: a monitoring message (status
// channel, outbound) from the device, with the Fenrovo vendor id, to the client that asked and to every
// client subscribed to the device's status channel or globally to the status channel. Its netmask,
// gateway, link speed, versions, capabilities, serial id, clock state and servo state are not
// modelled, nor any other status or control (routing ready, clocking control, switch/VLAN, reset).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

public abstract unsafe partial class NativeMethods
{
    const ushort StatusChannel = 3, SrateControl = 0x0019, SrateModeVariable = 1;
    const int InterfaceSize = 12;

    static ushort Get16(conmon_message_body_t* body, int offset) { var p = (byte*)body + offset; return (ushort)(p[0] << 8 | p[1]); }
    static uint Get32(conmon_message_body_t* body, int offset) { var p = (byte*)body + offset; return (uint)(p[0] << 24 | p[1] << 16 | p[2] << 8 | p[3]); }
    static void Put16(conmon_message_body_t* body, int offset, ushort value) { var p = (byte*)body + offset; p[0] = (byte)(value >> 8); p[1] = (byte)value; }
    static void Put32(conmon_message_body_t* body, int offset, uint value) { var p = (byte*)body + offset; p[0] = (byte)(value >> 24); p[1] = (byte)(value >> 16); p[2] = (byte)(value >> 8); p[3] = (byte)value; }

    public static void conmon_fenrovo_init_query_message(conmon_message_body_t* p0, ushort p1, uint p2) { Put16(p0, 0, p1); }
    public static ushort conmon_fenrovo_query_message_get_size(conmon_message_body_t* p0) { return 2; }
    public static void conmon_fenrovo_init_interface_control(conmon_message_body_t* p0, uint p1) { Put16(p0, 0, CONMON_FENROVO_MESSAGE_TYPE_INTERFACE_CONTROL); }
    public static ushort conmon_fenrovo_interface_control_get_size(conmon_message_body_t* p0) { return 2; }
    public static void conmon_fenrovo_init_srate_control(conmon_message_body_t* p0, uint p1) { Put16(p0, 0, SrateControl); Put32(p0, 2, 0); }
    public static void conmon_fenrovo_srate_control_set_rate(conmon_message_body_t* p0, uint p1) { Put32(p0, 2, p1); }
    public static ushort conmon_fenrovo_srate_control_get_size(conmon_message_body_t* p0) { return 6; }

    public static ushort conmon_fenrovo_message_get_type(conmon_message_body_t* p0) { return Get16(p0, 0); }

    public static ushort conmon_fenrovo_interface_status_num_interfaces(conmon_message_body_t* p0) { return Get16(p0, 2); }
    public static conmon_fenrovo_interface* conmon_fenrovo_interface_status_interface_at_index(conmon_message_body_t* p0, ushort p1) { return (conmon_fenrovo_interface*)((byte*)p0 + 4 + p1 * InterfaceSize); }
    public static ushort conmon_fenrovo_interface_get_flags(conmon_fenrovo_interface* p0, conmon_message_body_t* p1) { return Get16((conmon_message_body_t*)p0, 0); }
    public static byte* conmon_fenrovo_interface_get_mac_address(conmon_fenrovo_interface* p0, conmon_message_body_t* p1) { return (byte*)p0 + 2; }
    public static uint conmon_fenrovo_interface_get_ip_address(conmon_fenrovo_interface* p0, conmon_message_body_t* p1) { return *(uint*)((byte*)p0 + 8); }

    public static sbyte* conmon_fenrovo_manf_versions_status_get_manufacturer_name(conmon_message_body_t* p0) { return (sbyte*)p0 + 2; }
    public static sbyte* conmon_fenrovo_manf_versions_status_get_model_name(conmon_message_body_t* p0) { var name = (sbyte*)p0 + 2; while (*name != 0) name++; return name + 1; }

    public static ushort conmon_fenrovo_srate_get_mode(conmon_message_body_t* p0) { return Get16(p0, 2); }
    public static uint conmon_fenrovo_srate_get_current(conmon_message_body_t* p0) { return Get32(p0, 4); }
    public static uint conmon_fenrovo_srate_get_new(conmon_message_body_t* p0) { return Get32(p0, 8); }
    public static uint conmon_fenrovo_srate_get_available_count(conmon_message_body_t* p0) { return Get32(p0, 12); }
    public static uint conmon_fenrovo_srate_get_available(conmon_message_body_t* p0, uint p1) { return Get32(p0, 16 + 4 * (int)p1); }

    public static ushort conmon_fenrovo_clocking_status_get_clock_source(conmon_message_body_t* p0) { return Get16(p0, 2); }
    public static uint conmon_fenrovo_clocking_status_is_clock_preferred(conmon_message_body_t* p0) { return ((byte*)p0)[4]; }

    static readonly Dictionary<ushort, IntPtr> s_clockSourceTexts = new Dictionary<ushort, IntPtr>();

    /// <summary>The clock source as text: its number (the stand-in names no sources).</summary>
    public static sbyte* conmon_fenrovo_clock_source_string(ushort p0)
    {
        lock (s_clockSourceTexts)
        {
            if (!s_clockSourceTexts.TryGetValue(p0, out IntPtr text)) s_clockSourceTexts[p0] = text = Marshal.StringToHGlobalAnsi(p0.ToString());
            return (sbyte*)text;
        }
    }

    /// <summary>The status a placed device answers a request (a control message body) with, or null for a request it does not take.</summary>
    static byte[] StatusAnswer(StandInDevice device, byte[] request)
    {
        if (request.Length < 2) return null;
        ushort type = (ushort)(request[0] << 8 | request[1]);
        var status = new List<byte>();
        Action<uint, int> add = (value, bytes) => { for (int i = bytes - 1; i >= 0; i--) status.Add((byte)(value >> 8 * i)); };
        lock (device)
        {
            if (type == SrateControl && request.Length >= 6)
            {
                uint rate = (uint)(request[2] << 24 | request[3] << 16 | request[4] << 8 | request[5]);
                if (device.AvailableSampleRates.Contains(rate)) device.SampleRate = rate;
                type = CONMON_FENROVO_MESSAGE_TYPE_SRATE_STATUS;
            }
            if (type == CONMON_FENROVO_MESSAGE_TYPE_INTERFACE_CONTROL) type = CONMON_FENROVO_MESSAGE_TYPE_INTERFACE_STATUS;
            add(type, 2);
            switch (type)
            {
                case CONMON_FENROVO_MESSAGE_TYPE_INTERFACE_STATUS:
                    add(1, 2);
                    add(CONMON_FENROVO_INTERFACE_FLAG_UP, 2);
                    status.AddRange(device.MacAddress.GetAddressBytes());
                    status.AddRange(device.Address.GetAddressBytes());
                    break;
                case CONMON_FENROVO_MESSAGE_TYPE_MANF_VERSIONS_STATUS:
                    foreach (string name in new[] { device.ManufacturerName, device.ModelName })
                        status.AddRange(System.Text.Encoding.ASCII.GetBytes((name ?? "") + "\0"));
                    break;
                case CONMON_FENROVO_MESSAGE_TYPE_SRATE_STATUS:
                    add(SrateModeVariable, 2);
                    add(device.SampleRate, 4);
                    add(device.SampleRate, 4);
                    add((uint)device.AvailableSampleRates.Length, 4);
                    foreach (uint rate in device.AvailableSampleRates) add(rate, 4);
                    break;
                case CONMON_FENROVO_MESSAGE_TYPE_CLOCKING_STATUS:
                    add(device.ClockSource, 2);
                    add(device.PreferredMaster ? 1u : 0u, 1);
                    break;
                default:
                    return null;
            }
        }
        return status.ToArray();
    }

    /// <summary>
    /// A control message to a placed device with the Fenrovo vendor id: the device's answer goes out on
    /// its status channel to the sender and to the clients subscribed to it (the server's lock is held).
    /// </summary>
    static void AnswerStatusRequest(ConMonClientEntry sender, StandInDevice device, byte[] vendorId, byte[] request)
    {
        fixed (byte* vendor = vendorId) if (conmon_vendor_id_equals((conmon_vendor_id_t*)vendor, CONMON_VENDOR_ID_FENROVO) == 0) return;
        byte[] status = StatusAnswer(device, request);
        if (status == null) return;
        foreach (var pair in s_conmonClients)
        {
            var receiver = pair.Value;
            if (receiver != sender && !receiver.GlobalChannels.Contains(StatusChannel) && SubscriptionSlot(receiver, StatusChannel, device.Name) < 0) continue;
            PostMonitoringMessage(receiver, (conmon_client*)pair.Key, *device.Instance, StatusChannel, vendorId, status);
        }
    }
}

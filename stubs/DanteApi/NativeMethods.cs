// Stand-in for the native Dante API (dapi, db_browse, dr_*, conmon_*, cmm_*, ddh_*, aud_*) that
// 029_DanteFacade links statically. The real library and a device network can't be had here: this
// stand-in answers as a network holding only the devices a test places (StandInNetwork.cs; none by
// default), which can be browsed, reached over ConMon (ConMonServer.cs, StandInDevice.cs) and opened
// for routing (RoutingDevices.cs, RoutingRequests.cs, StandInDeviceRouting.cs).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// The native functions of the Dante API as managed methods, with the signatures of 029's Module1.
/// Module1 derives from this class, so its callers reach these methods under their own names.
/// </summary>
public abstract unsafe partial class NativeMethods
{
    /// <summary>aud_error_t AUD_SUCCESS.</summary>
    public const uint Success = 0;
    /// <summary>aud_error_t AUD_ERR_NOTFOUND, what the API answers for a device name that no device carries.</summary>
    public const uint NotFound = 11;
    /// <summary>dr_device status flags (dr_device_get_status_flags) the facade reads: the device is unlicensed,
    /// the device is in lockdown. Stand-in values: no device of this stand-in ever sets them.</summary>
    /// <summary>conmon_fenrovo message types (conmon_fenrovo_message_get_type) the facade reads and queries.
    /// Stand-in values: a placed device sends the interface, manufacturer versions, srate and clocking statuses (ConMonStatus.cs), no others.</summary>
    public const ushort CONMON_FENROVO_MESSAGE_TYPE_INTERFACE_STATUS = 0x0001, CONMON_FENROVO_MESSAGE_TYPE_INTERFACE_CONTROL = 0x0013,
        CONMON_FENROVO_MESSAGE_TYPE_SWITCH_VLAN_STATUS = 0x0002, CONMON_FENROVO_MESSAGE_TYPE_CLOCKING_STATUS = 0x0003,
        CONMON_FENROVO_MESSAGE_TYPE_UNICAST_CLOCKING_STATUS = 0x0004, CONMON_FENROVO_MESSAGE_TYPE_MASTER_STATUS = 0x0005,
        CONMON_FENROVO_MESSAGE_TYPE_IFSTATS_STATUS = 0x0006, CONMON_FENROVO_MESSAGE_TYPE_AUDIO_INTERFACE_STATUS = 0x0007,
        CONMON_FENROVO_MESSAGE_TYPE_SRATE_STATUS = 0x0008, CONMON_FENROVO_MESSAGE_TYPE_MANF_VERSIONS_STATUS = 0x0009,
        CONMON_FENROVO_MESSAGE_TYPE_ROUTING_READY_STATUS = 0x000A, CONMON_FENROVO_MESSAGE_TYPE_IDENTIFY = 0x000B,
        CONMON_FENROVO_MESSAGE_TYPE_TXCHANNELS_CHANGE = 0x0010, CONMON_FENROVO_MESSAGE_TYPE_RXCHANNELS_CHANGE = 0x0011,
        CONMON_FENROVO_MESSAGE_TYPE_TXLABELS_CHANGE = 0x0012, CONMON_FENROVO_MESSAGE_TYPE_TXFLOWS_CHANGE = 0x0014,
        CONMON_FENROVO_MESSAGE_TYPE_RXFLOWS_CHANGE = 0x0015, CONMON_FENROVO_MESSAGE_TYPE_RX_CHANNEL_RX_ERROR = 0x0016,
        CONMON_FENROVO_MESSAGE_TYPE_RX_FLOW_ERROR_CHANGE = 0x0017, CONMON_FENROVO_MESSAGE_TYPE_TOPOLOGY_CHANGE = 0x0018;
    /// <summary>conmon_fenrovo_interface flags: the link is up, the address is static. Stand-in values.</summary>
    public const ushort CONMON_FENROVO_INTERFACE_FLAG_UP = 0x1, CONMON_FENROVO_INTERFACE_FLAG_STATIC = 0x2;
    public const uint DR_DEVICE_STATUS_FLAG_UNLICENSED = 0x1, DR_DEVICE_STATUS_FLAG_LOCKDOWN = 0x2;

    static readonly Dictionary<uint, IntPtr> s_messages = new Dictionary<uint, IntPtr>();
    static readonly Dictionary<IntPtr, IntPtr[]> s_children = new Dictionary<IntPtr, IntPtr[]>();

    static T* Alloc<T>() where T : unmanaged
    {
        IntPtr block = Marshal.AllocHGlobal(64);
        for (int i = 0; i < 64; i++) Marshal.WriteByte(block, i, 0);
        return (T*)block;
    }

    static void Free(void* handle)
    {
        if (handle == null) return;
        lock (s_children)
        {
            if (s_children.TryGetValue((IntPtr)handle, out IntPtr[] children))
            {
                foreach (IntPtr child in children) if (child != IntPtr.Zero) Marshal.FreeHGlobal(child);
                s_children.Remove((IntPtr)handle);
            }
        }
        Marshal.FreeHGlobal((IntPtr)handle);
    }

    /// <summary>A sub-object owned by a handle (the runtime of a dapi, the network of a browse), made on first use.</summary>
    static void* Child(void* owner, int slot)
    {
        if (owner == null) return null;
        lock (s_children)
        {
            if (!s_children.TryGetValue((IntPtr)owner, out IntPtr[] children))
            {
                children = new IntPtr[4];
                s_children[(IntPtr)owner] = children;
            }
            if (children[slot] == IntPtr.Zero) children[slot] = (IntPtr)Alloc<byte>();
            return (void*)children[slot];
        }
    }

    /// <summary>KERNEL32 GetTickCount64: milliseconds since an arbitrary start.</summary>
    public static ulong GetTickCount64() { return (ulong)(System.Diagnostics.Stopwatch.GetTimestamp() / (System.Diagnostics.Stopwatch.Frequency / 1000)); }

    static sbyte* Message(uint error)
    {
        lock (s_messages)
        {
            if (!s_messages.TryGetValue(error, out IntPtr text))
            {
                text = Marshal.StringToHGlobalAnsi(error == Success ? "success" : error == NotFound ? "not found" : error == ConnectionFailed ? "connection failed" : "error " + error);
                s_messages[error] = text;
            }
            return (sbyte*)text;
        }
    }

    /// <summary>The vendor id Fenrovo's own device status messages carry (CONMON_VENDOR_ID_FENROVO).</summary>
    public static readonly conmon_vendor_id_t* CONMON_VENDOR_ID_FENROVO = (conmon_vendor_id_t*)Alloc<conmon_vendor_id_t>();
    public static uint conmon_vendor_id_equals(conmon_vendor_id_t* p0, conmon_vendor_id_t* p1) { if (p0 == null || p1 == null) return 0; for (int i = 0; i < 8; i++) if (((byte*)p0)[i] != ((byte*)p1)[i]) return 0; return 1; }
    public static void* dr_allocate_block(ulong p0) { return AllocateBlock(p0); }
    public static void dr_free_block(void* p0) { FreeBlockSized(p0); }
    public static void* DecodePointer(void* _Ptr) { return _Ptr; }
    public static void* EncodePointer(void* _Ptr) { return _Ptr; }
    public static uint db_browse_restart(db_browse* p0) { return default; }
    public static uint db_browse_using_localhost(db_browse* p0) { return default; }
    public static int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7) { return default; }
    public static uint aud_interface_get_identifiers(aud_env* p0, aud_interface_identifier_t* p1, uint p2) { return default; }
    public static void* AllocateBlock(ulong p0) { return (void*)Marshal.AllocHGlobal((IntPtr)(long)p0); }
    public static uint db_browse_rediscover(db_browse* p0, uint p1) { return default; }
    public static void delete(void* p0, ulong p1) {  }
    public static void delete(void* p0) {  }
    public static void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1) {  }
    public static sbyte* aud_error_message(uint p0, sbyte* p1) { return Message(p0); }
    public static void db_browse_config_init_defaults(db_browse_config_t* p0) {  }
    public static void FreeBlock(void* p0, ulong p1) { Marshal.FreeHGlobal((IntPtr)p0); }
    public static void FreeBlockSized(void* p0) { Marshal.FreeHGlobal((IntPtr)p0); }
    public static void __std_exception_destroy(__std_exception_data* p0) {  }
    public static sbyte* db_browse_device_get_router_info(db_browse_device* p0) { return null; }
    public static ushort db_browse_device_get_upgrade_mode_version(db_browse_device* p0) { return default; }
    public static uint db_browse_device_reconfirm(db_browse_device* p0, uint p1, uint p2) { return default; }
    public static dante_version* db_browse_device_get_arcp_version(db_browse_device* p0) { return null; }
    public static dante_version* db_browse_device_get_router_version(db_browse_device* p0) { return null; }
    public static dante_version* db_browse_device_get_arcp_min_version(db_browse_device* p0) { return null; }
    public static ushort db_browse_device_get_safe_mode_version(db_browse_device* p0) { return default; }
    public static sbyte* dante_sdp_get_origin_username(dante_sdp_descriptor* p0) { return null; }
    public static sbyte* dante_sdp_get_session_name(dante_sdp_descriptor* p0) { return null; }
    public static ushort dante_sdp_get_mdesc_stream_port(dante_sdp_descriptor* p0, byte p1) { return default; }
    public static dante_clock_grandmaster_uuid_t* dante_sdp_get_network_clock_ref(dante_sdp_descriptor* p0) { return null; }
    public static uint dante_sdp_get_mdesc_conn_addr(dante_sdp_descriptor* p0, byte p1) { return default; }
    public static sbyte* dante_sdp_get_mdesc_id(dante_sdp_descriptor* p0, byte p1) { return null; }
    public static void db_browse_sdp_get_descriptor(db_browse_sdp* p0, dante_sdp_descriptor** p1) {  }
    public static sbyte* dante_sdp_get_mdesc_title(dante_sdp_descriptor* p0, byte p1) { return null; }
    public static uint dante_sdp_get_session_conn_addr(dante_sdp_descriptor* p0) { return default; }
    public static uint dante_sdp_get_origin_addr(dante_sdp_descriptor* p0) { return default; }
    public static uint dante_sdp_source_is_dante(dante_sdp_descriptor* p0) { return default; }
    public static ushort dante_sdp_get_stream_num_chans(dante_sdp_descriptor* p0) { return default; }
    public static ushort dante_sdp_get_stream_encoding(dante_sdp_descriptor* p0) { return default; }
    public static dante_clock_subdomain_name_t* dante_sdp_get_network_clock_ref_domain(dante_sdp_descriptor* p0) { return null; }
    public static byte dante_sdp_get_stream_payload_type(dante_sdp_descriptor* p0) { return default; }
    public static uint dante_sdp_get_stream_sample_rate(dante_sdp_descriptor* p0) { return default; }
    public static sbyte* dante_sdp_get_session_information(dante_sdp_descriptor* p0) { return null; }
    public static uint dante_sdp_get_mdesc_clock_offset(dante_sdp_descriptor* p0, byte p1) { return default; }
    public static byte dante_sdp_get_group_mdesc_count(dante_sdp_descriptor* p0) { return default; }
    public static ushort dante_sdp_stream_get_port(dante_sdp_descriptor* p0) { return default; }
    public static ulong dante_sdp_get_session_id(dante_sdp_descriptor* p0) { return default; }
    public static void conmon_fenrovo_init_clocking_control(conmon_message_body_t* p0, uint p1) {  }
    public static void conmon_fenrovo_clocking_control_set_preferred(conmon_message_body_t* p0, byte p1) {  }
    public static ushort conmon_fenrovo_clocking_control_get_size(conmon_message_body_t* p0) { return default; }
    public static void conmon_fenrovo_clocking_control_set_source(conmon_message_body_t* p0, ushort p1) {  }
    public static uint conmon_fenrovo_routing_ready_status_is_ready(conmon_message_body_t* p0) { return default; }
    public static ushort conmon_fenrovo_routing_ready_status_num_txchannels(conmon_message_body_t* p0) { return default; }
    public static ushort conmon_fenrovo_routing_ready_status_num_rxchannels(conmon_message_body_t* p0) { return default; }
    public static ushort conmon_fenrovo_switch_vlan_status_get_reboot_config_id(conmon_message_body_t* p0) { return default; }
    public static byte conmon_fenrovo_id_set_element_at_index(conmon_message_body_t* p0, ushort p1) { return default; }
    public static byte conmon_fenrovo_routing_ready_status_link(conmon_message_body_t* p0) { return default; }
    public static ushort conmon_fenrovo_switch_vlan_status_get_current_config_id(conmon_message_body_t* p0) { return default; }
    public static ushort conmon_fenrovo_switch_vlan_status_num_configs(conmon_message_body_t* p0) { return default; }
    public static ushort conmon_fenrovo_id_set_num_elements(conmon_message_body_t* p0) { return default; }
    public static ushort conmon_fenrovo_switch_vlan_status_max_vlans(conmon_message_body_t* p0) { return default; }
    public static byte conmon_fenrovo_audio_interface_get_alignment(conmon_message_body_t* p0) { return default; }
    public static byte conmon_fenrovo_audio_interface_get_chans_per_tdm(conmon_message_body_t* p0) { return default; }
    public static byte conmon_fenrovo_audio_interface_get_framing(conmon_message_body_t* p0) { return default; }
    public static byte conmon_fenrovo_audio_interface_get_channel_mapping(conmon_message_body_t* p0) { return default; }
    public static uint conmon_client_get_ddm_is_connected(conmon_client* p0) { return default; }
    public static sbyte* conmon_client_get_dns_domain_name(conmon_client* p0) { return null; }
    public static dante_version* conmon_client_get_server_version(conmon_client* p0) { return null; }
    public static conmon_client* conmon_client_event_get_client(conmon_client_event* p0) { return null; }
    public static uint conmon_client_event_get_flags(conmon_client_event* p0) { return default; }
    public static sbyte* conmon_client_get_dante_device_name(conmon_client* p0) { return null; }
    public static uint conmon_client_is_metering_channel_active(conmon_client* p0) { return default; }
    public static void conmon_client_config_set_vendor_broadcast_channel_enabled(conmon_client_config* p0, uint p1) {  }
    public static void conmon_client_config_delete(conmon_client_config* p0) { Free(p0); }
    public static void conmon_client_config_set_metering_channel_port(conmon_client_config* p0, ushort p1) {  }
    public static void conmon_client_config_set_metering_channel_enabled(conmon_client_config* p0, uint p1) {  }
    public static void conmon_client_config_set_vendor_broadcast_channel_address(conmon_client_config* p0, uint p1) {  }
    public static void conmon_client_config_set_serial_channel_enabled(conmon_client_config* p0, uint p1) {  }
    public static void conmon_client_config_allow_metering_channel_init_failure(conmon_client_config* p0, uint p1) {  }
    public static conmon_client_config* conmon_client_config_new(sbyte* p0) { return Alloc<conmon_client_config>(); }
    public static byte conmon_fenrovo_clocking_status_get_clock_stratum(conmon_message_body_t* p0) { return default; }
    public static byte conmon_fenrovo_clocking_status_get_port_flag_user_disabled(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext2* p1) { return default; }
    public static uint conmon_fenrovo_clocking_status_get_unicast_delay_requests(conmon_message_body_t* p0) { return default; }
    public static byte conmon_fenrovo_clocking_status_get_port_flag_unicast_delay_request(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext2* p1) { return default; }
    public static sbyte* conmon_fenrovo_clocking_status_get_subdomain_name(conmon_message_body_t* p0) { return null; }
    public static ushort conmon_fenrovo_clocking_status_get_ext_wc_state(conmon_message_body_t* p0) { return default; }
    public static ushort conmon_fenrovo_port_status_get_port_state(conmon_fenrovo_port_status* p0, conmon_message_body_t* p1) { return default; }
    public static conmon_fenrovo_port_status* conmon_fenrovo_clocking_status_port_at_index(conmon_message_body_t* p0, ushort p1) { return null; }
    public static uint conmon_fenrovo_clocking_status_get_slave_only_enabled(conmon_message_body_t* p0) { return default; }
    public static ushort conmon_fenrovo_clocking_status_get_servo_state(conmon_message_body_t* p0) { return default; }
    public static conmon_fenrovo_port_status_ext2* conmon_fenrovo_port_status_ext2_get_port_at_index(conmon_message_body_t* p0, ushort p1) { return null; }
    public static byte conmon_fenrovo_clocking_status_get_port_flag_link_down(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext2* p1) { return default; }
    public static ushort conmon_fenrovo_clocking_status_get_port_network_index(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext3* p1) { return default; }
    public static ushort conmon_fenrovo_clocking_status_get_subdomain_index(conmon_message_body_t* p0) { return default; }
    public static uint conmon_fenrovo_clocking_status_get_port_interface_index(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext2* p1) { return default; }
    public static conmon_fenrovo_clock_uuid_t* conmon_fenrovo_clocking_status_get_master_uuid(conmon_message_body_t* p0) { return null; }
    public static ushort conmon_fenrovo_clocking_status_total_num_ports(conmon_message_body_t* p0) { return default; }
    public static int conmon_fenrovo_clocking_status_get_drift(conmon_message_body_t* p0) { return default; }
    public static conmon_fenrovo_port_status_ext3* conmon_fenrovo_port_status_ext3_get_port_at_index(conmon_message_body_t* p0, ushort p1) { return null; }
    public static ushort conmon_fenrovo_clocking_status_num_ports(conmon_message_body_t* p0) { return default; }
    public static ushort conmon_fenrovo_clocking_status_get_clock_state(conmon_message_body_t* p0) { return default; }
    public static uint conmon_fenrovo_clocking_status_get_multicast_ports_enabled(conmon_message_body_t* p0) { return default; }
    public static byte conmon_fenrovo_clocking_status_get_port_transport_layer(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext2* p1) { return default; }
    public static conmon_fenrovo_clock_uuid_t* conmon_fenrovo_clocking_status_get_grandmaster_uuid(conmon_message_body_t* p0) { return null; }
    public static byte conmon_fenrovo_clocking_status_get_port_path_type(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext2* p1) { return default; }
    public static sbyte* conmon_fenrovo_clock_state_string(ushort p0) { return null; }
    public static sbyte* conmon_fenrovo_port_state_string(ushort p0) { return null; }
    public static ushort conmon_fenrovo_clocking_status_get_capabilities(conmon_message_body_t* p0) { return default; }
    public static ushort conmon_fenrovo_clocking_status_get_mute_flags(conmon_message_body_t* p0) { return default; }
    public static byte conmon_fenrovo_clocking_status_get_port_ptp_version(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext2* p1) { return default; }
    public static ushort conmon_fenrovo_clocking_status_get_port_id(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext2* p1) { return default; }
    public static sbyte* conmon_fenrovo_servo_state_string(ushort p0) { return null; }
    public static int conmon_fenrovo_clocking_status_get_max_drift(conmon_message_body_t* p0) { return default; }
    public static conmon_fenrovo_clock_uuid_t* conmon_fenrovo_clocking_status_get_uuid(conmon_message_body_t* p0) { return null; }
    public static ushort conmon_fenrovo_clocking_status_get_port_state(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext2* p1) { return default; }
    public static sbyte* conmon_fenrovo_manf_versions_status_get_model_version_string(conmon_message_body_t* p0) { return null; }
    public static void conmon_fenrovo_manf_versions_status_get_software_version_build(conmon_message_body_t* p0, dante_version* p1, dante_version_build* p2) {  }
    public static conmon_vendor_id_t* conmon_fenrovo_manf_versions_status_get_manufacturer(conmon_message_body_t* p0) { return null; }
    public static uint conmon_fenrovo_manf_versions_status_get_model_version(conmon_message_body_t* p0) { return default; }
    public static dante_device_id* conmon_fenrovo_manf_versions_status_get_serial_id(conmon_message_body_t* p0) { return null; }
    public static void conmon_fenrovo_manf_versions_status_get_firmware_version_build(conmon_message_body_t* p0, dante_version* p1, dante_version_build* p2) {  }
    public static uint conmon_fenrovo_manf_versions_status_get_capabilities(conmon_message_body_t* p0) { return default; }
    public static uint conmon_fenrovo_ifstats_get_tx_util(conmon_fenrovo_ifstats* p0, conmon_message_body_t* p1) { return default; }
    public static conmon_fenrovo_ifstats* conmon_fenrovo_ifstats_status_interface_port_at_index(conmon_message_body_t* p0, ushort p1, ushort p2) { return null; }
    public static byte conmon_fenrovo_ifstats_get_port_type_index(conmon_fenrovo_ifstats* p0, conmon_message_body_t* p1) { return default; }
    public static uint conmon_fenrovo_ifstats_get_link_speed(conmon_fenrovo_ifstats* p0, conmon_message_body_t* p1) { return default; }
    public static uint conmon_fenrovo_ifstats_status_get_capabilities(conmon_message_body_t* p0, ulong p1) { return default; }
    public static byte conmon_fenrovo_ifstats_get_port_type(conmon_fenrovo_ifstats* p0, conmon_message_body_t* p1) { return default; }
    public static ushort conmon_fenrovo_ifstats_get_flags(conmon_fenrovo_ifstats* p0, conmon_message_body_t* p1) { return default; }
    public static ushort conmon_fenrovo_ifstats_status_num_interfaces(conmon_message_body_t* p0) { return default; }
    public static uint conmon_fenrovo_ifstats_get_tx_errors(conmon_fenrovo_ifstats* p0, conmon_message_body_t* p1) { return default; }
    public static uint conmon_fenrovo_ifstats_get_rx_util(conmon_fenrovo_ifstats* p0, conmon_message_body_t* p1) { return default; }
    public static uint conmon_fenrovo_ifstats_get_rx_errors(conmon_fenrovo_ifstats* p0, conmon_message_body_t* p1) { return default; }
    public static ushort conmon_fenrovo_ifstats_status_num_interface_ports(conmon_message_body_t* p0, ushort p1) { return default; }
    public static void cmm_info_get_version(cmm_info* p0, dante_version* p1) {  }
    public static cmm_config* cmm_client_get_temp_config(cmm_client* p0) { return null; }
    public static uint cmm_client_set_system_config(cmm_client* p0, cmm_system_config_t* p1) { return default; }
    public static void cmm_config_reset(cmm_config* p0) {  }
    public static ushort cmm_info_max_dante_networks(cmm_info* p0) { return default; }
    public static uint cmm_client_connect(cmm_client* p0) { return default; }
    public static uint cmm_client_init(cmm_client* p0, sbyte* p1) { return default; }
    public static cmm_config* cmm_state_get_pending_config(cmm_state* p0) { return null; }
    public static uint cmm_client_has_active_request(cmm_client* p0) { return default; }
    public static cmm_interface* cmm_config_interface_at_index(cmm_config* p0, ushort p1) { return null; }
    public static void cmm_client_delete(cmm_client* p0) { Free(p0); }
    public static cmm_config* cmm_state_get_current_config(cmm_state* p0) { return null; }
    public static cmm_interface* cmm_options_interface_with_name(cmm_options* p0, char* p1) { return null; }
    public static cmm_state* cmm_client_get_system_state(cmm_client* p0) { return null; }
    public static ushort cmm_config_num_interfaces(cmm_config* p0) { return default; }
    public static ushort cmm_options_num_interfaces(cmm_options* p0) { return default; }
    public static cmm_interface* cmm_options_interface_at_index(cmm_options* p0, ushort p1) { return null; }
    public static cmm_connection_state_t cmm_client_get_connection_state(cmm_client* p0) { return default; }
    public static cmm_client* cmm_client_new_dapi(dapi* p0) { return Alloc<cmm_client>(); }
    public static void cmm_client_terminate(cmm_client* p0) {  }
    public static uint cmm_client_cancel_active_request(cmm_client* p0) { return default; }
    public static char* cmm_interface_get_name(cmm_interface* p0) { return null; }
    public static cmm_info* cmm_client_get_system_info(cmm_client* p0) { return null; }
    public static uint cmm_client_disconnect(cmm_client* p0) { return default; }
    public static cmm_options* cmm_client_get_system_options(cmm_client* p0) { return null; }
    public static byte* cmm_interface_get_mac_address(cmm_interface* p0) { return null; }
    public static uint cmm_interface_is_configured(cmm_interface* p0) { return default; }
    public static uint cmm_config_add_interface(cmm_config* p0, cmm_options* p1, byte* p2) { return default; }
    public static ushort conmon_fenrovo_master_status_port_state_at_index(conmon_message_body_t* p0, uint p1) { return default; }
    public static ushort conmon_fenrovo_master_status_num_ports(conmon_message_body_t* p0) { return default; }
    public static sbyte* conmon_fenrovo_master_status_get_clock_subdomain_name(conmon_message_body_t* p0) { return null; }
    public static void conmon_message_head_get_instance_id(conmon_message_head* p0, dante_instance_id* p1) {  }
    public static ushort conmon_message_head_get_process_id(conmon_message_head* p0) { return default; }
    public static ushort conmon_message_head_get_seqnum(conmon_message_head* p0) { return default; }
    public static dante_device_id* conmon_message_head_get_source_id(conmon_message_head* p0) { return null; }
    public static uint conmon_fenrovo_interface_get_dns_server(conmon_fenrovo_interface* p0, conmon_message_body_t* p1) { return default; }
    public static uint conmon_fenrovo_interface_get_netmask(conmon_fenrovo_interface* p0, conmon_message_body_t* p1) { return default; }
    public static uint conmon_fenrovo_interface_get_link_speed(conmon_fenrovo_interface* p0, conmon_message_body_t* p1) { return default; }
    public static uint conmon_fenrovo_interface_get_gateway(conmon_fenrovo_interface* p0, conmon_message_body_t* p1) { return default; }
    public static conmon_fenrovo_switch_vlan_config* conmon_fenrovo_switch_vlan_status_config_at_index(conmon_message_body_t* p0, ushort p1) { return null; }
    public static uint conmon_fenrovo_switch_vlan_config_get_vlan_port_mask(conmon_fenrovo_switch_vlan_config* p0, ushort p1, conmon_message_body_t* p2) { return default; }
    public static sbyte* conmon_fenrovo_switch_vlan_config_get_name(conmon_fenrovo_switch_vlan_config* p0, conmon_message_body_t* p1) { return null; }
    public static ushort conmon_fenrovo_switch_vlan_config_get_id(conmon_fenrovo_switch_vlan_config* p0, conmon_message_body_t* p1) { return default; }
    public static void conmon_fenrovo_switch_vlan_control_set_config_id(conmon_message_body_t* p0, ushort p1) {  }
    public static ushort conmon_fenrovo_switch_vlan_control_get_size(conmon_message_body_t* p0) { return default; }
    public static void conmon_fenrovo_init_switch_vlan_control(conmon_message_body_t* p0, uint p1) {  }
    public static ushort conmon_fenrovo_sys_reset_control_get_size(conmon_message_body_t* p0) { return default; }
    public static void conmon_fenrovo_init_sys_reset_control(conmon_message_body_t* p0, uint p1) {  }
    public static void conmon_fenrovo_sys_reset_control_set_mode(conmon_message_body_t* p0, ushort p1) {  }
    public static conmon_fenrovo_unicast_port_status* conmon_fenrovo_unicast_clocking_status_port_at_index(conmon_message_body_t* p0, ushort p1) { return null; }
    public static ushort conmon_fenrovo_unicast_port_status_max_devices(conmon_fenrovo_unicast_port_status* p0, conmon_message_body_t* p1) { return default; }
    public static ushort conmon_fenrovo_unicast_port_status_num_devices(conmon_fenrovo_unicast_port_status* p0, conmon_message_body_t* p1) { return default; }
    public static ushort conmon_fenrovo_unicast_clocking_status_num_ports(conmon_message_body_t* p0) { return default; }
    public static ushort conmon_fenrovo_unicast_port_status_get_port_state(conmon_fenrovo_unicast_port_status* p0, conmon_message_body_t* p1) { return default; }
    public static int dante_domain_uuid_cmp(dante_domain_uuid p0, dante_domain_uuid p1) { return default; }
    public static uint dante_runtime_get_sockets_and_timeout(dante_runtime* p0, dante_sockets* p1, timeval* p2) { if (p1 != null) { p1->n = 0; p1->read_fds.fd_count = 0; } if (p2 != null) { p2->tv_sec = 0; p2->tv_usec = 10000; } return Success; }
    public static int select(int p0, fd_set* p1, fd_set* p2, fd_set* p3, timeval* p4) { System.Threading.Thread.Sleep(p4 == null ? 10 : p4->tv_sec * 1000 + p4->tv_usec / 1000); return 0; }
    public static uint SleepEx(uint p0, int p1) { System.Threading.Thread.Sleep((int)p0); return 0; }
    public static uint aud_error_from_system_error(uint p0) { return default; }
    public static dante_runtime* dapi_get_runtime(dapi* p0) { return (dante_runtime*)Child(p0, 1); }
    public static uint aud_utime_get(timeval* p0) { return default; }
    public static uint aud_system_error_get_last() { return default; }
    public static uint dante_runtime_sockets_have_changed(dante_runtime* p0) { return default; }
    public static void dapi_delete(dapi* p0) { Free(p0); }
    public static uint dapi_new(dapi** p0) { *p0 = Alloc<dapi>(); return Success; }
    public static uint dante_domain_handler_set_current_domain_by_uuid(dante_domain_handler* p0, dante_domain_uuid p1) { return default; }
    public static uint ddh_changes_get_change_flags(ddh_changes* p0) { return default; }
    public static dante_domain_info dante_domain_handler_get_current_domain(dante_domain_handler* p0) { return default; }
    public static uint dante_domain_handler_stop_discovery(dante_domain_handler* p0) { return default; }
    public static uint dante_domain_handler_has_write_permission(dante_domain_handler* p0, ushort p1, sbyte* p2) { return default; }
    public static uint dante_domain_handler_num_available_domains(dante_domain_handler* p0) { return default; }
    public static uint dante_domain_handler_set_current_domain_by_name(dante_domain_handler* p0, sbyte* p1) { return default; }
    public static dante_domain_info dante_domain_handler_available_domain_at_index(dante_domain_handler* p0, uint p1) { return default; }
    public static uint dante_domain_handler_start_discovery(dante_domain_handler* p0, uint* p1) { return default; }
    public static ushort dante_formats_get_native_pcm(dante_formats* p0) { return default; }
    public static uint dante_formats_get_preferred_format(dante_formats* p0, dante_formats* p1, dante_format* p2) { return default; }
    public static uint dante_formats_get_samplerate(dante_formats* p0) { return default; }
    public static uint dante_formats_has_format(dante_formats* p0, dante_format* p1) { return default; }
    public static ushort dante_formats_non_pcm_encoding_at_index(dante_formats* p0, uint p1) { return default; }
    public static ushort dante_formats_get_preferred_encoding(dante_formats* p0, dante_formats* p1) { return default; }
    public static ushort dante_formats_num_non_pcm_encodings(dante_formats* p0) { return default; }
    public static uint dr_rxflow_config_set_aes67_params_from_sap(dr_rxflow_config* p0, dante_sdp_descriptor* p1) { return default; }
    public static sbyte* dr_device_get_clock_subdomain_name(dr_device* p0) { return null; }
    public static uint dr_rxflow_get_flow_class(dr_handle* p0, ushort* p1) { return default; }
    public static ushort dr_device_num_rxflows(dr_device* p0) { return default; }
    public static uint dr_device_get_status_flags(dr_device* p0, uint* p1) { return default; }
    public static uint dr_rxflow_config_discard(dr_rxflow_config* p0) { return default; }
    public static uint dr_rxflow_release(dr_handle** p0) { return default; }
    public static uint dr_rxflow_config_new_aes67_multicast(dr_device* p0, ushort p1, ushort p2, dr_rxflow_config** p3) { return default; }
    public static uint dr_device_rxflow_at_index(dr_device* p0, ushort p1, dr_handle** p2) { return default; }
    public static uint dr_rxflow_get_aes67_sdp_session_id(dr_handle* p0, ulong* p1) { return default; }
    public static uint dante_name_copy(sbyte* p0, sbyte* p1) { return default; }
    public static uint dr_rxflow_get_id(dr_handle* p0, ushort* p1) { return default; }
    public static void dr_device_open_config_enable_interface_by_index(dr_device_open* p0, uint p1, uint p2) {  }
    public static sbyte* dr_device_get_error_state_action(dr_device* p0) { return null; }
    public static uint dr_device_get_rxchannels(dr_device* p0, ushort* p1, dr_rxchannel*** p2) { return default; }
    public static uint dr_device_has_network_loopback(dr_device* p0) { return default; }
    public static uint dr_device_get_network_loopback(dr_device* p0) { return default; }
    public static uint dr_device_is_rtp_enabled(dr_device* p0) { return default; }
    public static uint dr_device_is_rtp_supported(dr_device* p0) { return default; }
    public static uint dr_device_close_rename(dr_device* p0, sbyte* p1) { return default; }
    public static uint dr_device_get_txchannels(dr_device* p0, ushort* p1, dr_txchannel*** p2) { return default; }
    public static uint dr_device_get_protocol_version(dr_device* p0, dante_version* p1) { return default; }
    public static uint dr_device_get_error_state_error(dr_device* p0) { return default; }
    public static uint dr_rxflow_config_add_aes67_channel(dr_rxflow_config* p0, dr_rxchannel* p1, ushort p2) { return default; }
    public static dr_devices_event_type dr_devices_event_get_type(dr_devices_event* p0) { return default; }
    public static uint dr_devices_set_num_handles(dr_devices* p0, uint p1) { return default; }
    public static uint dr_devices_set_request_limit(dr_devices* p0, uint p1) { return default; }
    public static uint dr_devices_get_request_limit(dr_devices* p0) { return default; }
    public static dr_devices* dr_devices_event_get_devices(dr_devices_event* p0) { return null; }
    public static uint dr_device_can_rename(dr_device* p0, uint* p1) { return default; }
    public static sbyte* dr_device_get_connect_name(dr_device* p0) { return null; }
    public static sbyte* dr_device_get_advertised_name(dr_device* p0) { return null; }
    public static uint dr_device_get_rx_latency_network_us(dr_device* p0) { return default; }
    public static ushort dr_device_get_rx_fpp_min(dr_device* p0) { return default; }
    public static uint dr_device_get_rx_latency_min_us(dr_device* p0) { return default; }
    public static uint dr_device_get_rx_latency_max_us(dr_device* p0) { return default; }
    public static ushort dr_device_get_rx_fpp(dr_device* p0) { return default; }
    public static uint dr_device_get_rx_latency_us(dr_device* p0) { return default; }
    public static ushort dr_device_get_tx_fpp(dr_device* p0) { return default; }
    public static uint dr_device_get_tx_latency_us(dr_device* p0) { return default; }
    public static uint dr_device_get_tx_latency_min_us(dr_device* p0) { return default; }
    public static uint dr_device_rxflow_with_channel(dr_device* p0, dr_rxchannel* p1, dr_handle** p2) { return default; }
    public static ushort dr_rxchannel_get_flow_slot_id(dr_rxchannel* p0) { return default; }
    public static dante_formats* dr_rxchannel_get_formats(dr_rxchannel* p0) { return null; }
    public static uint dr_rxchannel_is_muted(dr_rxchannel* p0) { return default; }
    public static uint dr_rxchannel_get_subscription_latency_us(dr_rxchannel* p0) { return default; }
    public static uint dr_rxchannel_can_subscribe_to_self(dr_rxchannel* p0) { return default; }
    public static byte dr_rxchannel_get_connections_active(dr_rxchannel* p0) { return default; }
    public static byte dr_rxchannel_get_connections_available(dr_rxchannel* p0) { return default; }
    public static dante_formats* dr_txchannel_get_formats(dr_txchannel* p0) { return null; }
    public static uint dr_txchannel_is_muted(dr_txchannel* p0) { return default; }
    public static void* _getFiberPtrId() { return null; }
    public static void _cexit() {  }
    public static void Sleep(uint p0) { System.Threading.Thread.Sleep((int)p0); }
    public static void abort() {  }
    public static void __security_init_cookie() {  }
    public static int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0) { return default; }
    public static void terminate() {  }
}

// Stand-in for the native Dante API (dapi, db_browse, dr_*, conmon_*, cmm_*, ddh_*, aud_*) that
// 029_DanteFacade links statically. The real library and a device network can't be had here: this
// stand-in answers as a network holding only the devices a test places (StandInNetwork.cs; none by
// default), which can be browsed, reached over ConMon (ConMonServer.cs, StandInDevice.cs) and opened
// for routing (RoutingDevices.cs, RoutingRequests.cs, StandInDeviceRouting.cs).

#pragma warning disable IDE1006
public struct _EXCEPTION_POINTERS { }
public struct __std_exception_data { }
public struct aud_env { }
public struct aud_interface_identifier_t { }
public struct cmm_client { }
public struct cmm_config { }
public struct cmm_info { }
public struct cmm_interface { }
public struct cmm_options { }
public struct cmm_state { }
public struct cmm_system_config_t { }
public struct conmon_client { }
public struct conmon_client_config { }
public struct conmon_client_event { }
public struct conmon_client_subscription { }
public unsafe struct conmon_endpoint_addresses_t { public ushort mask; public fixed uint hosts[2]; public fixed ushort ports[2]; }
public struct conmon_fenrovo_clock_uuid_t { }
public struct conmon_fenrovo_ifstats { }
public struct conmon_fenrovo_interface { }
public struct conmon_fenrovo_port_status { }
public struct conmon_fenrovo_port_status_ext2 { }
public struct conmon_fenrovo_port_status_ext3 { }
public struct conmon_fenrovo_switch_vlan_config { }
public struct conmon_fenrovo_unicast_port_status { }
public struct conmon_message_body_t { }
public unsafe struct conmon_message_head { public fixed byte vendor_id[8]; public dante_instance_id source; public ushort body_size; }
public struct conmon_vendor_id_t { }
public struct dante_clock_grandmaster_uuid_t { }
public struct dante_clock_subdomain_name_t { }
public unsafe struct dante_device_id { public fixed byte data[8]; }
public struct dante_domain_handler { }
public unsafe struct dante_domain_info { public dante_domain_uuid id; public fixed sbyte name[64]; }
public unsafe struct dante_domain_uuid { public fixed byte data[16]; }
public struct dante_format { }
public struct dante_formats { }
public unsafe struct dante_id64 { public fixed byte data[8]; }
public struct dante_instance_id { public dante_device_id device_id; public ushort process_id; }
public struct dante_ipv4_address { public uint host; public ushort port; }
public struct dante_runtime { }
public struct dante_sdp_descriptor { }
public struct dante_sockets { public int n; public fd_set read_fds; }
public struct dante_version { public byte major; public byte minor; public ushort bugfix; }
public struct dante_version_build { public uint build; }
public struct dapi { }
public struct db_browse { }
public struct db_browse_config_t { }
public struct db_browse_device { }
public struct db_browse_network { }
public struct db_browse_sdp { }
public struct ddh_changes { }
public struct dr_device { }
public struct dr_device_open { }
public struct dr_devices { }
public struct dr_devices_event { }
public struct dr_handle { }
public struct dr_rxchannel { }
public struct dr_rxflow_config { }
public struct dr_txchannel { }
public unsafe struct dr_txlabel_t { public ushort id; public fixed sbyte name[32]; }
public unsafe struct fd_set { public uint fd_count; public fixed ulong fd_array[64]; }
public struct timeval { public int tv_sec; public int tv_usec; }
public struct cmm_client_event_info_t { }
public struct db_browse_channel { }
public struct db_browse_label { }
public struct db_node_t { }
public struct dr_batch_subscription { }
public enum conmon_client_state
{
    CONMON_CLIENT_NO_CONNECTION = 0,
    CONMON_CLIENT_CONNECTING = 1,
    CONMON_CLIENT_CONNECTED = 2,
}
public enum ddh_state
{
    DDH_STATE_NO_DOMAIN = 0,
    DDH_STATE_CONNECTING = 1,
    DDH_STATE_CONNECTED = 2,
}
public enum cmm_connection_state_t
{
    CMM_CONNECTION_STATE_INITIALISED = 0,
    CMM_CONNECTION_STATE_CONNECTING = 1,
    CMM_CONNECTION_STATE_CONNECTED = 2,
}
public enum dr_device_state_t
{
    DR_DEVICE_STATE_INITIAL = 0,
    DR_DEVICE_STATE_RESOLVING = 1,
    DR_DEVICE_STATE_RESOLVED = 2,
    DR_DEVICE_STATE_QUERYING = 3,
    DR_DEVICE_STATE_ACTIVE = 4,
    DR_DEVICE_STATE_ERROR = 5,
}
public enum dr_devices_event_type
{
    DR_DEVICES_EVENT_DOMAIN_CHANGING = 0,
    DR_DEVICES_EVENT_DOMAIN_CHANGED = 1,
}
public enum dr_device_component_t
{
    DR_DEVICE_COMPONENT_TXCHANNELS = 0,
    DR_DEVICE_COMPONENT_RXCHANNELS = 1,
    DR_DEVICE_COMPONENT_TXFLOWS = 2,
    DR_DEVICE_COMPONENT_QOS_TXFLOWS = 3,
    DR_DEVICE_COMPONENT_RXFLOWS = 4,
    DR_DEVICE_COMPONENT_TXLABELS = 5,
    DR_DEVICE_COMPONENT_COUNT = 6,
}
public enum db_node_change_t
{
    DB_NODE_CHANGE_ADDED = 0,
    DB_NODE_CHANGE_MODIFIED = 1,
    DB_NODE_CHANGE_REMOVED = 2,
}

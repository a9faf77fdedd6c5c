using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

internal unsafe partial class Module1 : NativeMethods {

  /// <summary>
  /// FixedAddressValueType gives each AppDomain one copy of this static at a fixed address, so
  /// native code may keep pointers to it.
  /// </summary>
  [FixedAddressValueType]
  internal static int UnloadGuard;

  [FixedAddressValueType]
  internal static b.Progress ProgressA;

  [FixedAddressValueType]
  internal static b.Progress ProgressB;

  /// <summary>
  /// OnUnloadEvent does nothing while this is 0.
  /// </summary>
  [FixedAddressValueType]
  internal static int UnloadState;

  [FixedAddressValueType]
  internal static bool UnloadPending;

  [FixedAddressValueType]
  internal static b.Progress ProgressC;

  [FixedAddressValueType]
  internal static b.Progress ProgressD;

  // Mono (which runs the tests) aborts on reflecting a field typed as a pointer to a function
  // pointer (metadata.c:3035, e.g. when MEF scans this assembly): outside the native build the
  // two at-exit list fields are held as void*, which the casts below still convert to.
  [FixedAddressValueType]
#if NATIVE_DANTE_API
  internal static delegate*<void>* __onexitend_app_domain;
#else
  internal static void* __onexitend_app_domain;
#endif

  [FixedAddressValueType]
  internal static void* FiberValue;

  /// <summary>
  /// Counts TryAcquireFiber/IncrementFiberRef holders. jf runs when it returns to zero.
  /// </summary>
  [FixedAddressValueType]
  internal static int FiberRefCount;

  /// <summary>
  /// A count of list slots, 8 bytes each, not a byte size.
  /// </summary>
  [FixedAddressValueType]
  internal static ulong __exit_list_size_app_domain;

  /// <summary>
  /// Stored in encoded form. Pass it through DecodePointer before use.
  /// </summary>
  [FixedAddressValueType]
#if NATIVE_DANTE_API
  internal static delegate*<void>* __onexitbegin_app_domain;
#else
  internal static void* __onexitbegin_app_domain;
#endif

// The native functions below are linked from the Dante API; here NativeMethods (stubs/DanteApi), the base of Module1, holds them.
#if NATIVE_DANTE_API
  [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
  [SecurityCritical]
  public static extern void* DecodePointer(void* _Ptr);

  [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
  [System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  [SecurityCritical]
  public static extern void* EncodePointer(void* _Ptr);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint db_browse_restart(db_browse* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint db_browse_using_localhost(db_browse* p0);

  [DllImport("KERNEL32.dll", EntryPoint = "WideCharToMultiByte", SetLastError = true, CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint aud_interface_get_identifiers(aud_env* p0, aud_interface_identifier_t* p1, uint p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void* AllocateBlock(ulong p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint db_browse_rediscover(db_browse* p0, uint p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint db_browse_network_get_num_devices(db_browse_network* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void delete(void* p0, ulong p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern db_browse_device* db_browse_network_device_with_name(db_browse_network* p0, sbyte* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint db_browse_start(db_browse* p0);

  [DllImport("VCRUNTIME140.dll", EntryPoint = "__std_exception_copy", SetLastError = true, CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* aud_error_message(uint p0, sbyte* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void db_browse_config_init_defaults(db_browse_config_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern db_browse_network* db_browse_get_network(db_browse* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void db_browse_delete(db_browse* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void db_browse_stop(db_browse* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint db_browse_new_dapi(dapi* p0, uint p1, db_browse** p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void FreeBlock(void* p0, ulong p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void FreeBlockSized(void* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint db_browse_start_config(db_browse* p0, db_browse_config_t* p1);

  [DllImport("VCRUNTIME140.dll", EntryPoint = "__std_exception_destroy", SetLastError = true, CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void __std_exception_destroy(__std_exception_data* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* db_browse_device_get_router_info(db_browse_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint db_browse_device_get_browse_types(db_browse_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_id64* db_browse_device_get_manufacturer_id(db_browse_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_instance_id* db_browse_device_get_instance_id(db_browse_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort db_browse_device_get_upgrade_mode_version(db_browse_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint db_browse_device_reconfirm(db_browse_device* p0, uint p1, uint p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_id64* db_browse_device_get_vendor_id(db_browse_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_version* db_browse_device_get_arcp_version(db_browse_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_version* db_browse_device_get_router_version(db_browse_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* db_browse_device_get_default_name(db_browse_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_version* db_browse_device_get_arcp_min_version(db_browse_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_id64* db_browse_device_get_model_id(db_browse_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* db_browse_device_get_name(db_browse_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort db_browse_device_get_safe_mode_version(db_browse_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* dante_sdp_get_origin_username(dante_sdp_descriptor* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* dante_sdp_get_session_name(dante_sdp_descriptor* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort dante_sdp_get_mdesc_stream_port(dante_sdp_descriptor* p0, byte p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_clock_grandmaster_uuid_t* dante_sdp_get_network_clock_ref(dante_sdp_descriptor* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_sdp_get_mdesc_conn_addr(dante_sdp_descriptor* p0, byte p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* dante_sdp_get_mdesc_id(dante_sdp_descriptor* p0, byte p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void db_browse_sdp_get_descriptor(db_browse_sdp* p0, dante_sdp_descriptor** p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* dante_sdp_get_mdesc_title(dante_sdp_descriptor* p0, byte p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_sdp_get_session_conn_addr(dante_sdp_descriptor* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_sdp_get_origin_addr(dante_sdp_descriptor* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_sdp_source_is_dante(dante_sdp_descriptor* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort dante_sdp_get_stream_num_chans(dante_sdp_descriptor* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort dante_sdp_get_stream_encoding(dante_sdp_descriptor* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_clock_subdomain_name_t* dante_sdp_get_network_clock_ref_domain(dante_sdp_descriptor* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte dante_sdp_get_stream_payload_type(dante_sdp_descriptor* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_sdp_get_stream_sample_rate(dante_sdp_descriptor* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* dante_sdp_get_session_information(dante_sdp_descriptor* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_sdp_get_mdesc_clock_offset(dante_sdp_descriptor* p0, byte p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte dante_sdp_get_group_mdesc_count(dante_sdp_descriptor* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort dante_sdp_stream_get_port(dante_sdp_descriptor* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ulong dante_sdp_get_session_id(dante_sdp_descriptor* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_fenrovo_init_clocking_control(conmon_message_body_t* p0, uint p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_fenrovo_clocking_control_set_preferred(conmon_message_body_t* p0, byte p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_clocking_control_get_size(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_fenrovo_clocking_control_set_source(conmon_message_body_t* p0, ushort p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_message_get_type(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_routing_ready_status_is_ready(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_routing_ready_status_num_txchannels(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_routing_ready_status_num_rxchannels(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_interface_status_num_interfaces(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_switch_vlan_status_get_reboot_config_id(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte conmon_fenrovo_id_set_element_at_index(conmon_message_body_t* p0, ushort p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte conmon_fenrovo_routing_ready_status_link(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_switch_vlan_status_get_current_config_id(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_switch_vlan_status_num_configs(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_id_set_num_elements(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_message_head_get_body_size(conmon_message_head* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_switch_vlan_status_max_vlans(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte conmon_fenrovo_audio_interface_get_alignment(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte conmon_fenrovo_audio_interface_get_chans_per_tdm(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte conmon_fenrovo_audio_interface_get_framing(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte conmon_fenrovo_audio_interface_get_channel_mapping(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern conmon_client_subscription* conmon_client_subscription_at_index(conmon_client* p0, ushort p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_client_get_ddm_is_connected(conmon_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_client_request_limit(conmon_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern conmon_vendor_id_t* conmon_message_head_get_vendor_id(conmon_message_head* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* conmon_client_get_dns_domain_name(conmon_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_client_is_subscribed_global(conmon_client* p0, ushort p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_client_delete(conmon_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_version* conmon_client_get_server_version(conmon_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_metering_message_parse(conmon_message_body_t* p0, byte* p1, ushort* p2, ushort* p3);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_instance_id* conmon_client_get_instance_id(conmon_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_client_new_dapi(dapi* p0, conmon_client_config* p1, conmon_client** p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern conmon_client* conmon_client_event_get_client(conmon_client_event* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_client_max_subscriptions(conmon_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern conmon_client_state conmon_client_state(conmon_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_client_requests_pending(conmon_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_client_event_get_flags(conmon_client_event* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* conmon_client_get_dante_device_name(conmon_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_client_is_metering_channel_active(conmon_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_client_set_request_limit(conmon_client* p0, uint p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_client_auto_connect(conmon_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_client_request_cancel(conmon_client* p0, void* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte* conmon_metering_message_get_peaks_const(conmon_message_body_t* p0, ushort p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ulong conmon_client_control_message_max_body_size(conmon_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ulong conmon_client_monitoring_message_max_body_size(conmon_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_client_config_set_vendor_broadcast_channel_enabled(conmon_client_config* p0, uint p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_client_config_delete(conmon_client_config* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_client_config_set_metering_channel_port(conmon_client_config* p0, ushort p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_client_config_set_metering_channel_enabled(conmon_client_config* p0, uint p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_client_config_set_vendor_broadcast_channel_address(conmon_client_config* p0, uint p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_client_config_set_serial_channel_enabled(conmon_client_config* p0, uint p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_client_config_allow_metering_channel_init_failure(conmon_client_config* p0, uint p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern conmon_client_config* conmon_client_config_new(sbyte* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* conmon_client_subscription_get_device_name(conmon_client_subscription* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern conmon_endpoint_addresses_t* conmon_client_subscription_get_addresses(conmon_client_subscription* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_instance_id* conmon_client_subscription_get_instance_id(conmon_client_subscription* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern conmon_client_subscription* conmon_client_get_subscription(conmon_client* p0, ushort p1, sbyte* p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_client_subscription_get_rxstatus(conmon_client_subscription* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_client_subscription_get_channel_type(conmon_client_subscription* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte conmon_fenrovo_clocking_status_get_clock_stratum(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte conmon_fenrovo_clocking_status_get_port_flag_user_disabled(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext2* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_clocking_status_get_unicast_delay_requests(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte conmon_fenrovo_clocking_status_get_port_flag_unicast_delay_request(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext2* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* conmon_fenrovo_clocking_status_get_subdomain_name(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_clocking_status_get_ext_wc_state(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_port_status_get_port_state(conmon_fenrovo_port_status* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern conmon_fenrovo_port_status* conmon_fenrovo_clocking_status_port_at_index(conmon_message_body_t* p0, ushort p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_clocking_status_get_slave_only_enabled(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_clocking_status_get_servo_state(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern conmon_fenrovo_port_status_ext2* conmon_fenrovo_port_status_ext2_get_port_at_index(conmon_message_body_t* p0, ushort p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte conmon_fenrovo_clocking_status_get_port_flag_link_down(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext2* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_clocking_status_get_port_network_index(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext3* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_clocking_status_get_subdomain_index(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_clocking_status_is_clock_preferred(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_clocking_status_get_port_interface_index(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext2* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern conmon_fenrovo_clock_uuid_t* conmon_fenrovo_clocking_status_get_master_uuid(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* conmon_fenrovo_clock_source_string(ushort p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_clocking_status_total_num_ports(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_clocking_status_get_clock_source(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern int conmon_fenrovo_clocking_status_get_drift(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern conmon_fenrovo_port_status_ext3* conmon_fenrovo_port_status_ext3_get_port_at_index(conmon_message_body_t* p0, ushort p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_clocking_status_num_ports(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_clocking_status_get_clock_state(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_clocking_status_get_multicast_ports_enabled(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte conmon_fenrovo_clocking_status_get_port_transport_layer(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext2* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern conmon_fenrovo_clock_uuid_t* conmon_fenrovo_clocking_status_get_grandmaster_uuid(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte conmon_fenrovo_clocking_status_get_port_path_type(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext2* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* conmon_fenrovo_clock_state_string(ushort p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* conmon_fenrovo_port_state_string(ushort p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_clocking_status_get_capabilities(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_clocking_status_get_mute_flags(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte conmon_fenrovo_clocking_status_get_port_ptp_version(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext2* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_clocking_status_get_port_id(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext2* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* conmon_fenrovo_servo_state_string(ushort p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern int conmon_fenrovo_clocking_status_get_max_drift(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern conmon_fenrovo_clock_uuid_t* conmon_fenrovo_clocking_status_get_uuid(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_clocking_status_get_port_state(conmon_message_body_t* p0, conmon_fenrovo_port_status_ext2* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* conmon_fenrovo_manf_versions_status_get_model_version_string(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* conmon_fenrovo_manf_versions_status_get_model_name(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_fenrovo_manf_versions_status_get_software_version_build(conmon_message_body_t* p0, dante_version* p1, dante_version_build* p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern conmon_vendor_id_t* conmon_fenrovo_manf_versions_status_get_manufacturer(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_manf_versions_status_get_model_version(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_device_id* conmon_fenrovo_manf_versions_status_get_serial_id(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_fenrovo_manf_versions_status_get_firmware_version_build(conmon_message_body_t* p0, dante_version* p1, dante_version_build* p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_manf_versions_status_get_capabilities(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* conmon_fenrovo_manf_versions_status_get_manufacturer_name(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_srate_get_available(conmon_message_body_t* p0, uint p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_srate_get_current(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_srate_get_mode(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_srate_get_new(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_srate_get_available_count(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_query_message_get_size(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_fenrovo_init_query_message(conmon_message_body_t* p0, ushort p1, uint p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_ifstats_get_tx_util(conmon_fenrovo_ifstats* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern conmon_fenrovo_ifstats* conmon_fenrovo_ifstats_status_interface_port_at_index(conmon_message_body_t* p0, ushort p1, ushort p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte conmon_fenrovo_ifstats_get_port_type_index(conmon_fenrovo_ifstats* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_ifstats_get_link_speed(conmon_fenrovo_ifstats* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_ifstats_status_get_capabilities(conmon_message_body_t* p0, ulong p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte conmon_fenrovo_ifstats_get_port_type(conmon_fenrovo_ifstats* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_ifstats_get_flags(conmon_fenrovo_ifstats* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_ifstats_status_num_interfaces(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_ifstats_get_tx_errors(conmon_fenrovo_ifstats* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_ifstats_get_rx_util(conmon_fenrovo_ifstats* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_ifstats_get_rx_errors(conmon_fenrovo_ifstats* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_ifstats_status_num_interface_ports(conmon_message_body_t* p0, ushort p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_interface_control_get_size(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_fenrovo_init_interface_control(conmon_message_body_t* p0, uint p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void cmm_info_get_version(cmm_info* p0, dante_version* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern cmm_config* cmm_client_get_temp_config(cmm_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint cmm_client_set_system_config(cmm_client* p0, cmm_system_config_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void cmm_config_reset(cmm_config* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort cmm_info_max_dante_networks(cmm_info* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint cmm_client_connect(cmm_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint cmm_client_init(cmm_client* p0, sbyte* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern cmm_config* cmm_state_get_pending_config(cmm_state* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint cmm_client_has_active_request(cmm_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern cmm_interface* cmm_config_interface_at_index(cmm_config* p0, ushort p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void cmm_client_delete(cmm_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern cmm_config* cmm_state_get_current_config(cmm_state* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern cmm_interface* cmm_options_interface_with_name(cmm_options* p0, char* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern cmm_state* cmm_client_get_system_state(cmm_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort cmm_config_num_interfaces(cmm_config* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort cmm_options_num_interfaces(cmm_options* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern cmm_interface* cmm_options_interface_at_index(cmm_options* p0, ushort p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern cmm_connection_state_t cmm_client_get_connection_state(cmm_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern cmm_client* cmm_client_new_dapi(dapi* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void cmm_client_terminate(cmm_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint cmm_client_cancel_active_request(cmm_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern char* cmm_interface_get_name(cmm_interface* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern cmm_info* cmm_client_get_system_info(cmm_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint cmm_client_disconnect(cmm_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern cmm_options* cmm_client_get_system_options(cmm_client* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte* cmm_interface_get_mac_address(cmm_interface* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint cmm_interface_is_configured(cmm_interface* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint cmm_config_add_interface(cmm_config* p0, cmm_options* p1, byte* p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_master_status_port_state_at_index(conmon_message_body_t* p0, uint p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_master_status_num_ports(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* conmon_fenrovo_master_status_get_clock_subdomain_name(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_message_head_get_instance_id(conmon_message_head* p0, dante_instance_id* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_message_head_get_process_id(conmon_message_head* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_message_head_get_seqnum(conmon_message_head* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_device_id* conmon_message_head_get_source_id(conmon_message_head* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_interface_get_dns_server(conmon_fenrovo_interface* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern conmon_fenrovo_interface* conmon_fenrovo_interface_status_interface_at_index(conmon_message_body_t* p0, ushort p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_interface_get_netmask(conmon_fenrovo_interface* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_interface_get_ip_address(conmon_fenrovo_interface* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_interface_get_link_speed(conmon_fenrovo_interface* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_interface_get_gateway(conmon_fenrovo_interface* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte* conmon_fenrovo_interface_get_mac_address(conmon_fenrovo_interface* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_interface_get_flags(conmon_fenrovo_interface* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_srate_control_get_size(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_fenrovo_srate_control_set_rate(conmon_message_body_t* p0, uint p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_fenrovo_init_srate_control(conmon_message_body_t* p0, uint p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern conmon_fenrovo_switch_vlan_config* conmon_fenrovo_switch_vlan_status_config_at_index(conmon_message_body_t* p0, ushort p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint conmon_fenrovo_switch_vlan_config_get_vlan_port_mask(conmon_fenrovo_switch_vlan_config* p0, ushort p1, conmon_message_body_t* p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* conmon_fenrovo_switch_vlan_config_get_name(conmon_fenrovo_switch_vlan_config* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_switch_vlan_config_get_id(conmon_fenrovo_switch_vlan_config* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_fenrovo_switch_vlan_control_set_config_id(conmon_message_body_t* p0, ushort p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_switch_vlan_control_get_size(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_fenrovo_init_switch_vlan_control(conmon_message_body_t* p0, uint p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_sys_reset_control_get_size(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_fenrovo_init_sys_reset_control(conmon_message_body_t* p0, uint p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void conmon_fenrovo_sys_reset_control_set_mode(conmon_message_body_t* p0, ushort p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern conmon_fenrovo_unicast_port_status* conmon_fenrovo_unicast_clocking_status_port_at_index(conmon_message_body_t* p0, ushort p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_unicast_port_status_max_devices(conmon_fenrovo_unicast_port_status* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_unicast_port_status_num_devices(conmon_fenrovo_unicast_port_status* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_unicast_clocking_status_num_ports(conmon_message_body_t* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort conmon_fenrovo_unicast_port_status_get_port_state(conmon_fenrovo_unicast_port_status* p0, conmon_message_body_t* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern int dante_domain_uuid_cmp(dante_domain_uuid p0, dante_domain_uuid p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_runtime_get_sockets_and_timeout(dante_runtime* p0, dante_sockets* p1, timeval* p2);

  /// <summary>
  /// On Winsock the first argument of select is ignored and kept only for compatibility.
  /// </summary>
  [DllImport("WS2_32.dll", EntryPoint = "select", SetLastError = true, CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern int select(int p0, fd_set* p1, fd_set* p2, fd_set* p3, timeval* p4);

  [DllImport("KERNEL32.dll", EntryPoint = "SleepEx", SetLastError = true, CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint SleepEx(uint p0, int p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint aud_error_from_system_error(uint p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_runtime_process_with_sockets(dante_runtime* p0, dante_sockets* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_runtime* dapi_get_runtime(dapi* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint aud_utime_get(timeval* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint aud_system_error_get_last();

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_runtime_sockets_have_changed(dante_runtime* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_runtime_process(dante_runtime* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void dapi_delete(dapi* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dapi_new(dapi** p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_domain_handler_set_current_domain_by_uuid(dante_domain_handler* p0, dante_domain_uuid p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint ddh_changes_get_change_flags(ddh_changes* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_domain_handler_set_manual_ddm(dante_domain_handler* p0, sbyte* p1, ushort p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ddh_state dante_domain_handler_get_state(dante_domain_handler* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_domain_handler_disconnect(dante_domain_handler* p0);

  /// <summary>
  /// The address string and port are written through the out pointers. The string stays owned by
  /// the native side.
  /// </summary>
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_domain_handler_get_address(dante_domain_handler* p0, sbyte** p1, ushort* p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_domain_handler* dapi_get_domain_handler(dapi* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_domain_info dante_domain_handler_get_current_domain(dante_domain_handler* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_domain_handler_stop_discovery(dante_domain_handler* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint ddh_changes_get_error_code(ddh_changes* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_domain_handler_has_write_permission(dante_domain_handler* p0, ushort p1, sbyte* p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_domain_handler* ddh_changes_get_domain_handler(ddh_changes* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_domain_handler_num_available_domains(dante_domain_handler* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_domain_handler_connect(dante_domain_handler* p0, sbyte* p1, sbyte* p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_domain_handler_set_current_domain_by_name(dante_domain_handler* p0, sbyte* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_domain_info dante_domain_handler_available_domain_at_index(dante_domain_handler* p0, uint p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_domain_handler_start_discovery(dante_domain_handler* p0, uint* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort dante_formats_get_native_pcm(dante_formats* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_formats_get_preferred_format(dante_formats* p0, dante_formats* p1, dante_format* p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_formats_get_samplerate(dante_formats* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_formats_has_format(dante_formats* p0, dante_format* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort dante_formats_non_pcm_encoding_at_index(dante_formats* p0, uint p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort dante_formats_get_preferred_encoding(dante_formats* p0, dante_formats* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort dante_formats_num_non_pcm_encodings(dante_formats* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_rxflow_config_set_aes67_params_from_sap(dr_rxflow_config* p0, dante_sdp_descriptor* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort dr_device_num_txchannels(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* dr_device_get_clock_subdomain_name(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_rxflow_get_flow_class(dr_handle* p0, ushort* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_open_with_config(dr_devices* p0, dr_device_open* p1, dr_device** p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort dr_device_num_rxflows(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_is_request_active(dr_device* p0, void* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dr_device_open* dr_device_open_config_new(sbyte* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void dr_device_open_config_free(dr_device_open* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void dr_device_mark_component_stale(dr_device* p0, dr_device_component_t p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_get_status_flags(dr_device* p0, uint* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_get_addresses(dr_device* p0, uint* p1, dante_ipv4_address* p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dr_device_state_t dr_device_get_state(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_rxflow_config_discard(dr_rxflow_config* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_rxflow_release(dr_handle** p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_rxflow_config_new_aes67_multicast(dr_device* p0, ushort p1, ushort p2, dr_rxflow_config** p3);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_rxflow_at_index(dr_device* p0, ushort p1, dr_handle** p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_cancel_request(dr_device* p0, void* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_rxflow_get_aes67_sdp_session_id(dr_handle* p0, ulong* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dante_name_copy(sbyte* p0, sbyte* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_rxflow_get_id(dr_handle* p0, ushort* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort dr_device_num_rxchannels(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_is_component_stale(dr_device* p0, dr_device_component_t p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void dr_device_close(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void dr_device_open_config_enable_interface_by_index(dr_device_open* p0, uint p1, uint p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* dr_device_get_error_state_action(dr_device* p0);

  /// <summary>
  /// The channel count and a native-owned array of channel pointers are returned through the out
  /// parameters.
  /// </summary>
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_get_rxchannels(dr_device* p0, ushort* p1, dr_rxchannel*** p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_has_network_loopback(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_get_network_loopback(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_is_rtp_enabled(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort dr_device_num_interfaces(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_is_rtp_supported(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_close_rename(dr_device* p0, sbyte* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_get_txchannels(dr_device* p0, ushort* p1, dr_txchannel*** p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_get_protocol_version(dr_device* p0, dante_version* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_get_error_state_error(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_rxflow_config_add_aes67_channel(dr_rxflow_config* p0, dr_rxchannel* p1, ushort p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dr_devices_event_type dr_devices_event_get_type(dr_devices_event* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_devices_delete(dr_devices* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_devices_new_dapi(dapi* p0, dr_devices** p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_devices_set_num_handles(dr_devices* p0, uint p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_devices_num_requests_pending(dr_devices* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_devices_set_request_limit(dr_devices* p0, uint p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_devices_get_request_limit(dr_devices* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dr_devices* dr_devices_event_get_devices(dr_devices_event* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_can_rename(dr_device* p0, uint* p1);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* dr_device_get_name(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* dr_device_get_actual_name(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* dr_device_get_connect_name(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* dr_device_get_advertised_name(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_get_rx_latency_network_us(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort dr_device_get_rx_fpp_min(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_get_rx_latency_min_us(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_get_rx_latency_max_us(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort dr_device_get_rx_fpp(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_get_rx_latency_us(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort dr_device_get_tx_fpp(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_get_tx_latency_us(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_get_tx_latency_min_us(dr_device* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dr_device* dr_rxchannel_get_device(dr_rxchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_device_rxflow_with_channel(dr_device* p0, dr_rxchannel* p1, dr_handle** p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort dr_rxchannel_get_flow_slot_id(dr_rxchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_formats* dr_rxchannel_get_formats(dr_rxchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort dr_rxchannel_get_id(dr_rxchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_rxchannel_is_muted(dr_rxchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* dr_rxchannel_get_subscription_channel(dr_rxchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* dr_rxchannel_get_name(dr_rxchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void dr_rxchannel_mark_stale(dr_rxchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_rxchannel_get_subscription_latency_us(dr_rxchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_rxchannel_can_subscribe_to_self(dr_rxchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte dr_rxchannel_get_connections_active(dr_rxchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_rxchannel_is_stale(dr_rxchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* dr_rxchannel_get_subscription(dr_rxchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* dr_rxchannel_get_subscription_device(dr_rxchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte dr_rxchannel_get_status(dr_rxchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern byte dr_rxchannel_get_connections_available(dr_rxchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dr_device* dr_txchannel_get_device(dr_txchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_txchannel_is_stale(dr_txchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_txchannel_is_enabled(dr_txchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern dante_formats* dr_txchannel_get_formats(dr_txchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_txchannel_is_muted(dr_txchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern ushort dr_txchannel_get_id(dr_txchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void dr_txchannel_mark_stale(dr_txchannel* p0);

  /// <summary>
  /// p1 carries the label capacity in and the count out, as the pointer type allows.
  /// </summary>
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_txchannel_get_txlabels(dr_txchannel* p0, ushort* p1, dr_txlabel_t* p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern uint dr_txchannel_has_name(dr_txchannel* p0, sbyte* p1, uint p2);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern sbyte* dr_txchannel_get_canonical_name(dr_txchannel* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void* _getFiberPtrId();

  [DllImport("api-ms-win-crt-runtime-l1-1-0.dll", EntryPoint = "_cexit", SetLastError = true, CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void _cexit();

  [DllImport("KERNEL32.dll", EntryPoint = "Sleep", SetLastError = true, CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void Sleep(uint p0);

  [DllImport("api-ms-win-crt-runtime-l1-1-0.dll", EntryPoint = "abort", SetLastError = true, CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void abort();

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void __security_init_cookie();

  [DllImport("VCRUNTIME140.dll", EntryPoint = "__FrameUnwindFilter", SetLastError = true, CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

  [DllImport("api-ms-win-crt-runtime-l1-1-0.dll", EntryPoint = "terminate", SetLastError = true, CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [global::System.Security.SuppressUnmanagedCodeSecurity]
  internal static extern void terminate();
#endif

  internal static string ResultToMessage(uint error) {
    // The uint is reinterpreted through int without a range check. Codes above int.MaxValue become
    // negative Result values rather than throwing.
    return fu((DanteFacade.Result)(int)error);
  }

  internal static void OnBrowseNetworkChanged(db_browse* browseId) {
    // Native callbacks carry only the native pointer, which is used as the key to find the managed
    // wrapper. A null result means no wrapper is registered for that pointer, and the event is
    // dropped without notice.
    DanteFacade.Browsing.Browser browser = DanteFacade.Browsing.Browser.Instances.Get(new IntPtr(browseId));
    if (browser != null) {
      browser.HandleNetworkChanged();
    }
  }

  /// <summary>
  /// nodeId and change are passed through unchanged. They are native values valid only for the
  /// length of this callback.
  /// </summary>
  internal static void OnBrowseNodeChanged(db_browse* browseId, db_node_t* nodeId, db_node_change_t change) {
    DanteFacade.Browsing.Browser browser = DanteFacade.Browsing.Browser.Instances.Get(new IntPtr(browseId));
    if (browser != null) {
      browser.HandleNodeChanged(nodeId, change);
    }
  }

  internal static void ReleaseHandle(msclr.interop.details.o* handle) {
    // The handle points at a pointer. The block freed is the one it points to, and the handle's
    // own storage is not touched.
    FreeBlockSized(*(void**)handle);
  }

  internal static DanteFacade.InstanceId GetInstanceIdFromResource(nint dapiResourceId) {
    // The nint is taken as a browse device pointer. Zero gives null, and any other value must be a
    // live db_browse_device, since it is dereferenced by the native call.
    db_browse_device* device = (db_browse_device*)dapiResourceId;
    if (device == null) {
      return null;
    }
    dante_instance_id* instanceId = db_browse_device_get_instance_id(device);
    // The id is wrapped directly from the native pointer. Null from the native side gives a null
    // InstanceId rather than an empty one.
    return instanceId != null ? new DanteFacade.InstanceId(instanceId) : null;
  }

  internal static DanteFacade.Id64 GetModelIdFromResource(nint dapiResourceId) {
    db_browse_device* device = (db_browse_device*)dapiResourceId;
    if (device == null) {
      return null;
    }
    dante_id64* modelId = db_browse_device_get_model_id(device);
    // The 64-bit id is passed as a byte pointer to Id64. A null result maps to null.
    return modelId != null ? new DanteFacade.Id64((byte*)modelId) : null;
  }

  internal static DanteFacade.Id64 GetVendorIdFromResource(nint dapiResourceId) {
    db_browse_device* device = (db_browse_device*)dapiResourceId;
    if (device == null) {
      return null;
    }
    dante_id64* vendorId = db_browse_device_get_vendor_id(device);
    return vendorId != null ? new DanteFacade.Id64((byte*)vendorId) : null;
  }

  internal static string GetDeviceName(nint dapiResourceId) {
    db_browse_device* device = (db_browse_device*)dapiResourceId;
    if (device == null) {
      return null;
    }
    sbyte* name = db_browse_device_get_name(device);
    // new string(sbyte*) reads up to the first zero byte and decodes with the system's default
    // ANSI code page. A null pointer gives null, not an empty string.
    return name != null ? new string(name) : null;
  }

  internal static string GetDefaultName(nint dapiResourceId) {
    db_browse_device* device = (db_browse_device*)dapiResourceId;
    if (device == null) {
      return null;
    }
    sbyte* name = db_browse_device_get_default_name(device);
    return name != null ? new string(name) : null;
  }

  internal static string GetRouterInfo(nint dapiResourceId) {
    db_browse_device* device = (db_browse_device*)dapiResourceId;
    if (device == null) {
      return null;
    }
    sbyte* routerInfo = db_browse_device_get_router_info(device);
    // Router info follows the same null rule as the names: no device or no native string gives
    // null.
    return routerInfo != null ? new string(routerInfo) : null;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool AreSameDevice(DanteFacade.Browsing.Device device, nint otherDeviceDapiResourceId) {
    // A device with no instance id, or no device id inside it, never matches, even when the other
    // side is also missing one.
    DanteFacade.InstanceId instanceId = device.DanteInstanceId;
    if (instanceId == null) {
      return false;
    }
    DanteFacade.DeviceId deviceId = instanceId.DanteDeviceId;
    // The casts make these comparisons use ByteArrayId's == operator rather than reference
    // equality on DeviceId.
    if ((DanteFacade.ByteArrayId)deviceId == (DanteFacade.ByteArrayId)null) {
      return false;
    }
    DanteFacade.InstanceId otherInstanceId = GetInstanceIdFromResource(otherDeviceDapiResourceId);
    if (otherInstanceId == null) {
      return false;
    }
    DanteFacade.DeviceId otherDeviceId = otherInstanceId.DanteDeviceId;
    if ((DanteFacade.ByteArrayId)otherDeviceId == (DanteFacade.ByteArrayId)null) {
      return false;
    }
    // Only the device id part of the instance ids is compared, so two instances on the same device
    // id count as the same device.
    return (DanteFacade.ByteArrayId)deviceId == (DanteFacade.ByteArrayId)otherDeviceId;
  }

  internal static byte[] CopyIdBytes(conmon_message_body_t* messageBody) {
    ushort numberOfElements = conmon_fenrovo_id_set_num_elements(messageBody);
    // The count is a ushort, so the array holds 0 to 65535 bytes. A count of zero gives an empty
    // array, not null.
    byte[] elements = new byte[numberOfElements];
    for (int i = 0; i < numberOfElements; i++) {
      // The cast to ushort cannot truncate because i stays below a ushort count.
      elements[i] = conmon_fenrovo_id_set_element_at_index(messageBody, (ushort)i);
    }
    return elements;
  }

  internal static conmon_client* ToConmonClient(IntPtr dapiResourceId) {
    // No check is made here. IntPtr.Zero becomes a null conmon_client pointer and is passed on as
    // is.
    return (conmon_client*)dapiResourceId.ToPointer();
  }

  internal static void OnConnectionStateChanged(conmon_client* handle) {
    DanteFacade.ConMon.Client client = DanteFacade.ConMon.Client.Instances.Get(new IntPtr(handle));
    if (client != null) {
      client.ProcessConnectionStateChanged();
    }
  }

  /// <summary>
  /// The lookup result is discarded, so these three handlers have no effect beyond the lookup
  /// itself.
  /// </summary>
  internal static void LookupClientOne(conmon_client* handle) {
    DanteFacade.ConMon.Client.Instances.Get(new IntPtr(handle));
  }

  internal static void LookupClientTwo(conmon_client* handle) {
    DanteFacade.ConMon.Client.Instances.Get(new IntPtr(handle));
  }

  internal static void LookupClientThree(conmon_client* handle) {
    DanteFacade.ConMon.Client.Instances.Get(new IntPtr(handle));
  }

  internal static void OnClientEvent(conmon_client_event* ev) {
    // The event carries no client directly, so the client pointer is taken from the event before
    // the lookup. A null client pointer becomes IntPtr.Zero and finds no wrapper.
    DanteFacade.ConMon.Client client = DanteFacade.ConMon.Client.Instances.Get(new IntPtr(conmon_client_event_get_client(ev)));
    if (client != null) {
      client.ProcessEvent(ev);
    }
  }

  /// <summary>
  /// numChanges is the length of the changes array. Both point into native memory and must not be
  /// kept after the call returns.
  /// </summary>
  internal static void OnSubscriptionsChanged(conmon_client* handle, uint numChanges, conmon_client_subscription** changes) {
    DanteFacade.ConMon.Client client = DanteFacade.ConMon.Client.Instances.Get(new IntPtr(handle));
    if (client != null) {
      client.ProcessSubscriptionsChanged(numChanges, changes);
    }
  }

  /// <summary>
  /// requestId is an opaque native pointer that the client matches against its own pending
  /// requests. It is never dereferenced here.
  /// </summary>
  internal static void OnClientRequestResponse(conmon_client* handle, void* requestId, uint error) {
    DanteFacade.ConMon.Client client = DanteFacade.ConMon.Client.Instances.Get(new IntPtr(handle));
    if (client != null) {
      client.ProcessRequestResponse(requestId, error);
    }
  }

  internal static void OnControlMessage(conmon_client* handle, conmon_message_head* head, conmon_message_body_t* body) {
    DanteFacade.ConMon.Client client = DanteFacade.ConMon.Client.Instances.Get(new IntPtr(handle));
    if (client != null) {
      client.ProcessControlMessage(head, body);
    }
  }

  internal static void OnMonitoringMessage(conmon_client* handle, ushort channelType, ushort channelDirection, conmon_message_head* head, conmon_message_body_t* body) {
    DanteFacade.ConMon.Client client = DanteFacade.ConMon.Client.Instances.Get(new IntPtr(handle));
    if (client != null) {
      client.ProcessMonitoringMessage(channelType, channelDirection, head, body);
    }
  }

  internal static void OnManagerEvent(cmm_client* handle, cmm_client_event_info_t* eventInfo) {
    DanteFacade.ConMon.ManagerClient client = DanteFacade.ConMon.ManagerClient.Instances.Get(new IntPtr(handle));
    if (client != null) {
      client.ProcessEventCallback(eventInfo);
    }
  }

  internal static string ConnectionStateName(cmm_connection_state_t connectionState) {
    switch (connectionState) {
    case cmm_connection_state_t.CMM_CONNECTION_STATE_INITIALISED:
      return "INITIALISED";
    case cmm_connection_state_t.CMM_CONNECTION_STATE_CONNECTING:
      return "CONNECTING";
    case cmm_connection_state_t.CMM_CONNECTION_STATE_CONNECTED:
      return "CONNECTED";
    // Any state outside the three listed, including new native values, maps to "?".
    default:
      return "?";
    }
  }

  internal static void OnDomainHandlerChanged(ddh_changes* ddhChanges) {
    // A null domain handler pointer skips the lookup entirely rather than looking up IntPtr.Zero.
    dante_domain_handler* domainHandle = ddh_changes_get_domain_handler(ddhChanges);
    if (domainHandle != null) {
      DanteFacade.Domains.DomainHandler handler = DanteFacade.Domains.DomainHandler.Instances.Get(new IntPtr(domainHandle));
      if (handler != null) {
        handler.ProcessEventCallback(ddhChanges);
      }
    }
  }

  internal static dr_device* ToRoutingDevice(IntPtr dapiResourceId) {
    // IntPtr.Zero yields a null dr_device pointer, which is not checked here.
    return (dr_device*)dapiResourceId.ToPointer();
  }

  internal static void OnRoutingDeviceChanged(dr_device* handle, uint changeFlags) {
    DanteFacade.Routing.Device device = DanteFacade.Routing.Device.Instances.Get(new IntPtr(handle));
    if (device != null) {
      device.HandleChanged(changeFlags);
    } else {
      // Of the routing callbacks, only this one traces a missing device. Response and
      // devices-event callbacks ignore a missing wrapper silently.
      DanteFacade.Routing.Device.GetTrace().TraceEvent(TraceEventType.Error, 0, "RoutingDevice_ChangedHandler: device is nullptr, cannot call HandleChanged.");
    }
  }

  internal static void OnRoutingDeviceResponse(dr_device* handle, void* requestId, uint result) {
    DanteFacade.Routing.Device device = DanteFacade.Routing.Device.Instances.Get(new IntPtr(handle));
    if (device != null) {
      device.HandleRequestResponse(requestId, result);
    }
  }

  internal static void OnRoutingDevicesEvent(dr_devices_event* devicesEvent) {
    // The devices collection is taken from the event. A null pointer or an unregistered collection
    // drops the event.
    dr_devices* devicesHandle = dr_devices_event_get_devices(devicesEvent);
    if (devicesHandle != null) {
      DanteFacade.Routing.Devices devices = DanteFacade.Routing.Devices.Instances.Get(new IntPtr(devicesHandle));
      if (devices != null) {
        devices.HandleEvent(dr_devices_event_get_type(devicesEvent));
      }
    }
  }

  internal static void OnRxPerformanceResponse(dr_device* deviceHandle, void* requestId, uint result) {
    DanteFacade.Routing.Device device = DanteFacade.Routing.Device.Instances.Get(new IntPtr(deviceHandle));
    if (device != null) {
      // Request responses for rx performance, rx latency and tx multicast are routed to the
      // property objects of the owning device, not to the device itself.
      device.RxProperties.HandleSetPerformanceResponse(requestId, result);
    }
  }

  internal static void OnRxLatencyResponse(dr_device* deviceHandle, void* requestId, uint result) {
    DanteFacade.Routing.Device device = DanteFacade.Routing.Device.Instances.Get(new IntPtr(deviceHandle));
    if (device != null) {
      device.RxProperties.HandleSetNetworkLatencyResponse(requestId, result);
    }
  }

  internal static void OnTxMulticastResponse(dr_device* deviceHandle, void* requestId, uint result) {
    DanteFacade.Routing.Device device = DanteFacade.Routing.Device.Instances.Get(new IntPtr(deviceHandle));
    if (device != null) {
      device.TxProperties.HandleSetMulticastPerformanceResponse(requestId, result);
    }
  }

  internal static DanteFacade.Routing.Device GetHostDevice(DanteFacade.Routing.RxChannel rxChannel, TraceSource traceSource) {
    // The lookup goes through the channel's host device handle. A null result is traced but still
    // returned, so callers must handle null.
    DanteFacade.Routing.Device device = DanteFacade.Routing.Device.Instances.Get(rxChannel.GetHostDeviceHandle());
    if (device == null) {
      // rxChannel is formatted through its ToString into {0}.
      traceSource.TraceEvent(TraceEventType.Error, 0, "DanteFacade.Routing.GetHostDevice: got nullptr when trying to get host Device for {0}", rxChannel);
    }
    return device;
  }

  internal static void ThrowNestedLoadException(Exception innerException, Exception nestedException) {
    throw new b.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
  }

  internal static void ThrowLoadException(string errorMessage) {
    throw new b.ModuleLoadException(errorMessage);
  }

  internal static void ThrowLoadException(string errorMessage, Exception innerException) {
    throw new b.ModuleLoadException(errorMessage, innerException);
  }

  internal static void RegisterUnloadHandler(EventHandler handler) {
    b.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool __scrt_is_safe_for_managed_code() {
    // Only reason values of 2 and above count as safe. Zero and one both give false.
    return __scrt_native_dllmain_reason > 1u;
  }

  [SecuritySafeCritical]
  internal static int KeepAliveCookie(void* cookie) {
    // int.MaxValue is boxed just to have an object to pass. The cookie is never read, and the
    // method always returns 0.
    GC.KeepAlive(int.MaxValue);
    return 0;
  }

  [SecuritySafeCritical]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool ShouldRunManagedCleanup() {
    // && binds tighter than ||. This reads as (hr() && !er) || (hs() && !ey && native startup is
    // uninitialized).
    return hr() && !er || hs() && !ey && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsUnloadPending() {
    return ep;
  }

  internal static void ResetUnloadState() {
    // These reset helpers only clear state. They do not undo any registration or allocation made
    // while the state was set.
    UnloadState = 0;
  }

  internal static void ResetUnloadGuard() {
    UnloadGuard = 0;
  }

  internal static void ResetUnloadPending() {
    UnloadPending = false;
  }

  internal static void ResetProgressC() {
    ProgressC = b.Progress.NotStarted;
  }

  internal static void ResetProgressA() {
    ProgressA = b.Progress.NotStarted;
  }

  internal static void ResetProgressD() {
    ProgressD = b.Progress.NotStarted;
  }

  internal static void ResetProgressB() {
    ProgressB = b.Progress.NotStarted;
  }

  [SecuritySafeCritical]
  internal static void OnLoadInitFailed(b.LanguageSupport* languageSupport) {
    SetLoadErrorMessage((av*)languageSupport, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
    // The message is set before hv so that an exception from hv reports initialization of the
    // default appdomain.
    hv();
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static void OnUnloadRegistrationFailed(b.LanguageSupport* languageSupport) {
    SetLoadErrorMessage((av*)languageSupport, "The C++ module failed to load during registration for the unload events.\n");
    // The load error text is replaced first so that a failure from here on reports this stage.
    // OnUnloadEvent is then still registered through the uninitializer.
    RegisterUnloadHandler(new EventHandler(OnUnloadEvent));
  }

  [SecurityCritical]
  internal static void RunAppExitCallback() {
    _app_exit_callback();
  }

  [SecurityCritical]
  internal static int OnExitCallback(void* cookie) {
    // The order is the exit callback first, then flag resets. _cexit runs only when eu was set,
    // and the native startup state is put back to uninitialized afterwards so a later load can
    // start again. This always returns 0.
    _exit_callback();
    er = false;
    if (eu) {
      _cexit();
      __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
      eu = false;
    }
    ey = false;
    return 0;
  }

  [PrePrepareMethod]
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  [SecurityCritical]
  internal static void OnUnloadEvent(object sender, EventArgs e) {
    // Cleanup runs only when UnloadState is nonzero, and Interlocked.Exchange lets just the first
    // caller through. Every later call sees UnloadGuard already at 1 and does nothing, so repeated
    // unload events cannot decrement es twice.
    if (UnloadState != 0 && Interlocked.Exchange(ref UnloadGuard, 1) == 0) {
      // es is decremented before the exit callback runs, and the result is captured first. Only
      // the caller that takes es to zero goes on to ip, so a shared counter reaches its final step
      // exactly once.
      bool lastClient = Interlocked.Decrement(ref es) == 0;
      RunAppExitCallback();
      if (lastClient) {
        ip();
      }
    }
  }

  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  [SecurityCritical]
  [DebuggerStepThrough]
  internal static void RunUnloadCleanup(b.LanguageSupport* languageSupport, Exception innerException) {
    try {
      // This mirrors OnUnloadEvent. The count is decremented before the exit callback, and ip runs
      // only for the caller that reached zero. No UnloadGuard check is made here, so callers must
      // not combine this path with OnUnloadEvent for the same increment.
      bool lastClient = Interlocked.Decrement(ref es) == 0;
      RunAppExitCallback();
      if (lastClient) {
        ip();
      }
    } catch (Exception nestedException) {
      ThrowNestedLoadException(innerException, nestedException);
    } catch {
      ThrowNestedLoadException(innerException, null);
    }
  }

  [SecurityCritical]
  internal static b.LanguageSupport* PinLanguageSupport(b.LanguageSupport* languageSupport) {
    // The load-error slot must exist before InitializeLanguageSupport calls SetLoadErrorMessage.
    // Pin and unpin must be paired one-to-one on the same holder.
    AllocGcHandle((av*)languageSupport);
    return languageSupport;
  }

  [SecurityCritical]
  internal static void UnpinLanguageSupport(b.LanguageSupport* languageSupport) {
    FreeGcHandle((av*)languageSupport);
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  internal static void InitializeLanguageSupport(b.LanguageSupport* languageSupport) {
    bool clientCounted = false;
    RuntimeHelpers.PrepareConstrainedRegions();
    try {
      SetLoadErrorMessage((av*)languageSupport, "The C++ module failed to load.\n");
      RuntimeHelpers.PrepareConstrainedRegions();
      // The try block is empty on purpose. The increment and the flag set sit in the finally block
      // of a constrained region, so a thread abort cannot land between them. Because clientCounted
      // is true exactly when es was raised, the catch blocks undo only an increment that really
      // happened.
      try {
      } finally {
        Interlocked.Increment(ref es);
        clientCounted = true;
      }
      // il runs only after es has been counted. A failure here therefore always goes through
      // RunUnloadCleanup before the load exception is thrown.
      il(languageSupport);
    } catch (Exception ex) {
      if (clientCounted) {
        RunUnloadCleanup(languageSupport, ex);
      }
      // The message read here is whatever was set last. That is either the generic text set above
      // or a more specific one written by a later step (see OnLoadInitFailed), so the most
      // specific stage that failed is reported.
      ThrowLoadException(GetLoadErrorMessage((av*)languageSupport), ex);
    } catch {
      if (clientCounted) {
        RunUnloadCleanup(languageSupport, null);
      }
      ThrowLoadException(GetLoadErrorMessage((av*)languageSupport), (Exception)null);
    }
  }

  [SecuritySafeCritical]
  internal static string GetLoadErrorMessage(av* holder) {
    // The holder's first eight bytes store a GCHandle as a 64-bit integer. AllocGcHandle must have
    // run on this holder first. After FreeGcHandle the slot is zero, and converting zero to a
    // GCHandle and reading Target throws InvalidOperationException.
    GCHandle handle = (GCHandle)new IntPtr(*(long*)holder);
    return (string)handle.Target;
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  internal static av* SetLoadErrorMessage(av* holder, string message) {
    // Only the handle's target changes. The handle value stored in the holder stays the same, so
    // earlier readers of the holder still see the new message.
    GCHandle handle = (GCHandle)new IntPtr(*(long*)holder);
    handle.Target = message;
    return holder;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static void FreeGcHandle(av* holder) {
    // The slot is zeroed after Free so the freed handle value cannot be reused through this
    // holder. Calling this twice would cast zero to a GCHandle, and Free then throws
    // InvalidOperationException.
    GCHandle handle = (GCHandle)new IntPtr(*(long*)holder);
    handle.Free();
    *(long*)holder = 0L;
  }

  [SecuritySafeCritical]
  [DebuggerStepThrough]
  internal static av* AllocGcHandle(av* holder) {
    // A normal (non-pinned) handle is allocated with a null target. The message is filled in later
    // through SetLoadErrorMessage, so the string can move in the heap while the handle stays
    // valid.
    IntPtr handle = (IntPtr)GCHandle.Alloc(null);
    *(long*)holder = handle.ToInt64();
    return holder;
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  internal static ValueType GetFiberValue() {
    if (FiberValue != null) {
      // The GCHandle struct is returned boxed as ValueType. Callers unbox it or read its Target;
      // null means no value has been stored.
      return GCHandle.FromIntPtr(new IntPtr(FiberValue));
    }
    return null;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static void SetFiberValue(object value) {
    // FiberValue is cleared before jd runs, so GetFiberValue returns null until jd has stored a
    // new value.
    FiberValue = null;
    jd(value);
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool HasFiberValue() {
    return je() != null;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static void IncrementFiberRef() {
    if (!HasFiberValue()) {
      SetFiberValue(new object());
      // When the value is created fresh, any leftover count is dropped, so the first holder starts
      // at 1 after the increment below.
      FiberRefCount = 0;
    }
    FiberRefCount = FiberRefCount + 1;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static void DecrementFiberRef() {
    // Each decrement must pair with an earlier increment. jf runs only on the exact transition to
    // zero; a count that skips past zero never triggers it.
    FiberRefCount = FiberRefCount - 1;
    if (FiberRefCount == 0) {
      jf();
    }
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool TryAcquireFiber() {
    IncrementFiberRef();
    // IncrementFiberRef always runs, so the count rises even when this returns false. Every call
    // must still be matched by ReleaseFiber to keep FiberRefCount balanced.
    return HasFiberValue();
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static void ReleaseFiber() {
    DecrementFiberRef();
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static int _initatexit_m() {
    int result = 0;
    // _initatexit_m returns 0 and allocates nothing when TryAcquireFiber is false. Note that the
    // fiber count has been raised in either case.
    if (TryAcquireFiber()) {
      IntPtr block = Marshal.AllocHGlobal(256);
      // The block holds 256 bytes for 32 entries, which is 8 bytes each, one 64-bit function
      // pointer per slot. Begin is stored encoded, and end starts equal to begin, which marks an
      // empty list.
      fk = (delegate*<void>*)EncodePointer(block.ToPointer());
      fo = fk;
      // fl is a count of slots, not bytes. 32 slots times 8 bytes gives the 256 bytes allocated
      // above, so the two numbers must change together.
      fl = 32ul;
      result = 1;
    }
    return result;
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  internal static int _initatexit_app_domain() {
    // Unlike _initatexit_m, this returns 1 even when no list was allocated. In that case the
    // __onexit fields keep their previous values.
    if (TryAcquireFiber()) {
      IntPtr block = Marshal.AllocHGlobal(256);
      // The app-domain list gets its own 256-byte block of 32 eight-byte slots, kept separate from
      // the fk/fo list above.
      __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(block.ToPointer());
      __onexitend_app_domain = __onexitbegin_app_domain;
      __exit_list_size_app_domain = 32ul;
    }
    return 1;
  }

  [DebuggerStepThrough]
  internal static ModuleHandle GetThisModuleHandle() {
    return typeof(b.ThisModule).Module.ModuleHandle;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken) {
    ModuleHandle module = GetThisModuleHandle();
    // The method token travels in the pointer's value, not at its address. The cast keeps only the
    // low 32 bits, which is the size of a metadata token.
    RuntimeMethodHandle methodHandle = module.ResolveMethodHandle((int)(nint)methodToken);
    IntPtr functionPointer = methodHandle.GetFunctionPointer();
    // The result is the JIT entry point of a method in this module. Its module handle comes from
    // b.ThisModule's type, so tokens must come from this same module.
    return (delegate*<void*>)functionPointer.ToPointer();
  }
}

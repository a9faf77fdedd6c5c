// Stand-in for the routing requests of the native Dante API (dr_device_*, dr_rxchannel_*,
// dr_txchannel_* and dr_rxflow_config_* calls that a routing device submits, each answered later
// through the device's response callback). This stand-in opens no device, so there is never a
// device, channel or flow config to submit on: every call answers not-found.

/// <summary>The routing request calls of the Dante API, as the facade submits them.</summary>
public abstract unsafe partial class NativeMethods
{
    public static uint dr_device_txchannel_at_index(dr_device* device, ushort index, dr_txchannel** channel) { return NotFound; }
    public static uint dr_device_rxchannel_at_index(dr_device* device, ushort index, dr_rxchannel** channel) { return NotFound; }
    public static uint dr_device_ping(dr_device* device, void* request) { return NotFound; }
    public static uint dr_device_query_capabilities(dr_device* device, void* request) { return NotFound; }
    public static uint dr_device_update_component(dr_device* device, void* request, dr_device_component_t component) { return NotFound; }
    public static uint dr_device_rename(dr_device* device, void* request, sbyte* name) { return NotFound; }
    public static uint dr_device_batch_subscribe(dr_device* device, void* request, dr_batch_subscription* batch, ushort count) { return NotFound; }
    public static uint dr_rxflow_config_commit(dr_rxflow_config* config, void* request) { return NotFound; }
    public static uint dr_rxchannel_subscribe(dr_rxchannel* channel, void* request, sbyte* deviceName, sbyte* channelName) { return NotFound; }
    public static uint dr_device_open_local(dr_devices* devices, dr_device** device) { return NotFound; }
    public static uint dr_rxchannel_set_name(dr_rxchannel* channel, void* request, sbyte* name) { return NotFound; }
    public static uint dr_txchannel_add_txlabel(dr_txchannel* channel, void* request, sbyte* name) { return NotFound; }
    public static uint dr_txchannel_remove_txlabel(dr_txchannel* channel, void* request, sbyte* name) { return NotFound; }
}

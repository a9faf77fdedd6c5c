using System;
using System.Text;

namespace DanteFacade.Routing
{
    /// <summary>
    /// The state of a routing device. The values the native library reports are those of
    /// dr_device_state_t (<see cref="Device"/> casts them straight across); Closed is the state of a
    /// device that is not open, Untrusted and Deleting are states the facade names beside them.
    /// The upper-case names are the spellings the DanteDotNet layer uses for the same states.
    /// </summary>
    public enum DeviceState
    {
        /// <summary>Not open (dr_device_state_t DR_DEVICE_STATE_INITIAL).</summary>
        Closed = dr_device_state_t.DR_DEVICE_STATE_INITIAL,
        /// <summary>Found by name, not yet resolved (DR_DEVICE_STATE_RESOLVING).</summary>
        DETECTED = dr_device_state_t.DR_DEVICE_STATE_RESOLVING,
        Resolved = dr_device_state_t.DR_DEVICE_STATE_RESOLVED,
        RESOLVED = Resolved,
        Active = dr_device_state_t.DR_DEVICE_STATE_ACTIVE,
        ACTIVE = Active,
        Error = dr_device_state_t.DR_DEVICE_STATE_ERROR,
        ERROR = Error,
        /// <summary>Reachable, but its identity is not confirmed; requests are still accepted.</summary>
        Untrusted,
        /// <summary>Being deleted.</summary>
        Deleting,
    }

    /// <summary>A component of a routing device (the native dr_device_component_t values).</summary>
    public enum DeviceComponentId
    {
        TxChannels = dr_device_component_t.DR_DEVICE_COMPONENT_TXCHANNELS,
        RxChannels = dr_device_component_t.DR_DEVICE_COMPONENT_RXCHANNELS,
        TxFlows = dr_device_component_t.DR_DEVICE_COMPONENT_TXFLOWS,
        QosTxFlows = dr_device_component_t.DR_DEVICE_COMPONENT_QOS_TXFLOWS,
        RxFlows = dr_device_component_t.DR_DEVICE_COMPONENT_RXFLOWS,
        TxLabels = dr_device_component_t.DR_DEVICE_COMPONENT_TXLABELS,
    }

    /// <summary>
    /// The change flags of a routing device, numbered in bit order of the native
    /// DR_DEVICE_CHANGE_FLAG_* values (flag n is bit 1 &lt;&lt; n).
    /// </summary>
    public enum DeviceChangeFlag
    {
        TxChannels,
        RxChannels,
        TxLabels,
        TxFlows,
        RxFlows,
        Properties,
        Name,
        State,
        Stale,
        Status,
        Addresses,
        RxFlowErrorFlags,
        RxFlowEarly,
        RxFlowLate,
        RxFlowDropped,
        RxFlowOutOfOrder,
        RxFlowLatencyMax,
    }

    /// <summary>
    /// The names of a routing device: the name it was opened by (provisional) and the names the
    /// native device reports, read again on <see cref="Refresh"/>.
    /// </summary>
    public class DeviceNameSet
    {
        IntPtr m_id;
        string m_provisionalName;
        string m_name;
        string m_actualName;

        public DeviceNameSet(IntPtr dapiResourceId, string provisionalName)
        {
            m_id = dapiResourceId;
            m_provisionalName = provisionalName;
            Refresh();
        }

        /// <summary>The name the device was opened by.</summary>
        public string ProvisionalName
        {
            get { return m_provisionalName; }
        }

        public bool HasProvisionalName
        {
            get { return !string.IsNullOrEmpty(m_provisionalName); }
        }

        /// <summary>The device's name (dr_device_get_name); the provisional name until one is known.</summary>
        public string Name
        {
            get { return m_name ?? m_provisionalName; }
        }

        /// <summary>The name the device carries on the network (dr_device_get_actual_name).</summary>
        public string ActualName
        {
            get { return m_actualName ?? Name; }
        }

        /// <summary>Reads the names from the native device again.</summary>
        public unsafe void Refresh()
        {
            if (m_id == IntPtr.Zero) return;
            dr_device* handle = (dr_device*)m_id.ToPointer();
            sbyte* name = NativeMethods.dr_device_get_name(handle);
            sbyte* actualName = NativeMethods.dr_device_get_actual_name(handle);
            m_name = name != null ? new string(name) : null;
            m_actualName = actualName != null ? new string(actualName) : null;
        }

        /// <summary>Lets go of the native device; the names last read stay.</summary>
        public void Invalidate()
        {
            m_id = IntPtr.Zero;
        }

        public string ToFullString()
        {
            return new StringBuilder().Append("provisional '").Append(m_provisionalName)
                .Append("', name '").Append(m_name).Append("', actual '").Append(m_actualName).Append("'").ToString();
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>The transmit properties of a routing device (latency and frames per packet), read from the native device.</summary>
    public class DeviceTxProperties
    {
        IntPtr m_id;

        internal DeviceTxProperties(IntPtr dapiResourceId)
        {
            m_id = dapiResourceId;
            Refresh();
        }

        public uint LatencyUs { get; private set; }
        public uint LatencyMinUs { get; private set; }
        public ushort Fpp { get; private set; }

        public unsafe void Refresh()
        {
            if (m_id == IntPtr.Zero) return;
            dr_device* handle = (dr_device*)m_id.ToPointer();
            LatencyUs = NativeMethods.dr_device_get_tx_latency_us(handle);
            LatencyMinUs = NativeMethods.dr_device_get_tx_latency_min_us(handle);
            Fpp = NativeMethods.dr_device_get_tx_fpp(handle);
        }

        public void Invalidate()
        {
            m_id = IntPtr.Zero;
        }

        /// <summary>The answer to a multicast performance setting: on success the values are read again.</summary>
        internal unsafe void HandleSetMulticastPerformanceResponse(void* requestId, uint result)
        {
            if (result == (uint)Result.Success) Refresh();
        }
    }

    /// <summary>The receive properties of a routing device (latencies and frames per packet), read from the native device.</summary>
    public class DeviceRxProperties
    {
        IntPtr m_id;

        internal DeviceRxProperties(IntPtr dapiResourceId)
        {
            m_id = dapiResourceId;
            Refresh();
        }

        public uint LatencyUs { get; private set; }
        public uint LatencyMinUs { get; private set; }
        public uint LatencyMaxUs { get; private set; }
        public uint NetworkLatencyUs { get; private set; }
        public ushort Fpp { get; private set; }
        public ushort FppMin { get; private set; }

        public unsafe void Refresh()
        {
            if (m_id == IntPtr.Zero) return;
            dr_device* handle = (dr_device*)m_id.ToPointer();
            LatencyUs = NativeMethods.dr_device_get_rx_latency_us(handle);
            LatencyMinUs = NativeMethods.dr_device_get_rx_latency_min_us(handle);
            LatencyMaxUs = NativeMethods.dr_device_get_rx_latency_max_us(handle);
            NetworkLatencyUs = NativeMethods.dr_device_get_rx_latency_network_us(handle);
            Fpp = NativeMethods.dr_device_get_rx_fpp(handle);
            FppMin = NativeMethods.dr_device_get_rx_fpp_min(handle);
        }

        public void Invalidate()
        {
            m_id = IntPtr.Zero;
        }

        /// <summary>The answer to a performance setting: on success the values are read again.</summary>
        internal unsafe void HandleSetPerformanceResponse(void* requestId, uint result)
        {
            if (result == (uint)Result.Success) Refresh();
        }

        /// <summary>The answer to a network latency setting: on success the values are read again.</summary>
        internal unsafe void HandleSetNetworkLatencyResponse(void* requestId, uint result)
        {
            if (result == (uint)Result.Success) Refresh();
        }
    }

    /// <summary>A request to open a remote device by name.</summary>
    public class OpenRemoteRequest : RequestWithCallback<OpenRemoteRequest>
    {
        public OpenRemoteRequest(string name, bool isInManagedDomain)
        {
            Name = name;
            IsInManagedDomain = isInManagedDomain;
        }

        /// <summary>The name of the device to open.</summary>
        public string Name { get; }

        /// <summary>Whether the device is looked for in a managed (DDM) domain.</summary>
        public bool IsInManagedDomain { get; }
    }

    /// <summary>A request to close and open again a remote device, by the name given.</summary>
    public class ReopenRemoteRequest : RequestWithCallback<ReopenRemoteRequest>
    {
        public ReopenRemoteRequest(string name, bool isInManagedDomain)
        {
            Name = name;
            IsInManagedDomain = isInManagedDomain;
        }

        public string Name { get; }

        public bool IsInManagedDomain { get; }
    }

    /// <summary>A request to query the capabilities of an open device.</summary>
    public class QueryCapabilitiesRequest : RequestWithCallback<QueryCapabilitiesRequest>
    {
    }
}

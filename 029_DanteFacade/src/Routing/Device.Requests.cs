using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using msclr.interop;
using static NativeMethods;

namespace DanteFacade.Routing
{
  /// <summary>A request to rename a remote device.</summary>
  public class RenameRemoteRequest : RequestWithCallback<RenameRemoteRequest>
  {
    public RenameRemoteRequest(string name, bool isInManagedDomain)
    {
      Name = name;
      IsInManagedDomain = isInManagedDomain;
    }

    public string Name { get; }

    public bool IsInManagedDomain { get; }
  }

  public abstract partial class Device
  {
    /// <summary>Submits a request natively: it is pending until its response comes back through
    /// the device's response callback; one the API refuses at once is answered with its error.</summary>
    internal unsafe void SubmitRequest(Request request, Func<IntPtr, uint> submit)
    {
      lock (m_dapiResourceIdLock)
      {
        if (m_dapiResourceId == IntPtr.Zero)
        {
          request.ProcessResponse(Result.NotFound);
          return;
        }
        lock (m_requests)
        {
          m_requests.Add(request);
        }
        uint result = submit(m_dapiResourceId);
        if (result != (uint)Result.Success)
        {
          lock (m_requests)
          {
            m_requests.Remove(request);
          }
          TraceEvent(TraceEventType.Verbose, 0, string.Format("{0} {1}: {2}.", DebugName, request, AudioToString((Result)result)));
          request.FreeResources();
          request.ProcessResponse(result);
        }
      }
    }

    /// <summary>Opens the Dante device of this host, as <see cref="OpenRemote(OpenRemoteRequest)"/> opens one by name.</summary>
    /// <returns>False when the host has no Dante device that can be opened.</returns>
    public unsafe bool OpenLocal()
    {
      lock (m_dapiResourceIdLock)
      {
        m_openAttemptsCount++;
        dr_device* handle = null;
        uint result = dr_device_open_local(m_devices.GetDevicesHandle(), &handle);
        if (result != 0 || handle == null)
        {
          TraceEvent(TraceEventType.Verbose, 0, string.Format("OpenLocal: {0}.", AudioToString((Result)result)));
          return false;
        }
        m_dapiResourceId = new IntPtr(handle);
        Instances.Register(m_dapiResourceId, this);
        m_names = new DeviceNameSet(m_dapiResourceId, new string(dr_device_get_name(handle)));
        m_txProperties = new DeviceTxProperties(m_dapiResourceId);
        m_rxProperties = new DeviceRxProperties(m_dapiResourceId);
        RefreshDeviceStateFromDapi();
        return true;
      }
    }

    /// <summary>The version of the routing protocol the device speaks; null while the device is closed.</summary>
    public unsafe Version ProtocolVersion
    {
      get
      {
        lock (m_dapiResourceIdLock)
        {
          dante_version version;
          if (m_dapiResourceId == IntPtr.Zero || dr_device_get_protocol_version((dr_device*)m_dapiResourceId, &version) != 0) return null;
          return new Version(version);
        }
      }
    }

    /// <summary>The handles of the device's transmit channels; null while the device is closed.</summary>
    protected unsafe IntPtr[] GetTxChannels()
    {
      lock (m_dapiResourceIdLock)
      {
        if (m_dapiResourceId == IntPtr.Zero) return null;
        dr_device* device = (dr_device*)m_dapiResourceId;
        var handles = new List<IntPtr>();
        for (ushort i = 0; i < dr_device_num_txchannels(device); i++)
        {
          dr_txchannel* channel = null;
          if (dr_device_txchannel_at_index(device, i, &channel) == 0 && channel != null) handles.Add(new IntPtr(channel));
        }
        return handles.ToArray();
      }
    }

    /// <summary>The handles of the device's receive channels; null while the device is closed.</summary>
    protected unsafe IntPtr[] GetRxChannels()
    {
      lock (m_dapiResourceIdLock)
      {
        if (m_dapiResourceId == IntPtr.Zero) return null;
        dr_device* device = (dr_device*)m_dapiResourceId;
        var handles = new List<IntPtr>();
        for (ushort i = 0; i < dr_device_num_rxchannels(device); i++)
        {
          dr_rxchannel* channel = null;
          if (dr_device_rxchannel_at_index(device, i, &channel) == 0 && channel != null) handles.Add(new IntPtr(channel));
        }
        return handles.ToArray();
      }
    }

    /// <summary>The addresses the device is reached at, one per network interface.</summary>
    protected unsafe IPEndPoint[] IPEndPoints
    {
      get
      {
        lock (m_dapiResourceIdLock)
        {
          if (m_dapiResourceId == IntPtr.Zero) return new IPEndPoint[0];
          const int maxInterfaces = 4;
          uint count = maxInterfaces;
          dante_ipv4_address* addresses = stackalloc dante_ipv4_address[maxInterfaces];
          if (dr_device_get_addresses((dr_device*)m_dapiResourceId, &count, addresses) != 0) return new IPEndPoint[0];
          return Enumerable.Range(0, (int)Math.Min(count, maxInterfaces)).Select(i => new IPEndPoint(addresses[i].host, addresses[i].port)).ToArray();
        }
      }
    }

    protected unsafe void Ping(PingRequest request)
    {
      SubmitRequest(request, device => dr_device_ping((dr_device*)device.ToPointer(), request.Id));
    }

    protected unsafe void QueryCapabilities(QueryCapabilitiesRequest request)
    {
      SubmitRequest(request, device => dr_device_query_capabilities((dr_device*)device.ToPointer(), request.Id));
    }

    /// <summary>Asks the device for the current state of one stale component.</summary>
    protected unsafe void UpdateStaleComponent(ValueRequest<DeviceComponentId> request)
    {
      SubmitRequest(request, device => dr_device_update_component((dr_device*)device.ToPointer(), request.Id, (dr_device_component_t)request.Value));
    }

    protected unsafe void RenameRemote(RenameRemoteRequest request)
    {
      TraceEvent(TraceEventType.Verbose, 0, string.Format("RenameRemote {0} -> {1}", DebugName, request.Name));
      using (marshal_context context = new marshal_context())
      {
        SubmitRequest(request, device => dr_device_rename((dr_device*)device.ToPointer(), request.Id, context.marshal_as(request.Name)));
      }
    }

    /// <summary>Subscribes the request's receive channels in one batch: per entry the channel id,
    /// then the transmit device and channel names (blank for none), 32 characters each.</summary>
    protected unsafe void BatchDanteSubscribe(BatchDanteSubscriptionRequest request)
    {
      const int NameLength = 32, EntrySize = 2 + 2 * NameLength;
      var entries = request.Subscriptions.ToArray();
      byte* batch = (byte*)dr_allocate_block((ulong)(entries.Length * EntrySize));
      try
      {
        for (int i = 0; i < entries.Length; i++)
        {
          byte* entry = batch + i * EntrySize;
          *(ushort*)entry = entries[i].Key.DanteId;
          CopyName(entries[i].Value.DeviceName, entry + 2, NameLength);
          CopyName(entries[i].Value.ChannelName, entry + 2 + NameLength, NameLength);
        }
        SubmitRequest(request, device => dr_device_batch_subscribe((dr_device*)device.ToPointer(), request.Id, (dr_batch_subscription*)batch, (ushort)entries.Length));
      }
      finally
      {
        dr_free_block(batch);
      }
    }

    /// <summary>Subscribes the receive channels of the request's batch, all of this device, in one request.</summary>
    public unsafe void BatchSubscribe(BatchSubscriptionRequest request)
    {
      const int NameLength = 32, EntrySize = 2 + 2 * NameLength;
      var entries = request.SubscriptionBatch.Batch.ToArray();
      byte* batch = (byte*)request.AllocateResources(entries.Length);
      for (int i = 0; i < entries.Length; i++)
      {
        byte* entry = batch + i * EntrySize;
        *(ushort*)entry = entries[i].Key.DanteId;
        CopyName(entries[i].Value.DeviceName, entry + 2, NameLength);
        CopyName(entries[i].Value.ChannelName, entry + 2 + NameLength, NameLength);
      }
      SubmitRequest(request, device => dr_device_batch_subscribe((dr_device*)device.ToPointer(), request.Id, (dr_batch_subscription*)batch, (ushort)entries.Length));
    }

    static unsafe void CopyName(string name, byte* destination, int length)
    {
      for (int i = 0; i < length; i++) destination[i] = name != null && i < name.Length && i < length - 1 ? (byte)name[i] : (byte)0;
    }

    /// <summary>Subscribes the request's receive channel to the slot of an AES67 multicast flow
    /// described by the SDP with the request's id.</summary>
    protected unsafe void AesSubscribe(Aes67SubscriptionRequest request)
    {
      var sdp = DanteFacade.Browsing.Sdp.GetAllValidSdpDescriptors().FirstOrDefault(s => s.Guid == request.Subscription.SdpGuid);
      if (sdp == null)
      {
        request.ProcessResponse(Result.NotFound);
        return;
      }
      SubmitRequest(request, device =>
      {
        dr_rxflow_config* config = null;
        uint result = dr_rxflow_config_new_aes67_multicast((dr_device*)device.ToPointer(), 0, 1, &config);
        if (result != 0) return result;
        dante_sdp_descriptor* descriptor = null;
        db_browse_sdp_get_descriptor((db_browse_sdp*)sdp.NodeId.ToPointer(), &descriptor);
        result = dr_rxflow_config_set_aes67_params_from_sap(config, descriptor);
        if (result == 0) result = dr_rxflow_config_add_aes67_channel(config, request.RxChannel.GetHandle(), request.Subscription.Slot);
        if (result == 0) result = dr_rxflow_config_commit(config, request.Id);
        else dr_rxflow_config_discard(config);
        return result;
      });
    }

    /// <summary>Traces the receive flows of the device, with the slot each channel sits in.</summary>
    protected unsafe void TraceRxFlows()
    {
      lock (m_dapiResourceIdLock)
      {
        if (m_dapiResourceId == IntPtr.Zero) return;
        dr_device* device = (dr_device*)m_dapiResourceId;
        ushort numFlows = dr_device_num_rxflows(device);
        TraceEvent(TraceEventType.Information, 0, string.Format("{0}: {1} rx flow(s)", DebugName, numFlows));
        for (ushort i = 0; i < numFlows; i++)
        {
          dr_handle* flow = null;
          ushort id = 0;
          if (dr_device_rxflow_at_index(device, i, &flow) == 0 && flow != null && dr_rxflow_get_id(flow, &id) == 0)
          {
            TraceEvent(TraceEventType.Information, 0, string.Format("{0}: rx flow {1}", DebugName, id));
          }
        }
      }
    }
  }
}

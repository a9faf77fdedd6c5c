using System;
using System.Diagnostics;
using msclr.interop;
using static NativeMethods;

namespace DanteFacade.Routing
{
  public abstract partial class Device
  {
    /// <summary>Opens the device of the given name in the devices collection, on the interfaces
    /// the device was made for. On success the device is registered under its resource id and its
    /// names, properties and state are read.</summary>
    /// <param name="name">The name of the device to open.</param>
    /// <param name="isInManagedDomain">Whether the device is resolved in a managed domain.</param>
    /// <returns>The native result of dr_device_open_with_config.</returns>
    private unsafe uint OpenRemote(string name, bool isInManagedDomain)
    {
      lock (m_dapiResourceIdLock)
      {
        m_openAttemptsCount++;
        dr_device* handle = null;
        uint result;
        using (marshal_context context = new marshal_context())
        {
          dr_device_open* config = dr_device_open_config_new(context.marshal_as(name));
          if (m_osInterfaceIndices != null)
          {
            for (uint i = 0; i < m_osInterfaceIndices.Length; i++)
            {
              dr_device_open_config_enable_interface_by_index(config, i, (uint)m_osInterfaceIndices[i]);
            }
          }
          result = dr_device_open_with_config(m_devices.GetDevicesHandle(), config, &handle);
          dr_device_open_config_free(config);
        }
        if (result != 0 || handle == null)
        {
          TraceEvent(TraceEventType.Verbose, 0,
            string.Format("OpenRemote '{0}': {1}.", name, AudioToString((Result)result)));
          return result;
        }
        m_dapiResourceId = new IntPtr(handle);
        Instances.Register(m_dapiResourceId, this);
        m_resolvedInManagedDomain = isInManagedDomain;
        m_names = new DeviceNameSet(m_dapiResourceId, name);
        m_txProperties = new DeviceTxProperties(m_dapiResourceId);
        m_rxProperties = new DeviceRxProperties(m_dapiResourceId);
        RefreshDeviceStateFromDapi();
        return result;
      }
    }

    /// <summary>Gets the native message for a result.</summary>
    /// <param name="result">The result.</param>
    /// <returns>The message aud_error_message gives for it.</returns>
    protected static unsafe string AudioToString(Result result)
    {
      return new string(aud_error_message((uint)result, null));
    }

    /// <summary>Closes the connection to the device.</summary>
    public void CloseConnection()
    {
      Close();
    }

    /// <summary>Reads the device's status flags: whether it is unlicensed or in lockdown.</summary>
    private unsafe void RefreshStatus()
    {
      lock (m_dapiResourceIdLock)
      {
        if (m_dapiResourceId == IntPtr.Zero)
        {
          return;
        }
        uint flags = 0;
        if (dr_device_get_status_flags((dr_device*)m_dapiResourceId, &flags) == 0)
        {
          m_unlicensed = (flags & DR_DEVICE_STATUS_FLAG_UNLICENSED) != 0;
          m_inLockdown = (flags & DR_DEVICE_STATUS_FLAG_LOCKDOWN) != 0;
        }
      }
    }

    /// <summary>Answers the request the native response is for, if it is still pending.</summary>
    /// <param name="requestId">The native request id.</param>
    /// <param name="result">The native result.</param>
    internal unsafe void HandleRequestResponse(void* requestId, uint result)
    {
      Request request;
      lock (m_requests)
      {
        request = m_requests.Take(requestId);
      }
      if (request == null)
      {
        return;
      }
      request.FreeResources();
      request.ProcessResponse(result);
      if (request is QueryCapabilitiesRequest queryCapabilitiesRequest)
      {
        HandleQueryCapabilitiesResult(queryCapabilitiesRequest);
      }
    }
  }
}

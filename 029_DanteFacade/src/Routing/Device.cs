using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using static NativeMethods;

namespace DanteFacade.Routing
{
  /// <summary>Represents an open routing device.</summary>
  public abstract partial class Device : IDisposable
  {
    // Class-level

    /// <summary>Change flag raised when the TX channels changed.</summary>
    private const int DR_DEVICE_CHANGE_FLAG_TXCHANNELS = 0x00001;
    /// <summary>Change flag raised when the RX channels changed.</summary>
    private const int DR_DEVICE_CHANGE_FLAG_RXCHANNELS = 0x00002;
    /// <summary>Change flag raised when the TX labels changed.</summary>
    private const int DR_DEVICE_CHANGE_FLAG_TXLABELS = 0x00004;
    /// <summary>Change flag raised when the TX flows changed.</summary>
    private const int DR_DEVICE_CHANGE_FLAG_TXFLOWS = 0x00008;
    /// <summary>Change flag raised when the RX flows changed.</summary>
    private const int DR_DEVICE_CHANGE_FLAG_RXFLOWS = 0x00010;
    /// <summary>Change flag raised when the properties changed.</summary>
    private const int DR_DEVICE_CHANGE_FLAG_PROPERTIES = 0x00020;
    /// <summary>Change flag raised when the name changed.</summary>
    private const int DR_DEVICE_CHANGE_FLAG_NAME = 0x00040;
    /// <summary>Change flag raised when the state changed.</summary>
    private const int DR_DEVICE_CHANGE_FLAG_STATE = 0x00080;
    /// <summary>Change flag raised when the staleness changed.</summary>
    private const int DR_DEVICE_CHANGE_FLAG_STALE = 0x00100;
    /// <summary>Change flag raised when the status changed.</summary>
    private const int DR_DEVICE_CHANGE_FLAG_STATUS = 0x00200;
    /// <summary>Change flag raised when the addresses changed.</summary>
    private const int DR_DEVICE_CHANGE_FLAG_ADDRESSES = 0x00400;
    /// <summary>Change flag raised when the RX flow error flags changed.</summary>
    private const int DR_DEVICE_CHANGE_FLAG_RXFLOW_ERROR_FLAGS = 0x00800;
    /// <summary>Change flag raised for early RX flow packets.</summary>
    private const int DR_DEVICE_CHANGE_FLAG_RXFLOW_EARLY = 0x01000;
    /// <summary>Change flag raised for late RX flow packets.</summary>
    private const int DR_DEVICE_CHANGE_FLAG_RXFLOW_LATE = 0x02000;
    /// <summary>Change flag raised for dropped RX flow packets.</summary>
    private const int DR_DEVICE_CHANGE_FLAG_RXFLOW_DROPPED = 0x04000;
    /// <summary>Change flag raised for out of order RX flow packets.</summary>
    private const int DR_DEVICE_CHANGE_FLAG_RXFLOW_OUT_OF_ORDER = 0x08000;
    /// <summary>Change flag raised when the RX flow max latency changed.</summary>
    private const int DR_DEVICE_CHANGE_FLAG_RXFLOW_LATENCY_MAX = 0x10000;

    /// <summary>The number of device components.</summary>
    private const int DeviceComponentCount = 6;

    /// <summary>The number of device change flags.</summary>
    private const int DeviceChangeFlagCount = 17;

    /// <summary>The trace source used for all device instances.</summary>
    private static TraceSource s_traceSource;

    /// <summary>Record the names corresponding to device change flags.</summary>
    private static Dictionary<int, string> s_changeFlagNames;

    /// <summary>The filter string indicating to always do verbose logging.</summary>
    private static string s_verboseTraceFilter;

    /// <summary>All open instances, indexed by resource ID.</summary>
    internal static Registry<Device>
      Instances;


    // Instance-level

    /// <summary>A time to mark if a device hasn't been queried for capabilities yet.</summary>
    internal static DateTime
      TimeNotSet = DateTime.MinValue;

    /// <summary>The Maximum allowable component index for update diagnostics.</summary>
    public uint
      MaxComponentIndex = 512;


    #region Instance Attributes

    /// <summary>The DAPI resource ID.  See <see cref="Device.DapiResourceId"/> for full details.</summary>
    private nint
      m_dapiResourceId = IntPtr.Zero;

    /// <summary>Lock for protection when using the resource ID.</summary>
    private object
      m_dapiResourceIdLock = new object();

    /// <summary>All device names.</summary>
    private DeviceNameSet
      m_names;

    /// <summary>The devices collection containing this device.</summary>
    private Devices
      m_devices;

    /// <summary>The operating system interface indices.</summary>
    private int[]
      m_osInterfaceIndices;

    /// <summary>Indicates if the device is resolved in managed domain.</summary>
    private bool
      m_resolvedInManagedDomain;

    /// <summary>Holds requests currently active for this device.</summary>
    private RequestCollection<Request>
      m_requests;

    /// <summary>Components and indices pending an update.</summary>
    private Dictionary<DeviceComponentId, uint[]>
      m_componentsToUpdate;

    /// <summary>How many times we attempted to open the device.</summary>
    private uint
      m_openAttemptsCount;

    /// <summary>Indicates if capabilities have been established for this device.</summary>
    private bool
      m_capabilitiesEstablished;

    /// <summary>Timestamp for when the device's capabilities were established.</summary>
    private DateTime
      m_capabilitiesEstablishedTime;

    /// <summary>This device's current state.</summary>
    private DeviceState
      m_state;

    /// <summary>This device's transmit capabilities.</summary>
    private DeviceTxProperties
      m_txProperties;

    /// <summary>This device's receive capabilities.</summary>
    private DeviceRxProperties
      m_rxProperties;

    /// <summary>Indicates if this device is unlicensed.</summary>
    private bool
      m_unlicensed;

    /// <summary>Indicates if this device is in lockdown.</summary>
    private bool
      m_inLockdown;

    /// <summary>Map SDP GUIDs to flow IDs for correlating SDP devices.</summary>
    private Dictionary<string, ushort>
      m_sdpFlowIdsBySdpGuid;

    /// <summary>Array of update component counts.</summary>
    private uint[]
      m_updateComponentCount;

    /// <summary>Count of updates maintained per index.</summary>
    private uint[,]
      m_updateComponentIndexCount;

    /// <summary>Count of updates that are still stale.</summary>
    private uint[]
      m_componentStillStaleCount;

    /// <summary>Count of stale components.</summary>
    private uint[]
      m_markComponentStaleCount;

    /// <summary>Count of stale marked components per index.</summary>
    private uint[,]
      m_markComponentIndexStaleCount;

    /// <summary>Count of updated components.</summary>
    private uint[]
      m_componentUpdatedCount;

    /// <summary>Count of raised change flags.</summary>
    private uint[]
      m_changeFlagCount;

    #endregion

    #region Construction / static

    /// <summary>Static constructor.</summary>
    static Device()
    {
      // The registry and the flag-name table are built once, before any device exists.
      // HandleChanged can format flags from the first notice.
      Instances = new Registry<Device>();
      s_changeFlagNames = new Dictionary<int, string>();
      s_changeFlagNames.Add(DR_DEVICE_CHANGE_FLAG_TXCHANNELS, "TX Channels");
      s_changeFlagNames.Add(DR_DEVICE_CHANGE_FLAG_RXCHANNELS, "RX Channels");
      s_changeFlagNames.Add(DR_DEVICE_CHANGE_FLAG_TXLABELS, "TX Labels");
      s_changeFlagNames.Add(DR_DEVICE_CHANGE_FLAG_TXFLOWS, "TX Flows");
      s_changeFlagNames.Add(DR_DEVICE_CHANGE_FLAG_RXFLOWS, "RX Flows");
      s_changeFlagNames.Add(DR_DEVICE_CHANGE_FLAG_PROPERTIES, "Properties");
      s_changeFlagNames.Add(DR_DEVICE_CHANGE_FLAG_NAME, "Name");
      s_changeFlagNames.Add(DR_DEVICE_CHANGE_FLAG_STATE, "State");
      s_changeFlagNames.Add(DR_DEVICE_CHANGE_FLAG_STALE, "Stale");
      s_changeFlagNames.Add(DR_DEVICE_CHANGE_FLAG_STATUS, "Status");
      s_changeFlagNames.Add(DR_DEVICE_CHANGE_FLAG_ADDRESSES, "Addresses");
      s_changeFlagNames.Add(DR_DEVICE_CHANGE_FLAG_RXFLOW_ERROR_FLAGS, "RX Flow Error Flags");
      s_changeFlagNames.Add(DR_DEVICE_CHANGE_FLAG_RXFLOW_EARLY, "RX Flow Early Packets");
      s_changeFlagNames.Add(DR_DEVICE_CHANGE_FLAG_RXFLOW_LATE, "RX Flow Late Packets");
      s_changeFlagNames.Add(DR_DEVICE_CHANGE_FLAG_RXFLOW_DROPPED, "RX Flow Dropped Packets");
      s_changeFlagNames.Add(DR_DEVICE_CHANGE_FLAG_RXFLOW_OUT_OF_ORDER, "RX Flow Out Of Order Packets");
      s_changeFlagNames.Add(DR_DEVICE_CHANGE_FLAG_RXFLOW_LATENCY_MAX, "RX Flow Max Latency");

      // The filter starts as an empty string until SetVerboseTraceFilter is called.
      s_verboseTraceFilter = "";
    }

    /// <summary>Gets a string representation of the given change flags.</summary>
    /// <param name="changeFlags">Flags to be converted to a string representation.</param>
    /// <returns>The string representation of the given change flags.</returns>
    private string ChangeFlagsToString(int changeFlags)
    {
      // The flags are listed in the order their names were added to s_changeFlagNames, separated
      // by ", ". For example, 0x41 gives "TX Channels, Name".
      StringBuilder stringBuilder = new StringBuilder();
      bool first = false;
      foreach (KeyValuePair<int, string> pair in s_changeFlagNames)
      {
        if ((pair.Key & changeFlags) != 0)
        {
          if (first)
          {
            stringBuilder.Append(", ");
          }
          else
          {
            first = true;
          }
          stringBuilder.Append(pair.Value);
        }
      }
      // If no known bit is set, including changeFlags of 0, the text is "none".
      if (first)
      {
        return stringBuilder.ToString();
      }
      return "none";
    }

    /// <summary>Gets all open devices in the router.</summary>
    /// <returns>All open devices in the router.</returns>
    public static IEnumerable<Device> GetAllOpenDevices()
    {
      return Instances.All;
    }

    /// <summary>Gets the device object corresponding to the given DAPI resource ID.</summary>
    /// <param name="dapiResourceId">The DAPI resource ID.</param>
    /// <returns>The device corresponding to the given DAPI resource ID.</returns>
    public static Device GetByHandle(nint dapiResourceId)
    {
      return Instances.Get(dapiResourceId);
    }

    /// <summary>Gets the resource Id for this device.</summary>
    /// <returns>The resource Id for this device.</returns>
    public nint GetResourceId()
    {
      return m_dapiResourceId;
    }

    /// <summary>Base device constructor.</summary>
    /// <param name="osInterfaceIndices">Operating system interface indices.</param>
    /// <param name="devices">The devices collection containing this device.</param>
    protected Device(int[] osInterfaceIndices, Devices devices)
    {
      m_devices = devices;
      m_osInterfaceIndices = osInterfaceIndices;
      m_requests = new RequestCollection<Request>();
      m_componentsToUpdate = new Dictionary<DeviceComponentId, uint[]>();
      m_openAttemptsCount = 0;
      m_state = DeviceState.Closed;
      m_capabilitiesEstablished = false;
      // TimeNotSet is DateTime.MinValue. It marks that no successful capabilities query has
      // happened yet.
      m_capabilitiesEstablishedTime = TimeNotSet;
      // Names start with a zero resource id and an empty name until the device is opened.
      // DebugName is usable from the start.
      m_names = new DeviceNameSet(IntPtr.Zero, string.Empty);
      // The properties stay null until they are set elsewhere. Close, RefreshProperties and the
      // latency handler dereference them.
      m_txProperties = null;
      m_rxProperties = null;
      m_unlicensed = false;
      m_inLockdown = false;
      m_sdpFlowIdsBySdpGuid = new Dictionary<string, ushort>();
      // Each of these arrays is indexed by component id as an integer. The counter and query
      // methods assume DeviceComponentId values stay below DeviceComponentCount.
      m_updateComponentCount = new uint[DeviceComponentCount];
      // Both per-index tables are sized from MaxComponentIndex when the object is constructed.
      // With the default of 512, each holds 6 × 512 = 3072 counters.
      m_updateComponentIndexCount = new uint[DeviceComponentCount, MaxComponentIndex];
      m_componentStillStaleCount = new uint[DeviceComponentCount];
      m_markComponentStaleCount = new uint[DeviceComponentCount];
      m_markComponentIndexStaleCount = new uint[DeviceComponentCount, MaxComponentIndex];
      m_componentUpdatedCount = new uint[DeviceComponentCount];
      // This array is indexed by DeviceChangeFlag as an integer. It is sized for the 17 flags in
      // s_changeFlagNames.
      m_changeFlagCount = new uint[DeviceChangeFlagCount];
    }

    /// <summary>Set the trace source to use for device instances.</summary>
    /// <param name="traceSource">The trace source to be used by all device instances.</param>
    protected static void SetTrace(TraceSource traceSource)
    {
      s_traceSource = traceSource;
    }

    // Disposal
    /// <summary>Releases all resources associated with the object.</summary>
    private void ReleaseResources()
    {
      // The lock is held while closing and clearing fields. Readers that take this lock see either
      // a fully open device or null references.
      lock (m_dapiResourceIdLock)
      {
        // Close the device is necessary.
        if (m_dapiResourceId != IntPtr.Zero)
        {
          this.Close();
        }

        // Null out references to help the garbage collector.
        m_names = null;
        m_txProperties = null;
        m_rxProperties = null;
        m_devices = null;
      }
    }

    /// <summary>Get a reference to this instance's tracing source.</summary>
    /// <returns>The device's trace source.</returns>
    internal static TraceSource GetTrace()
    {
      return s_traceSource;
    }

    #endregion

    #region Properties

    /// <summary>Gets if this device is open.</summary>
    /// <returns>True if the device is open.</returns>
    public bool IsOpen
    {
      get
      {
        return m_dapiResourceId != IntPtr.Zero;
      }
    }

    /// <summary>Gets the DAPI resource ID for this device.</summary>
    /// <returns>The DAPI resource ID for this device.</returns>
    public nint DapiResourceId
    {
      get
      {
        return m_dapiResourceId;
      }
    }

    /// <summary>Gets if the object is resolved in managed domain.</summary>
    /// <returns>True if the object is resolved in managed domain.</returns>
    public bool ResolvedInManagedDomain
    {
      get
      {
        return m_resolvedInManagedDomain;
      }
    }

    /// <summary>Gets how many times an open was attempted on this device.</summary>
    /// <returns>Gets how many times an open was attempted on this device.</returns>
    public uint OpenAttemptsCount
    {
      get
      {
        return m_openAttemptsCount;
      }
    }

    /// <summary>Gets if capabilities have been established for the device.</summary>
    /// <returns>True if capabilities have been established for the device.</returns>
    public bool CapabilitiesQueried
    {
      get
      {
        return m_capabilitiesEstablished;
      }
    }

    /// <summary>Gets the timestamp for when the device's capabilities were established.</summary>
    /// <returns>The timestamp for when the device's capabilities were established.</returns>
    public DateTime CapabilitiesEstablishedTime
    {
      get
      {
        return m_capabilitiesEstablishedTime;
      }
    }

    /// <summary>Gets device name.</summary>
    /// <returns>Device name.</returns>
    public DeviceNameSet Names
    {
      get
      {
        return m_names;
      }
    }

    /// <summary>Gets the number of RX channels this device has.
    /// Equivalent to dr_device_num_rxchannels.
    /// Requires that the device is active.</summary>
    /// <returns>The number of RX channels this device has.</returns>
    public ushort RxChannelCount
    {
      get
      {
        // The lock keeps Close from clearing the id between the checks and the native call.
        lock (m_dapiResourceIdLock)
        {
          if (m_dapiResourceId == IntPtr.Zero)
          {
            return 0;
          }
          // Outside Active, the count is reported as 0 without asking the library.
          if (m_state != DeviceState.Active)
          {
            return 0;
          }
          unsafe
          {
            IntPtr resourceId = m_dapiResourceId;
            // After the zero-id check above, the pointer cannot be null while the lock is held.
            // The throw is a guard only.
            dr_device* handle = (dr_device*)resourceId.ToPointer();
            if (handle == null)
            {
              throw new ObjectDisposedException("Routing device");
            }
            return dr_device_num_rxchannels(handle);
          }
        }
      }
    }

    /// <summary>Gets the number of TX channels this device has.
    /// Equivalent to dr_device_num_txchannels.
    /// Requires that the device is active.</summary>
    /// <returns>The number of TX channels this device has.</returns>
    public ushort TxChannelCount
    {
      get
      {
        lock (m_dapiResourceIdLock)
        {
          if (m_dapiResourceId == IntPtr.Zero)
          {
            return 0;
          }
          if (m_state != DeviceState.Active)
          {
            return 0;
          }
          unsafe
          {
            IntPtr resourceId = m_dapiResourceId;
            dr_device* handle = (dr_device*)resourceId.ToPointer();
            if (handle == null)
            {
              throw new ObjectDisposedException("Routing device");
            }
            return dr_device_num_txchannels(handle);
          }
        }
      }
    }

    /// <summary>Gets the properties that relate specifically to TX channels only.</summary>
    /// <returns>The properties that relate specifically to TX channels only.</returns>
    /// <see cref="RxProperties"/>
    public DeviceTxProperties TxProperties
    {
      get
      {
        return m_txProperties;
      }
    }

    /// <summary>Gets the properties that relate specifically to RX channels only.</summary>
    /// <returns>The properties that relate specifically to RX channels only.</returns>
    /// <see cref="TxProperties"/>
    public DeviceRxProperties RxProperties
    {
      get
      {
        return m_rxProperties;
      }
    }

    /// <summary>Gets if this device is unlicensed.</summary>
    /// <returns>True if the device is unlicensed.</returns>
    public bool Unlicensed
    {
      get
      {
        return m_unlicensed;
      }
    }

    /// <summary>Gets if the device is in lockdown.</summary>
    /// <returns>True if the device is in lockdown.</returns>
    public bool InLockdown
    {
      get
      {
        return m_inLockdown;
      }
    }

    /// <summary>Gets if this device supports network loopback.</summary>
    /// <returns>True if network loopback is supported.</returns>
    public bool SupportsLoopback
    {
      get
      {
        lock (m_dapiResourceIdLock)
        {
          if (m_dapiResourceId == IntPtr.Zero)
          {
            return false;
          }
          unsafe
          {
            IntPtr resourceId = m_dapiResourceId;
            dr_device* handle = (dr_device*)resourceId.ToPointer();
            if (handle == null)
            {
              throw new ObjectDisposedException("Routing device");
            }
            // The native call returns 1 for supported. Any other value is read as false.
            return dr_device_has_network_loopback(handle) == 1;
          }
        }
      }
    }

    /// <summary>Gets if this device has network loopback enabled.</summary>
    /// <returns>True if network loopback is enabled.</returns>
    public bool LoopbackIsEnabled
    {
      get
      {
        lock (m_dapiResourceIdLock)
        {
          if (m_dapiResourceId == IntPtr.Zero)
          {
            return false;
          }
          unsafe
          {
            IntPtr resourceId = m_dapiResourceId;
            dr_device* handle = (dr_device*)resourceId.ToPointer();
            if (handle == null)
            {
              throw new ObjectDisposedException("Routing device");
            }
            return dr_device_get_network_loopback(handle) == 1;
          }
        }
      }
    }

    /// <summary>Gets if this device supports RTP.</summary>
    /// <returns>True if RTP mode is supported.</returns>
    public bool SupportsRtp
    {
      get
      {
        lock (m_dapiResourceIdLock)
        {
          if (m_dapiResourceId == IntPtr.Zero)
          {
            return false;
          }
          unsafe
          {
            IntPtr resourceId = m_dapiResourceId;
            dr_device* handle = (dr_device*)resourceId.ToPointer();
            if (handle == null)
            {
              throw new ObjectDisposedException("Routing device");
            }
            return dr_device_is_rtp_supported(handle) == 1;
          }
        }
      }
    }

    /// <summary>Gets if this device has RTP enabled.</summary>
    /// <returns>True if RTP mode is enabled.</returns>
    public bool RtpIsEnabled
    {
      get
      {
        lock (m_dapiResourceIdLock)
        {
          if (m_dapiResourceId == IntPtr.Zero)
          {
            return false;
          }
          unsafe
          {
            IntPtr resourceId = m_dapiResourceId;
            dr_device* handle = (dr_device*)resourceId.ToPointer();
            if (handle == null)
            {
              throw new ObjectDisposedException("Routing device");
            }
            return dr_device_is_rtp_enabled(handle) == 1;
          }
        }
      }
    }

    /// <summary>Gets the name of the clock subdomain of this device.</summary>
    /// <returns>The name of the clock subdomain; null if the device is closed,
    /// empty if no name is set.</returns>
    public string ClockSubDomainName
    {
      get
      {
        lock (m_dapiResourceIdLock)
        {
          if (m_dapiResourceId == IntPtr.Zero)
          {
            return null;
          }
          unsafe
          {
            IntPtr resourceId = m_dapiResourceId;
            dr_device* handle = (dr_device*)resourceId.ToPointer();
            if (handle == null)
            {
              throw new ObjectDisposedException("Routing device");
            }
            // A closed device gives null, while an open device with no native name gives an empty
            // string. Callers can tell the two apart.
            sbyte* rawClockSubDomainName = dr_device_get_clock_subdomain_name(handle);
            if (rawClockSubDomainName == null)
            {
              return String.Empty;
            }
            return new string(rawClockSubDomainName);
          }
        }
      }
    }

    /// <summary>Gets flag indicating if new requests can be made of this device.</summary>
    /// <returns>True if the device is sufficiently open of synchronised to accept new requests;
    /// false otherwise.</returns>
    public bool CanCommunicate
    {
      get
      {
        // This is read without m_dapiResourceIdLock, so it can be momentarily stale relative to
        // Close.
        if (m_dapiResourceId == IntPtr.Zero)
        {
          return false;
        }
        // Active, Resolved and Untrusted accept requests. This set is mirrored in
        // HandleStateChanged.
        switch (m_state)
        {
        case DeviceState.Active:
        case DeviceState.Resolved:
        case DeviceState.Untrusted:
          return true;

        default:
          return false;
        }
      }
    }

    /// <summary>Gets the device's current state.</summary>
    /// <returns>The device's current state.</returns>
    public DeviceState State
    {
      get
      {
        return m_state;
      }
    }

    /// <summary>Gets the number of network interfaces that this device has.
    /// Requires that the device is active.</summary>
    /// <returns>The number of network interfaces that this device has.</returns>
    public ushort InterfaceCount
    {
      get
      {
        lock (m_dapiResourceIdLock)
        {
          if (m_dapiResourceId == IntPtr.Zero)
          {
            return 0;
          }
          if (m_state != DeviceState.Active)
          {
            return 0;
          }
          unsafe
          {
            IntPtr resourceId = m_dapiResourceId;
            dr_device* handle = (dr_device*)resourceId.ToPointer();
            if (handle == null)
            {
              throw new ObjectDisposedException("Routing device");
            }
            return dr_device_num_interfaces(handle);
          }
        }
      }
    }

    #endregion

    #region Methods

    /// <summary>Marks component as stale, and marks specified indices as stale.</summary>
    /// <param name="deviceComponentId">The component being marked as stale.</param>
    /// <param name="indicesToRefresh">The indices that are marked as stale.</param>
    /// <returns>True if the MarkComponentAsStale was successful, false otherwise.</returns>
    public bool MarkComponentAsStale(DeviceComponentId deviceComponentId, uint[] indicesToRefresh)
    {
      // Precondition: a QueryCapabilities request must have succeeded since the last open.
      // Otherwise nothing is marked and false is returned.
      if (!m_capabilitiesEstablished)
      {
        TraceEvent(TraceEventType.Warning, 0,
          string.Format("MarkComponentAsStale {0}: device's capabilities have not been queried.", DebugName));
        return false;
      }
      // The capabilities check above is made outside the lock. Close can clear it between the
      // check and this point, and the null-handle test below covers that case.
      lock (m_dapiResourceIdLock)
      {
        unsafe
        {
          IntPtr resourceId = m_dapiResourceId;
          dr_device* handle = (dr_device*)resourceId.ToPointer();
          if (handle == null)
          {
            TraceEvent(TraceEventType.Warning, 0,
              string.Format("MarkComponentAsStale {0}: device has been invalidated.", DebugName));
            return false;
          }
          switch (deviceComponentId)
          {
          case DeviceComponentId.TxChannels:
            for (int indicesIndex = 0; indicesIndex < indicesToRefresh.Length; indicesIndex++)
            {
              uint currentIndex = indicesToRefresh[indicesIndex];
              // Indices at or above MaxComponentIndex are not counted, but they are still passed
              // on to be marked stale.
              if (currentIndex < MaxComponentIndex)
              {
                m_markComponentIndexStaleCount[(int)DeviceComponentId.TxChannels, currentIndex]++;
              }
              // Channels are marked stale one index at a time through the derived class. The whole
              // component is not marked here.
              TxChannelMarkStale(currentIndex);
            }
            break;

          case DeviceComponentId.RxChannels:
            for (int indicesIndex = 0; indicesIndex < indicesToRefresh.Length; indicesIndex++)
            {
              uint currentIndex = indicesToRefresh[indicesIndex];
              if (currentIndex < MaxComponentIndex)
              {
                m_markComponentIndexStaleCount[(int)DeviceComponentId.RxChannels, currentIndex]++;
              }
              RxChannelMarkStale(currentIndex);
            }
            break;

          // Flows and labels have no per-index marking. The whole component is marked at once, and
          // indicesToRefresh is ignored for them.
          case DeviceComponentId.TxFlows:
          case DeviceComponentId.QosTxFlows:
          case DeviceComponentId.RxFlows:
          case DeviceComponentId.TxLabels:
            MarkEntireComponentAsStale(handle, deviceComponentId);
            break;

          // An unsupported component is traced as an error, but the method still returns true.
          default:
            TraceEvent(TraceEventType.Error, 0,
              string.Format("MarkComponentAsStale {0}: unexpected component {1}.", DebugName, deviceComponentId));
            break;
          }
        }
        return true;
      }
    }

    /// <summary>Gets the staleness state for the <paramref name="deviceComponentId"/>.</summary>
    /// <param name="deviceComponentId">The component we wish to get the staleness of.</param>
    /// <returns>True if the <paramref name="deviceComponentId"/> is stale, false otherwise.
    /// If there is no <see cref="m_dapiResourceId"/>, false is returned.</returns>
    public bool ComponentIsStale(DeviceComponentId deviceComponentId)
    {
      lock (m_dapiResourceIdLock)
      {
        unsafe
        {
          IntPtr resourceId = m_dapiResourceId;
          dr_device* handle = (dr_device*)resourceId.ToPointer();
          if (handle == null)
          {
            TraceEvent(TraceEventType.Warning, 0,
              string.Format("ComponentIsStale {0}: device has been invalidated.", DebugName));
            return false;
          }
          // A non-zero native result means stale. If the device is closed, the answer is false and
          // a warning is traced.
          return dr_device_is_component_stale(handle, (dr_device_component_t)deviceComponentId) != 0;
        }
      }
    }

    /// <summary>Provide a thread-safe on ramp to aggregate a set of device's
    /// <paramref name="deviceComponentId"/> updates into a
    /// single AggregateComponentIndexUpdateRequest.</summary>
    /// <param name="deviceComponentId">The component type to be added/updated to the 
    /// AggregateComponentIndexUpdateRequest.</param>
    /// <param name="indicesToRefresh">The indices to add/update to the component request.</param>
    public void AddComponentToUpdateBatch(DeviceComponentId deviceComponentId, uint[] indicesToRefresh)
    {
      TraceEvent(TraceEventType.Verbose, 0,
        string.Format("AddComponentToUpdateBatch {0}: Adding component {1} to update", DebugName, deviceComponentId));
      // The counters are updated before the lock is taken. They count calls and requested indices,
      // including duplicates, not the unique indices that are kept.
      ++m_updateComponentCount[(int)deviceComponentId];
      for (int i = 0; i < indicesToRefresh.Length; i++)
      {
        uint index = indicesToRefresh[i];
        // Indices at or above MaxComponentIndex are not counted here, but they are still queued
        // for the update.
        if (index < MaxComponentIndex)
        {
          ++m_updateComponentIndexCount[(int)deviceComponentId, index];
        }
      }
      lock (m_componentsToUpdate)
      {
        // The new indices are merged into the pending ones, skipping values already present. The
        // existing order is kept and new values are appended. For example, pending {1, 3} plus {3,
        // 5} gives {1, 3, 5}.
        if (m_componentsToUpdate.ContainsKey(deviceComponentId))
        {
          List<uint> indiciesList = new List<uint>(m_componentsToUpdate[deviceComponentId]);
          for (int indicesIndex = 0; indicesIndex < indicesToRefresh.Length; indicesIndex++)
          {
            uint i = indicesToRefresh[indicesIndex];
            if (!indiciesList.Contains(i))
            {
              indiciesList.Add(i);
            }
          }
          uint count = (uint)indiciesList.Count;
          indicesToRefresh = new uint[count];
          for (uint i = 0; i < count; i++)
          {
            indicesToRefresh[i] = indiciesList[(int) i];
          }
        }
        // For a component with nothing pending, the caller's array is stored as given. Duplicates
        // inside it are kept, and the caller must not reuse that array afterwards.
        m_componentsToUpdate[deviceComponentId] = indicesToRefresh;
      }
    }

    /// <summary>Gets the number of times that AddComponentToUpdateBatch was called
        /// with a particular deviceComponentId.</summary>
    /// <param name="componentId">The component we wish to query the update count of.</param>
    /// <returns>The number of times that <see cref="AddComponentToUpdateBatch(DeviceComponentId, uint[])"/>
        /// was called with the <paramref name="componentId"/>.</returns>
    public uint UpdateComponentCount(DeviceComponentId componentId)
    {
      return m_updateComponentCount[(int)componentId];
    }

    /// <summary>Gets the number of times that AddComponentToUpdateBatch was called
        /// with a particular deviceComponentId and index.</summary>
    /// <param name="componentId">The component we wish to query the update count of.</param>
    /// <param name="index">The component index we wish to query the update count of.</param>
    /// <returns>The number of times that <see cref="AddComponentToUpdateBatch(DeviceComponentId, uint[])"/>
        /// was called with the <paramref name="componentId"/> and <paramref name="index"/>.  If the index is not below
        /// <see cref="MaxComponentIndex"/> 0 is returned.</returns>
    public uint UpdateComponentIndexCount(DeviceComponentId componentId, uint index)
    {
      // Out-of-range indices return 0, because their calls were never counted.
      if (index >= MaxComponentIndex)
      {
        return 0;
      }
      return m_updateComponentIndexCount[(int)componentId, index];
    }

    /// <summary>Gets the number of times that that the device's
    /// <paramref name="componentId"/> is still stale when
    /// Device.MarkComponentAsStale is called.</summary>
    /// <param name="componentId">The component we wish to query the update count of.</param>
    /// <returns>The number of times that the device's
    /// <paramref name="componentId"/> is still stale when
    /// Device.MarkComponentAsStale is called.</returns>
    public uint ComponentStillStaleCount(DeviceComponentId componentId)
    {
      return m_componentStillStaleCount[(int)componentId];
    }

    /// <summary>Gets the number of times that that the device's
    /// <paramref name="componentId"/> is marked stale when
    /// Device.MarkComponentAsStale is called.</summary>
    /// <param name="componentId">The component we wish to query the update count of.</param>
    /// <returns>The number of times that the device's
    /// <paramref name="componentId"/> is marked stale when
    /// Device.MarkComponentAsStale is called.</returns>
    public uint MarkedComponentStaleCount(DeviceComponentId componentId)
    {
      return m_markComponentStaleCount[(int)componentId];
    }

    /// <summary>Gets the number of times that that the device's component
    /// <paramref name="index"/> is marked stale when
    /// Device.MarkComponentAsStale is called.</summary>
    /// <param name="componentId">The component we wish to query the update count of.</param>
    /// <param name="index">The component index we wish to query the update count of.</param>
    /// <returns>The number of times that the device's component
    /// <paramref name="index"/> is marked stale when
    /// Device.MarkComponentAsStale is called.  If the index is not below
    /// <see cref="MaxComponentIndex"/> 0 is returned.</returns>
    public uint MarkedComponentIndexStaleCount(DeviceComponentId componentId, uint index)
    {
      // Out-of-range indices return 0, because MarkComponentAsStale never counted them.
      if (index >= MaxComponentIndex)
      {
        return 0;
      }
      return m_markComponentIndexStaleCount[(int)componentId, index];
    }

    /// <summary>Gets the number of times that that the device's
    /// <paramref name="componentId"/> gets updated.</summary>
    /// <param name="componentId">The component we wish to query the update count of.</param>
    /// <returns>The number of times that the device's
    /// <paramref name="componentId"/> gets updated.</returns>
    public uint ComponentUpdatedCount(DeviceComponentId componentId)
    {
      return m_componentUpdatedCount[(int)componentId];
    }

    /// <summary>Gets the number of times a flag has been raised by DAPI
    /// and handled via a call to HandleChanged().</summary>
    /// <param name="flag">The DAPI change flag we wish to query the count of.</param>
    /// <returns>The number of times a flag has been raised by DAPI
    /// and handled via a call to HandleChanged().</returns>
    public uint ChangeFlagCount(DeviceChangeFlag flag)
    {
      return m_changeFlagCount[(int)flag];
    }

    /// <summary>Resets all the diagnostic counts for the update counts.</summary>
    public void ResetDiagnosticCounts()
    {
      // All the components
      for (uint componentId = 0; componentId < DeviceComponentCount; componentId++ )
      {
        // The per-component tables are cleared for every component and every index below
        // MaxComponentIndex.
        m_updateComponentCount[componentId] = 0;
        // Components' indices
        for(uint index = 0; index < MaxComponentIndex; index++)
        {
          m_updateComponentIndexCount[componentId, index] = 0;
        }
        m_componentStillStaleCount[componentId] = 0;
        m_markComponentStaleCount[componentId] = 0;
        // Components' mark stale indices
        for (uint index = 0; index < MaxComponentIndex; index++)
        {
          m_markComponentIndexStaleCount[componentId, index] = 0;
        }
        m_componentUpdatedCount[componentId] = 0;
        // Only the first DeviceComponentCount entries of the change flag counters are cleared
        // here. ResetChangeFlagDiagnosticCounts clears all 17.
        m_changeFlagCount[componentId] = 0;
      }
    }

    /// <summary>Resets all the diagnostic counts for the change flag counts.</summary>
    public void ResetChangeFlagDiagnosticCounts()
    {
      // All the components
      for (uint componentId = 0; componentId < DeviceChangeFlagCount; componentId++)
      {
        // This leaves the component counters untouched.
        m_changeFlagCount[componentId] = 0;
      }
    }

    /// <summary>Sets the verbose trace filter.</summary>
    /// <param name="filter">The filter string.</param>
    public static void SetVerboseTraceFilter(string filter)
    {
      s_verboseTraceFilter = filter;
    }

    /// <summary>Gets the verbose trace filter.</summary>
    /// <returns>The filter string.</returns>
    public static string GetVerboseTraceFilter()
    {
      return s_verboseTraceFilter;
    }

    #endregion

    #region Protected methods

    /// <summary>Refreshes the TX channels, as they might have changed.</summary>
    protected abstract void RefreshTxChannels();

    /// <summary>Refreshes the RX channels, as they might have changed.</summary>
    protected abstract void RefreshRxChannels();

    /// <summary>Refreshes the TX channel labels, as they might have changed.</summary>
    protected abstract void RefreshTxLabels();

    /// <summary>Marks the given TX channel stale.</summary>
    /// <param name="index">The index to mark stale.</param>
    protected abstract void TxChannelMarkStale(uint index);

    /// <summary>Marks the given RX channel stale.</summary>
    /// <param name="index">The index to mark stale.</param>
    protected abstract void RxChannelMarkStale(uint index);

    /// <summary>Invalidates the TX channels and RX channels, which will ensure their
    /// refreshing later.</summary>
    /// <seealso cref="RefreshTxChannels()"/>
    /// <seealso cref="RefreshRxChannels()"/>
    protected abstract void InvalidateAllChannels();

    /// <summary>Trace an event.</summary>
    /// <param name="level">The level of the event, e.g. <see cref="TraceEventType.Information"/>.</param>
    /// <param name="id">The event identifier.</param>
    /// <param name="message">The message for the event.</param>
    protected abstract void TraceEvent(Enum level, int id, string message);

    /// <summary>This is the opportunity to refresh the device's capabilities.</summary>
    protected abstract void QueryCapabilities();

    /// <summary>Update a stale component.</summary>
    /// <param name="deviceComponentId">The device component to update.</param>
    protected abstract void UpdateStaleComponent(DeviceComponentId deviceComponentId);

    /// <summary>Gets the current device name.</summary>
    /// <value>The current device name.</value>

    public string DebugName
    {
      get
      {
        // The field is copied once. A concurrent ReleaseResources that sets it to null cannot
        // cause a null dereference between the test and the use.
        var names = m_names;
        return names != null ? names.ProvisionalName : "invalid device";
      }
    }

    /// <summary>Gets a diagnostic string describing all requests
    /// currently in progress.</summary>
    /// <returns>The diagnostic string.</returns>
    public string GetRequestsDiagnosticString()
    {
      return m_requests.ToString();
    }

    /// <summary>Gets a string describing the number of pending requests.</summary>
    /// <value>A string describing the number of pending requests.</value>
    public string PendingRequestString
    {
      get
      {
        // m_requests.Count is read without the collection lock. The figure is only for
        // diagnostics.
        return "pending requests: " + m_requests.Count;
      }
    }

    /// <summary>Gets the error causing the error state.</summary>
    /// <value>The the error causing the error state
    /// as string.</value>
    public string ErrorCausingErrorStateAsString
    {
      get
      {
        lock (m_dapiResourceIdLock)
        {
          if (m_dapiResourceId == IntPtr.Zero)
          {
            // Outside the Error state, or when closed, the text for AUD_SUCCESS is returned
            // instead of a native error.
            return AudioToString(Result.Success);
          }
          if (m_state != DeviceState.Error)
          {
            return AudioToString(Result.Success);
          }
          unsafe
          {
            IntPtr resourceId = m_dapiResourceId;
            dr_device* handle = (dr_device*)resourceId.ToPointer();
            if (handle == null)
            {
              throw new ObjectDisposedException("Routing device");
            }
            return AudioToString((Result)dr_device_get_error_state_error(handle));
          }
        }
      }
    }

    /// <summary>Gets the action during error in string form,
    /// or the empty string if not set.</summary>
    /// <value>The the action during error as string.</value>
    public string ActionDuringErrorAsString
    {
      get
      {
        lock (m_dapiResourceIdLock)
        {
          if (m_dapiResourceId == IntPtr.Zero)
          {
            // Outside the Error state, or when closed, the result is an empty string rather than
            // null.
            return string.Empty;
          }
          if (m_state != DeviceState.Error)
          {
            return string.Empty;
          }
          unsafe
          {
            IntPtr resourceId = m_dapiResourceId;
            dr_device* handle = (dr_device*)resourceId.ToPointer();
            if (handle == null)
            {
              throw new ObjectDisposedException("Routing device");
            }
            unsafe 
            {
              // The native pointer can be null when no action was recorded. That case gives an
              // empty string.
              sbyte* characters = dr_device_get_error_state_action(handle);
              if (characters != null)
              {
                return new string(characters);
              }
              return string.Empty;
            }
          }
        }
      }
    }

    /// <summary>Gets the request lock object.</summary>
    /// <returns>The request locking object.</returns>
    internal object GetRequestLockObject()
    {
      // The request collection itself serves as the lock object. Code that locks it excludes
      // CancelRequest and DropAllRequests.
      return m_requests;
    }

    /// <summary>Handle the device's change flags raised by DAPI.</summary>
    /// <param name="changeFlags">The change flags that have been set by DAPI that we need to process.</param>
    internal void HandleChanged(uint changeFlags)
    {
      // Notices that arrive while the device is closed are dropped entirely. Neither the counters
      // nor any refresh are touched.
      if (m_dapiResourceId != IntPtr.Zero)
      {
        TraceEvent(TraceEventType.Verbose, 0,
          string.Format("HandleChanged {0}: {1}.", DebugName, ChangeFlagsToString((int)changeFlags)));
        // Each flag is tested on its own, so one notice carrying several bits runs several
        // handlers. The order is fixed: channels, labels, properties, name, state, status,
        // addresses, then the RX flow counters.
        if ((changeFlags & DR_DEVICE_CHANGE_FLAG_TXCHANNELS) != 0)
        {
          m_changeFlagCount[(int)DeviceChangeFlag.TxChannels]++;
          RefreshTxChannels();
        }
        if ((changeFlags & DR_DEVICE_CHANGE_FLAG_RXCHANNELS) != 0)
        {
          m_changeFlagCount[(int)DeviceChangeFlag.RxChannels]++;
          // This takes m_dapiResourceIdLock inside ComponentIsStale. If the handle is gone, it
          // returns false, so the refresh still runs.
          if (!ComponentIsStale(DeviceComponentId.RxChannels)) // Don't update channels in a stale device
          {
            RefreshRxChannels();
          }
        }
        if ((changeFlags & DR_DEVICE_CHANGE_FLAG_TXLABELS) != 0)
        {
          m_changeFlagCount[(int)DeviceChangeFlag.TxLabels]++;
          RefreshTxLabels();
        }
        // The TX flow, RX flow, stale, early, late, dropped and out-of-order flags are only
        // counted. No refresh follows them.
        if ((changeFlags & DR_DEVICE_CHANGE_FLAG_TXFLOWS) != 0)
        {
          m_changeFlagCount[(int)DeviceChangeFlag.TxFlows]++;
        }
        if ((changeFlags & DR_DEVICE_CHANGE_FLAG_RXFLOWS) != 0)
        {
          m_changeFlagCount[(int)DeviceChangeFlag.RxFlows]++;
        }
        if ((changeFlags & DR_DEVICE_CHANGE_FLAG_PROPERTIES) != 0)
        {
          m_changeFlagCount[(int)DeviceChangeFlag.Properties]++;
          RefreshProperties();
        }
        if ((changeFlags & DR_DEVICE_CHANGE_FLAG_NAME) != 0)
        {
          m_changeFlagCount[(int)DeviceChangeFlag.Name]++;
          TraceEvent(TraceEventType.Information, 0,
            string.Format("DR_DEVICE_CHANGE_FLAG_NAME {0}: {1}.", DebugName, ChangeFlagsToString((int)changeFlags)));
          m_names.Refresh();
        }
        if ((changeFlags & DR_DEVICE_CHANGE_FLAG_STATE) != 0)
        {
          m_changeFlagCount[(int)DeviceChangeFlag.State]++;
          // The state is refreshed after properties and name but before status and addresses.
          // Handlers for the later flags therefore already see the new state.
          RefreshDeviceStateFromDapi();
        }
        if ((changeFlags & DR_DEVICE_CHANGE_FLAG_STALE) != 0)
        {
          m_changeFlagCount[(int)DeviceChangeFlag.Stale]++;
        }
        if ((changeFlags & DR_DEVICE_CHANGE_FLAG_STATUS) != 0)
        {
          m_changeFlagCount[(int)DeviceChangeFlag.Status]++;
          RefreshStatus();
        }
        if ((changeFlags & DR_DEVICE_CHANGE_FLAG_ADDRESSES) != 0)
        {
          m_changeFlagCount[(int)DeviceChangeFlag.Addresses]++;
          // The connection endpoints have changed
          HandleConnectionEndpointsChanged();
        }
        // The operands here are written flag first. The test is the same bitwise AND as in the
        // checks above.
        if ((DR_DEVICE_CHANGE_FLAG_RXFLOW_ERROR_FLAGS & changeFlags) != 0)
        {
          m_changeFlagCount[(int)DeviceChangeFlag.RxFlowErrorFlags]++;
          TraceEvent(TraceEventType.Information, 0,
            string.Format("DR_DEVICE_CHANGE_FLAG_RXFLOW_ERROR_FLAGS {0}: {1}.", DebugName, ChangeFlagsToString((int)changeFlags)));
        }
        if ((DR_DEVICE_CHANGE_FLAG_RXFLOW_EARLY & changeFlags) != 0)
        {
          m_changeFlagCount[(int)DeviceChangeFlag.RxFlowEarly]++;
        }
        if ((DR_DEVICE_CHANGE_FLAG_RXFLOW_LATE & changeFlags) != 0)
        {
          m_changeFlagCount[(int)DeviceChangeFlag.RxFlowLate]++;
        }
        if ((DR_DEVICE_CHANGE_FLAG_RXFLOW_DROPPED & changeFlags) != 0)
        {
          m_changeFlagCount[(int)DeviceChangeFlag.RxFlowDropped]++;
        }
        if ((DR_DEVICE_CHANGE_FLAG_RXFLOW_OUT_OF_ORDER & changeFlags) != 0)
        {
          m_changeFlagCount[(int)DeviceChangeFlag.RxFlowOutOfOrder]++;
        }
        if ((DR_DEVICE_CHANGE_FLAG_RXFLOW_LATENCY_MAX & changeFlags) != 0)
        {
          m_changeFlagCount[(int)DeviceChangeFlag.RxFlowLatencyMax]++;
          // Only the receive properties are refreshed for a latency change. m_rxProperties is
          // dereferenced without a null check.
          m_rxProperties.Refresh();
        }
      }
    }

    /// <summary>Gets all requests currently active for this device.</summary>
    protected List<Request> AllRequests
    {
      get
      {
        // This returns whatever All provides, with no lock taken here.
        return m_requests.All;
      }
    }

    /// <summary>Handle device's state change.
    /// Queries the capabilities when resolved and updates
    /// stale components when active.</summary>
    /// <param name="oldState">The state we are going from.</param>
    /// <param name="newState">The state we are going to.</param>
    protected virtual void HandleStateChanged(DeviceState oldState, DeviceState newState)
    {
      // Register an event
      this.TraceEvent(TraceEventType.Verbose, 0,
        string.Format("'{0}': Device state is now {1}, (was {2}).", DebugName, newState, oldState));  

      // On change in the can communicate state, raise the change event
      bool oldCanCommunicateState = (oldState == DeviceState.Active
        || oldState == DeviceState.Resolved
        || oldState == DeviceState.Untrusted);
      // This set of states must stay the same as the one CanCommunicate accepts. Otherwise the
      // change notice and the property would disagree.
      bool newCanCommunicateState = (newState == DeviceState.Active
        || newState == DeviceState.Resolved
        || newState == DeviceState.Untrusted);
      // The handler runs only when moving across the boundary. For example, Resolved to Active
      // does not call it, but Active to Closed does.
      if (oldCanCommunicateState != newCanCommunicateState)
      {
        HandleCanCommunicateChanged();
      }

      switch (newState)
      {
      // Capabilities are queried on reaching Resolved, and stale components are refreshed on
      // reaching Active. All other states do nothing more.
      case DeviceState.Resolved:
        QueryCapabilities();
        break;

      case DeviceState.Active:
        UpdateStaleComponents();
        break;

      default:
        break;
      }
    }

    /// <summary>Signals the handler that the CanCommunicate flag has changed. Derived class
    /// must override if they need to do extra work before the state is changed.</summary>
    protected virtual void HandleCanCommunicateChanged()
    {

    }

    /// <summary>Signals the handler that the connection endpoints have changed. Derived class
    /// must override if they need to do extra work before the state is changed.</summary>
    protected virtual void HandleConnectionEndpointsChanged()
    {

    }

    /// <summary>Signals that a device is closing. Derived class must override if they need
    /// to do something with the DAPI resource id before the device is closed.</summary>
    /// <param name="resourceId">The DAPI device resource id.</param>
    protected virtual void HandleClosing(nint resourceId)
    {

    }

    /// <summary>Signals that a device was renamed.</summary>
    /// <param name="oldName">The device's previous name.</param>
    protected virtual void HandleRenamed(string oldName)
    {

    }

    /// <summary>Provides a copy of the pending component update list and
    /// clears out the original.  This method is thread-safe as we do want to
    /// keep collecting new components while in the original thread of this method.</summary>
    /// <returns>The copy of the component to update list.</returns>
    protected Dictionary<DeviceComponentId, uint[]> GetComponentsForUpdating()
    {
      lock (m_componentsToUpdate)
      {
        // A new dictionary is handed out and the shared one is cleared under the same lock.
        // AddComponentToUpdateBatch can then keep collecting into an empty batch while the copy is
        // processed.
        Dictionary<DeviceComponentId, uint[]> tmpDictionary = new Dictionary<DeviceComponentId, uint[]>();
        foreach (DeviceComponentId Id in m_componentsToUpdate.Keys)
        {
          // Only the dictionary is copied. The index arrays are the same instances that were
          // queued.
          tmpDictionary.Add(Id, m_componentsToUpdate[Id]);
        }

        m_componentsToUpdate.Clear();
        return tmpDictionary;
      }
    }

    /// <summary>Process an OpenRemote request.</summary>
    /// <param name="request">The OpenRemote request being processed.</param>
    protected void OpenRemote(OpenRemoteRequest request)
    {
      if (request == null)
      {
        TraceEvent(TraceEventType.Error, 0, "OpenRemote: null request");
      }
      else
      {
        // The open result code is passed to the request as a Result without any other handling.
        uint returnAudioValue = OpenRemote(request.Name, request.IsInManagedDomain);
        request.ProcessResponse((Result)returnAudioValue);
      }
    }

    /// <summary>Close device, to clean up before deletion.
    /// If already closed, does nothing.</summary>
    protected unsafe void Close()
    {
      if (m_dapiResourceId != IntPtr.Zero)
      {
        TraceEvent(TraceEventType.Verbose, 0, string.Format("Close {0}", DebugName));
        // This is called before the handle is closed and before m_dapiResourceId is cleared.
        // Derived code can still use the live resource id here. It runs outside
        // m_dapiResourceIdLock unless the caller already holds it.
        HandleClosing(m_dapiResourceId);

        // The monitor is re-entrant. Callers that already hold this lock, ReleaseResources and
        // ReopenRemote, can call Close without deadlocking.
        lock (m_dapiResourceIdLock)
        {
          // Abort all outstanding requests.
          DropAllRequests();
          // Requests are dropped before the state moves to Closed. Each request therefore gets its
          // cancel response while the handle is still valid for dr_device_cancel_request.
          SetDeviceState(DeviceState.Closed);
          // Clean up rx & tx caches 
          InvalidateAllChannels();
          // Invalidate other stuff
          m_names.Invalidate();
          // m_txProperties and m_rxProperties are dereferenced here without a null check. They
          // start out null in the constructor, so they must be set before a device that was opened
          // is closed.
          m_txProperties.Invalidate();
          m_rxProperties.Invalidate();
          // With capabilities reset, MarkComponentAsStale refuses work until a new
          // QueryCapabilities request succeeds.
          m_capabilitiesEstablished = false;
          m_capabilitiesEstablishedTime = TimeNotSet;
          // Remove and destroy
          IntPtr resourceId = m_dapiResourceId;
          dr_device* handle = (dr_device*)resourceId.ToPointer();
          // The native handle is closed first, then the registry entry is removed by the same id,
          // and only then is the id cleared. The id must still be non-zero when it is passed to
          // Deregister.
          dr_device_close(handle);
          Device.Instances.Deregister(m_dapiResourceId);
          // Once this is zero, IsOpen is false and HandleChanged ignores further change notices
          // for this device.
          m_dapiResourceId = IntPtr.Zero;
        }
      }
    }

    /// <summary>Process a ReopenRemote request.</summary>
    /// <param name="request">The ReopenRemote request being processed.</param>
    protected void ReopenRemote(ReopenRemoteRequest request)
    {
      if (request == null)
      {
        TraceEvent(TraceEventType.Error, 0, "ReopenRemote: null request");
      }
      else
      {
        TraceEvent(TraceEventType.Verbose, 0, string.Format("ReopenRemote {0}", DebugName));
        // The old name is read before Close, because Close invalidates m_names.
        string oldName = m_names.Name;
        lock (m_dapiResourceIdLock)
        {
          // The close and reopen happen under one lock hold. Other locked readers never see the
          // gap between them.
          if (m_dapiResourceId != IntPtr.Zero)
          {
            Close();
          }
          uint returnAudioValue = OpenRemote(request.Name, request.IsInManagedDomain);
          // A rename is signalled only when the open returned 0 and the requested name differs
          // from the previous one. The comparison is case-sensitive and ordinal.
          if (returnAudioValue == 0 && !request.Name.Equals(oldName))
          {
            HandleRenamed(oldName);
          }
          // The response is sent while m_dapiResourceIdLock is still held.
          request.ProcessResponse((Result)returnAudioValue);
        }
      }
    }

    /// <summary>Cancel the given request and remove it from the list of active requests.</summary>
    /// <param name="request">Request to cancel.</param>
    /// <param name="isTimeOut">Indicate that the cancel was issues because of a timeout.</param>
    protected unsafe void CancelRequest(Request request, [MarshalAs(UnmanagedType.U1)]bool isTimeOut)
    {
      TraceEvent(TraceEventType.Verbose, 0,
        string.Format("CancelRequest {0}: cancelling {1}.", DebugName, request));
      dr_device* handle;
      // The native cancel is attempted only when the handle exists and the library still reports
      // the request as active. A request that has already completed is just removed and answered
      // locally.
      lock (m_dapiResourceIdLock)
      {
        IntPtr resourceId = m_dapiResourceId;
        handle = (dr_device*)resourceId.ToPointer();
        if (handle != null)
        {
          if (dr_device_is_request_active(handle, request.Id) != 0)
          {
            uint returnAudioValue = dr_device_cancel_request(handle, request.Id);
            // A failed native cancel is only traced. The request is still removed and still
            // receives a CANCELLED or REQUEST_TIMEOUT response below.
            if (returnAudioValue != 0)
            {
              String errorString = AudioToString((Result)returnAudioValue);
              TraceEvent(TraceEventType.Error, 0,
                string.Format("CancelRequest {0}: failed to cancel active request {1}: {2}.", DebugName, request, errorString));
            }
          }
        }
      }
      // m_requests is locked separately from m_dapiResourceIdLock. When called from
      // DropAllRequests the collection was already cleared, so this Remove finds nothing.
      lock (m_requests)
      {
        m_requests.Remove(request);
      }
      // The response is delivered after both locks are released, except when the caller itself
      // holds m_dapiResourceIdLock, as Close does.
      request.ProcessResponse(isTimeOut ? Result.TimedOut : Result.Cancelled);
    }

    #endregion

    #region Private methods

    /// <summary>Marks an entire component as stale, unless it is already stale.</summary>
    /// <param name="handle">The native device handle.</param>
    /// <param name="deviceComponentId">The component to mark stale.</param>
    private unsafe void MarkEntireComponentAsStale(dr_device* handle, DeviceComponentId deviceComponentId)
    {
      // The native mark is skipped when the component is already stale. Repeated requests only
      // raise m_componentStillStaleCount, and m_markComponentStaleCount counts real transitions.
      if (dr_device_is_component_stale(handle, (dr_device_component_t)deviceComponentId) != 0)
      {
        TraceEvent(TraceEventType.Verbose, 0,
          string.Format("MarkEntireComponentAsStale {0}: {1} is still stale.", DebugName, deviceComponentId));
        m_componentStillStaleCount[(int)deviceComponentId]++;
      }
      else
      {
        TraceEvent(TraceEventType.Verbose, 0,
            string.Format("MarkEntireComponentAsStale {0}: marking {1} stale.", DebugName, deviceComponentId));
        m_markComponentStaleCount[(int)deviceComponentId]++;
        dr_device_mark_component_stale(handle, (dr_device_component_t)deviceComponentId);
      }
    }

    /// <summary>Refresh the device state member from DAPI.</summary>
    private unsafe void RefreshDeviceStateFromDapi()
    {
      lock (m_dapiResourceIdLock)
      {
        if (m_dapiResourceId == IntPtr.Zero)
        {
          // A state notice for a closed device is traced and otherwise ignored. The stored state
          // stays as it was.
          TraceEvent(TraceEventType.Error, 0, string.Format("'{0}': Cannot get device state when closed", DebugName));
        }
        else
        {
          IntPtr resourceId = m_dapiResourceId;
          dr_device* handle = (dr_device*)resourceId.ToPointer();
          if (handle == null)
          {
            throw new ObjectDisposedException("Routing device");
          }
          // The native state value is cast straight to DeviceState. The two enumerations must
          // share numeric values.
          SetDeviceState((DeviceState)dr_device_get_state(handle));
        }
      }
    }

    /// <summary>Convenience method to update the state member.</summary>
    /// <param name="deviceState">State of the device.</param>
    private void SetDeviceState(DeviceState deviceState)
    {
      // Only a real change is applied, so HandleStateChanged never sees the same old and new
      // state. For example, Active to Active is ignored.
      DeviceState oldState = m_state;
      if (oldState != deviceState)
      {
        // A closed device does not move to the deleting or error state.
        if (oldState != DeviceState.Closed
           || (deviceState != DeviceState.Deleting
              && deviceState != DeviceState.Error))
        {
          // m_state is stored before the trace and the handler run. This way CanCommunicate, State
          // and the error-string properties already show the new state inside HandleStateChanged.
          m_state = deviceState;
          if(deviceState == DeviceState.Error)
          {
            TraceEvent(TraceEventType.Verbose, 0, 
            string.Format("'{0}': SetDeviceState in Error state: {1}, during action \"{2}\"", DebugName, ErrorCausingErrorStateAsString, ActionDuringErrorAsString));           
          }
          else
          {
            TraceEvent(TraceEventType.Verbose, 0, string.Format("'{0}': SetDeviceState now {1}.", DebugName, deviceState));            
          }
          // This runs inside whatever lock the caller holds. From Close and
          // RefreshDeviceStateFromDapi that is m_dapiResourceIdLock, so QueryCapabilities and
          // UpdateStaleComponent run while that lock is held.
          HandleStateChanged(oldState, deviceState);
        }
      }
    }


    /// <summary>Put all outstanding requests into the cancelled state.</summary>
    private void DropAllRequests()
    {
      List<Request> currentRequests;
      // The requests are copied and cleared under the collection lock. They are cancelled outside
      // it, so CancelRequest can take the same lock again for each one.
      lock (m_requests)
      {
        currentRequests = m_requests.All;
        m_requests.Clear();
      }
      // Every request is answered with CANCELLED, never REQUEST_TIMEOUT.
      foreach (Request request in currentRequests)
      {
        CancelRequest(request, false);
      }
    }

    /// <summary>Updates every component of the device that is stale.</summary>
    private unsafe void UpdateStaleComponents()
    {
      TraceEvent(TraceEventType.Verbose, 0,
        string.Format("UpdateStaleComponents {0} ({1}).", DebugName, PendingRequestString));
      uint updatedCount = 0;
      lock (m_dapiResourceIdLock)
      {
        // The loop assumes DeviceComponentId values 0 to DeviceComponentCount - 1 map one-to-one
        // onto dr_device_component_t. It makes one update call per stale component.
        for (int index = 0; index < DeviceComponentCount; index++)
        {
          IntPtr resourceId = m_dapiResourceId;
          // The handle is used here without a null check. Callers reach this only on a move to
          // Active, which comes from a state read on an open handle.
          if (dr_device_is_component_stale((dr_device*)resourceId.ToPointer(), (dr_device_component_t)index) != 0)
          {
            this.UpdateStaleComponent((DeviceComponentId)index);
            updatedCount++;
          }
        }
      }
      TraceEvent(TraceEventType.Verbose, 0,
        string.Format("UpdateStaleComponents {0} caused {1} requests ({2}).", DebugName, updatedCount, PendingRequestString));
    }

    /// <summary>Refreshes the device's names and properties.</summary>
    private void RefreshProperties()
    {
      // Names are refreshed together with the properties, so a property change also updates
      // DebugName.
      m_names.Refresh();
      m_txProperties.Refresh();
      m_rxProperties.Refresh();
    }

    /// <summary>Performs any required extra operations if the response is from the
    /// QueryCapabilitiesRequest type.</summary>
    /// <param name="request">The response for the QueryCapabilitiesRequest.</param>
    private void HandleQueryCapabilitiesResult(QueryCapabilitiesRequest request)
    {
      // Failed queries leave both the flag and the timestamp as they were. The timestamp is local
      // time, not UTC.
      if (request.WasSuccessful)
      {
        this.m_capabilitiesEstablished = true;
        DateTime now = DateTime.Now;
        this.m_capabilitiesEstablishedTime = now;
      }
    }

    #endregion

    #region IDisposable Members

    /// <summary>Releases all resources associated with the object.
    /// Virtual so derived class can override it.  If a derived
    /// class overrides this method it must still call it e.g. immediately
    /// before returning in the overridden version.</summary>
    /// <param name="disposing">True to release the device's resources.</param>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
    {
      // Only the disposing path releases resources. There is no finalizer path in this class.
      if (disposing)
      {
        ReleaseResources();
      }
    }

    /// <summary>Releases all resources associated with the object.</summary>
    public void Dispose()
    {
      Dispose(true);
      // The finalizer is suppressed because all release work was done by Dispose(true).
      GC.SuppressFinalize(this);
    }

    #endregion
  }
}

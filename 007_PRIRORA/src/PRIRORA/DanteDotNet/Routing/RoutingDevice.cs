/*
 * Keeps one remote device connection open, alive and current on top of the base Device. Requests
 * to the remote are not made directly: public Request methods and timer ticks queue closures on
 * the shared Devices work queue under this device's resource id, and result callbacks queue failed
 * open, reopen and capability requests again after a backoff. State changes drive the timers.
 * Entering DETECTED arms a shared watchdog that reopens a device stuck there, and entering ACTIVE
 * validates every status handler and starts the keepalive ping and component refresh timers.
 * Online and offline reports reopen or close the connection, and subscription changes are gathered
 * in a locked batch flushed by a short one-shot timer or by a full batch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Timers;
using DanteDotNet;
using DanteFacade;
using DanteFacade.ConMon;
using DanteFacade.Routing;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using Device = DanteFacade.Routing.Device;


namespace PRIRORA.DanteDotNet.Routing
{
  public sealed class RoutingDevice : Device
  {
    /// <summary>
    /// Serializes every write to the shared TraceSource, because TraceEvent briefly changes the
    /// switch level that all instances read.
    /// </summary>
    private static readonly object LockObj;
    private static readonly SeverityTraceSource TraceSource;
    internal const string SamplingClockName = ".";

    /// <summary>
    /// A failed open, reopen or capability request is not retried until it is at least this old; it
    /// is also the base of the general request timeout.
    /// </summary>
    private const int kOPEN_REMOTE_INITIAL_BACKOFF = 5000; // ms

    /// <summary>
    /// Requests other than pings become eligible for cancellation in RefreshTimedOutRequests once
    /// older than this, 10000 ms.
    /// </summary>
    private const uint kREQUEST_TIMEOUT_GENERAL = kOPEN_REMOTE_INITIAL_BACKOFF * 2; // ms
    /// <summary>
    /// Pings are given a much shorter life, so a silent device is noticed within about a second of
    /// each keepalive.
    /// </summary>
    private const uint kREQUEST_TIMEOUT_PING = 1000; // ms


    private readonly Devices _devices;
    /// <summary>
    /// Moment the device entered DETECTED; the watchdog measures against it rather than against the
    /// shared timer's own ticks.
    /// </summary>
    private DateTime _deviceStateRefreshTimerStart;
    /// <summary>
    /// One static timer serves every instance; a device is subscribed to its Elapsed only from
    /// entering DETECTED until the watchdog has run once.
    /// </summary>
    private static readonly Timer DeviceStateRefreshTimer;
    /// <summary>
    /// Minimum time in DETECTED before the watchdog acts; it matches the shared timer's 3000 ms
    /// period, so action comes on the first or second tick after entry.
    /// </summary>
    private const int kDEVICE_STATE_REFRESH_TIME = 3 * 1000; // ms

    private readonly Timer _keepaliveTimer;
    private readonly Timer _componentUpdateTimer;

    /// <summary>
    /// One-shot timer that each SetSubscription call restarts, so a burst of changes is flushed
    /// together once calls stop arriving.
    /// </summary>
    private readonly Timer _subscriptionBatchTimer;
    private const int kSUBSCRIPTION_BATCH_TIMER_INTERVAL = 200; // ms

    private readonly SubscriptionBatch _subscriptionBatch;
    /// <summary>
    /// Per kind cap: the Dante and AES67 dictionaries are each flushed early when they reach this
    /// many entries.
    /// </summary>
    private const int kSUBSCRIPTION_BATCH_MAX = 128;

    /// <summary>
    /// Registry of constructed, not yet disposed instances; every access locks the list object
    /// itself.
    /// </summary>
    private static readonly List<RoutingDevice> OpenDevices;

    /// <summary>
    /// Every DeviceComponentId value, cached once so each component timer tick can request an
    /// update for all of them.
    /// </summary>
    private static readonly DeviceComponentId[] ComponentIds;

    /// <summary>
    /// Changed only through the HasValidChannels setter, which raises HasValidChannelsChanged on a
    /// real change.
    /// </summary>
    private bool _hasValidChannels;
    private readonly List<IDeviceStatusHandler> _deviceStatusHandlers;

    public event EventHandler<RoutingDeviceStateChangeEventArgs>? StateChanged;

    public event EventHandler? CanCommunicateChanged;

    public event EventHandler<RenameEventArgs>? NameChanged;


    public event EventHandler? HasValidChannelsChanged;

    /// <summary>
    /// Null until the first Online report; after that it tracks Online versus Offline and ignores
    /// Unknown.
    /// </summary>
    private bool? _onlineStatus;
    private readonly DeviceTxChannels _deviceTxChannels;
    private readonly DeviceRxChannels _deviceRxChannels;

    private readonly DeviceNetworkInterfacesHandler deviceNetworkInterfacesHandler;
    private readonly DeviceManufacturerVersionsHandler deviceManufacturerVersionsHandler;
    private readonly DeviceRoutingReadyHandler deviceRoutingReadyHandler;
    private readonly DeviceSampleRateHandler deviceSampleRateHandler;
    private readonly DeviceSwitchVlanConfigHandler deviceSwitchVlanConfigHandler;
    private readonly DeviceAudioInterfaceStatusHandler deviceAudioInterfaceStatusHandler;
    private readonly DeviceClockingStatusHandler deviceClockingStatusHandler;
    private readonly DeviceInterfaceStatsHandler deviceInterfaceStatsHandler;
    private readonly DeviceMasterStatusHandler deviceMasterStatusHandler;
    private readonly DeviceRxChannelRxErrorHandler deviceRxChannelRxErrorHandler;
    private readonly DeviceRxFlowErrorChangeHandler deviceRxFlowErrorChangeHandler;
    private readonly DeviceTopologyChangeHandler deviceTopologyChangeHandler;
    private readonly DeviceUnicastClockingStatusHandler deviceUnicastClockingStatusHandler;

    /// <summary>
    /// The shared watchdog timer is started here and keeps running for the life of the process;
    /// instances only attach and detach their handlers.
    /// </summary>
    static RoutingDevice()
    {
      LockObj = new object();
      TraceSource = new SeverityTraceSource(nameof(RoutingDevice), SourceLevels.Information);
      DeviceStateRefreshTimer = new Timer(3000); // each timer creates a thread, so  a single timer is shared
      OpenDevices = new List<RoutingDevice>();
      ComponentIds = Enum.GetValues(typeof(DeviceComponentId)).Cast<DeviceComponentId>().ToArray();

      DeviceStateRefreshTimer.Start();
      SetTrace(TraceSource);
    }

    /// <summary>
    /// Builds the channel collections, status handlers and timers, wires their events, and
    /// registers the instance in OpenDevices last; the keepalive and component timers stay disabled
    /// until HandleStateChanged sees ACTIVE.
    /// </summary>
    internal RoutingDevice(Devices devices)
      : base(DanteAPI.NetworkInterfaceIndices, devices)
    {
      _devices = devices;

      _deviceTxChannels = new DeviceTxChannels(GetTxChannels, TraceSource);
      _deviceRxChannels = new DeviceRxChannels(GetRxChannels, TraceSource);

      // Each handler is stored both in a typed field, for the typed properties, and in this list,
      // so ACTIVE validation and Dispose can go through them uniformly.
      _deviceStatusHandlers =
        new List<IDeviceStatusHandler>
        {
          (deviceNetworkInterfacesHandler = new DeviceNetworkInterfacesHandler(this, TraceSource)),
          (deviceManufacturerVersionsHandler = new DeviceManufacturerVersionsHandler(this, TraceSource)),
          (deviceRoutingReadyHandler = new DeviceRoutingReadyHandler(this, TraceSource)),
          (deviceSampleRateHandler = new DeviceSampleRateHandler(this, TraceSource)),
          (deviceSwitchVlanConfigHandler = new DeviceSwitchVlanConfigHandler(this, TraceSource)),
          (deviceAudioInterfaceStatusHandler = new DeviceAudioInterfaceStatusHandler(this, TraceSource)),
          (deviceClockingStatusHandler = new DeviceClockingStatusHandler(this, TraceSource)),
          (deviceInterfaceStatsHandler = new DeviceInterfaceStatsHandler(this, TraceSource)),
          (deviceMasterStatusHandler = new DeviceMasterStatusHandler(this, TraceSource)),
          (deviceRxChannelRxErrorHandler = new DeviceRxChannelRxErrorHandler(this, TraceSource)),
          (deviceRxFlowErrorChangeHandler = new DeviceRxFlowErrorChangeHandler(this, TraceSource)),
          (deviceTopologyChangeHandler = new DeviceTopologyChangeHandler(this, TraceSource)),
          (deviceUnicastClockingStatusHandler = new DeviceUnicastClockingStatusHandler(this, TraceSource))
        };

      // Either channel collection finishing or losing its channel fetch makes HasValidChannels
      // recompute.
      _deviceRxChannels.HasObtainedChannelsChanged += UpdateHasValidChannels;
      _deviceTxChannels.HasObtainedChannelsChanged += UpdateHasValidChannels;

      _subscriptionBatch = new SubscriptionBatch();

      // AutoReset false makes the timer fire once per quiet period instead of repeatedly.
      _subscriptionBatchTimer = new Timer
                                  {
                                    Interval = kSUBSCRIPTION_BATCH_TIMER_INTERVAL,
                                    Enabled = false,
                                    AutoReset = false
                                  };
      _subscriptionBatchTimer.Elapsed += SubscriptionBatchTimerElapsed;

      // The keepalive interval is jittered here and again on every tick, so many devices do not
      // ping in step.
      _keepaliveTimer = new Timer
                          {
                            Interval = KeepaliveIntervalWithJitter(),
                            Enabled = false,
                            AutoReset = true
                          };
      _keepaliveTimer.Elapsed += KeepaliveTimerElapsed;

      _componentUpdateTimer = new Timer
                                {
                                  Interval = ComponentUpdateIntervalWithJitter(),
                                  Enabled = false,
                                  AutoReset = true
                                };
      _componentUpdateTimer.Elapsed += ComponentUpdateTimerElapsed;


      // Locks the same object as GetAllRoutingDevices and Dispose, so additions never overlap a
      // snapshot or a removal.
      lock (OpenDevices)
      {
        OpenDevices.Add(this);
      }
    }

    private Devices Devices { get { return _devices; } }

    /// <summary>
    /// Filters the base class registry by type, unlike GetAllRoutingDevices, which reads this
    /// class's own OpenDevices list.
    /// </summary>
    public static IEnumerable<RoutingDevice> GetAllOpenRoutingDevices()
    {
      return GetAllOpenDevices().OfType<RoutingDevice>();
    }

    public static IEnumerable<RoutingDevice> GetAllRoutingDevices()
    {
      List<RoutingDevice> devices;
      lock (OpenDevices)
      {
        // Copying under the lock lets callers enumerate the result while devices are added or
        // disposed concurrently.
        devices = new List<RoutingDevice>(OpenDevices); // return a snapshot
      }
      return devices;
    }

    private List<IDeviceStatusHandler> DeviceStatusHandlers { get { return _deviceStatusHandlers; } }

    public bool? IsOnline
    {
      get
      {
        return this._onlineStatus;
      }

      private set
      {
        _onlineStatus = value;
      }
    }

    /// <summary>
    /// The provisional name is what the system reset message is built for in RequestSystemReset.
    /// </summary>
    internal string SamplingClockDeviceName { get { return Names.ProvisionalName; } }

    public void RequestOpenRemote(OpenRemoteRequest request)
    {
      TraceEvent(TraceEventType.Verbose, 0, "RequestOpenRemote " + request.Name);
      request.Callback += HandleOpenRemoteResultAsync; // any previous callback won't matter, no one else can be waiting on this request

      // OpenRemote runs later on the Devices queue; HandleOpenRemoteResultAsync then decides
      // whether to queue it again.
      _devices.EnqueueRequestWork(() => OpenRemote(request), GetResourceId(), true);
    }

    /// <summary>
    /// Nothing happens on success or while the request is still in progress; otherwise the request
    /// waits until it is at least 5000 ms old, is reset and queued again, with no retry limit. For
    /// example, a failure at Age 1200 waits 3800 ms first, while a failure at Age 7000 is
    /// resubmitted at once.
    /// </summary>
    private async void HandleOpenRemoteResultAsync(OpenRemoteRequest request)
    {
      if (!(request.WasSuccessful || request.Result == Result.InProgress))
      {
        if (request.Age < kOPEN_REMOTE_INITIAL_BACKOFF)
        {
          var msToWait = kOPEN_REMOTE_INITIAL_BACKOFF - (int)request.Age;
          await Task.Delay(msToWait).ConfigureAwait(false);
        }
        request.ResetForResubmission();
        _devices.EnqueueRequestWork(() => OpenRemote(request), GetResourceId(), true);
      }
    }

    /// <summary>
    /// Without a name the current provisional name is reopened; whether the host is in a managed
    /// domain is read once, when the request is built. CallerMemberName only feeds the trace line.
    /// </summary>
    private void ReopenRemote(string? initialName = null, [CallerMemberName] string callingMethod = "")
    {
      TraceEvent(TraceEventType.Verbose, 0, "RequestReopenRemote " + DebugName + " from " + callingMethod);
      if (initialName == null)
      {
        initialName = Names.ProvisionalName;
      }
      var request = new ReopenRemoteRequest(initialName, DanteAPI.DomainHandler.IsInManagedDomain());
      request.Callback += HandleReopenRemoteResultAsync;
      _devices.EnqueueRequestWork(() => ReopenRemote(request), GetResourceId(), true);
    }

    /// <summary>
    /// Same backoff and resubmission rule as HandleOpenRemoteResultAsync, applied to reopen
    /// requests.
    /// </summary>
    private async void HandleReopenRemoteResultAsync(ReopenRemoteRequest request)
    {
      if (!(request.WasSuccessful || request.Result == Result.InProgress))
      {
        if (request.Age < kOPEN_REMOTE_INITIAL_BACKOFF)
        {
          var msToWait = kOPEN_REMOTE_INITIAL_BACKOFF - (int)request.Age;
          await Task.Delay(msToWait).ConfigureAwait(false);
        }
        request.ResetForResubmission();
        _devices.EnqueueRequestWork(() => ReopenRemote(request), GetResourceId(), true);
      }
    }

    /// <summary>
    /// Close runs later on the queue; until then the device keeps its current state.
    /// </summary>
    private void RequestClose()
    {
      TraceEvent(TraceEventType.Verbose, 0, "RequestClose " + DebugName);
      _devices.EnqueueRequestWork(Close, GetResourceId(), true);
    }

    public void RequestSystemReset(SystemResetMode mode, [CallerMemberName] string callerName = "")
    {
      // The reset message is built and sent only when this queued work runs, not at the time of
      // the call.
      _devices.EnqueueRequestWork(() =>
                                  {
                                    TraceEvent(TraceEventType.Warning, 0,
                                                $"{DebugName} is requesting a system reset of the remote device with mode {mode} on behalf of {callerName}.");

                                    SendConMonControlMessage(() => new SystemResetControlMessageFactory().BuildControlMessage(SamplingClockDeviceName, mode),
                                                    nameof(RequestSystemReset));
                                  }, GetResourceId(), false);

      ReopenRemote(callingMethod: nameof(RequestSystemReset)); // an async request to reopen as will be lost anyway
    }

    /// <summary>
    /// No callback is attached, so a failed rename is not retried here; a successful one surfaces
    /// later through HandleRenamed.
    /// </summary>
    public void RequestRename(string newName)
    {
      TraceEvent(TraceEventType.Verbose, 0, "RequestRename " + DebugName + " -> " + newName);
      var request = new RenameRemoteRequest(newName, DanteAPI.DomainHandler.IsInManagedDomain());
      _devices.EnqueueRequestWork(() => RenameRemote(request), GetResourceId(), true);
    }

    public void RequestTraceRxFlows()
    {
      _devices.EnqueueRequestWork(TraceRxFlows, 0, false);
    }

    /// <summary>
    /// Stale connections are not repaired in place; the whole remote is reopened with its
    /// provisional name.
    /// </summary>
    internal void HandleNetworkConnectionsBecomeStale(PerNetworkResources<DeviceConnection> networkConnections)
    {
      PriroraAssert.Assert(networkConnections != null);
      TraceEvent(TraceEventType.Verbose, 0, $"Reopening connection to Dante device {DebugName} because connections are stale: {networkConnections.FullPerNetworkDescription()}.");
      ReopenRemote(callingMethod: nameof(HandleNetworkConnectionsBecomeStale));
    }

    /// <summary>
    /// The base class updates first, then StateChanged listeners are told, then per state actions
    /// run; the final two lines leave keepalive and component polling running only while ACTIVE.
    /// </summary>
    protected override void HandleStateChanged(DeviceState oldState, DeviceState newState)
    {
      TraceEvent(TraceEventType.Verbose, 0, $"Device {DebugName} state is now {newState}");
      base.HandleStateChanged(oldState, newState);
      OnStateChanged(new RoutingDeviceStateChangeEventArgs(oldState, newState));

      switch (newState)
      {
        case DeviceState.DETECTED:
          // The start time is recorded before subscribing so the first watchdog tick can never see
          // an old value.
          _deviceStateRefreshTimerStart = DateTime.Now;
          DeviceStateRefreshTimer.Elapsed += DeviceStateRefreshTimerElapsedHandler;
          break;

        case DeviceState.ACTIVE:
          // Each status handler revalidates whenever the device reaches ACTIVE, including after
          // every reopen.
          foreach (var handler in DeviceStatusHandlers)
          {
            handler.ValidateStatus();
          }
          break;

        case DeviceState.ERROR:
          // A device in ERROR is reopened only when it is known to be online; an offline device is
          // closed through ApplyNetworkStatus instead, and one with no report yet is left alone.
          if (IsOnline == true)
          {
            ReopenRemote(callingMethod: nameof(HandleStateChanged));
          }
          break;
      }

      _keepaliveTimer.Enabled = newState == DeviceState.ACTIVE;
      _componentUpdateTimer.Enabled = newState == DeviceState.ACTIVE;
    }

    /// <summary>
    /// Runs on a thread pool thread. The Enabled check drops a tick that arrives after the timer
    /// was switched off, and the ping result is later passed to the browser by OnPingReplyReceived.
    /// Exceptions are traced rather than thrown, so one bad tick does not go unseen.
    /// </summary>
    private void KeepaliveTimerElapsed(Object? source, ElapsedEventArgs e)
    {
      try
      {
        if (_keepaliveTimer.Enabled)
        {
          if (IsOnline == true && State == DeviceState.ACTIVE)
          {
            var pingRequest = new PingRequest { Callback = OnPingReplyReceived };
            _devices.EnqueueRequestWork(() => Ping(pingRequest), GetResourceId(), false);
          }
        }
        _keepaliveTimer.Interval = KeepaliveIntervalWithJitter();
      }
      catch (Exception ex)
      {
        TraceEvent(TraceEventType.Error, 0, $"{nameof(KeepaliveTimerElapsed)} failed with {ex}");
      }
    }

    /// <summary>
    /// NextDouble lies in [0, 1), so the jitter lies in [-0.25, 0.25) and the interval in [3750,
    /// 6250) ms. For example, 0.9 gives 0.2 and an interval of 6000 ms.
    /// </summary>
    private static double KeepaliveIntervalWithJitter()
    {
      const int kDEVICE_KEEPALIVE_INTERVAL = 5 * 1000; // ms

      var rand = new Random();
      const double kDEVICE_KEEPALIVE_JITTER_PC = 0.5;
      var jitter = (rand.NextDouble() - 0.5) * kDEVICE_KEEPALIVE_JITTER_PC;
      return kDEVICE_KEEPALIVE_INTERVAL + kDEVICE_KEEPALIVE_INTERVAL * jitter;
    }

    /// <summary>
    /// While online and ACTIVE, each tick queues stale marking for the components the base reports
    /// as due, then queues an update request for every component id; the interval is then jittered
    /// again.
    /// </summary>
    private void ComponentUpdateTimerElapsed(Object? source, ElapsedEventArgs e)
    {
      try
      {
        if (_componentUpdateTimer.Enabled)
        {
          if (IsOnline == true && State == DeviceState.ACTIVE)
          {
            foreach (var kvp in GetComponentsForUpdating())
            {
              // Each closure captures its own kvp, since a C# foreach variable is fresh on every
              // iteration.
              _devices.EnqueueRequestWork(() => MarkComponentAsStale(kvp.Key, kvp.Value), 0, false);
            }

            foreach (var componentId in ComponentIds)
            {
              UpdateStaleComponent(componentId);
            }
          }
        }
        _componentUpdateTimer.Interval = ComponentUpdateIntervalWithJitter();
      }
      catch (Exception ex)
      {
        TraceEvent(TraceEventType.Error, 0, $"{nameof(ComponentUpdateTimerElapsed)} failed with {ex}");
      }
    }

    /// <summary>
    /// Jitter lies in [-0.1, 0.1), so the interval falls in [1800, 2200) ms. For example,
    /// NextDouble 0.25 gives -0.05 and 1900 ms.
    /// </summary>
    private static double ComponentUpdateIntervalWithJitter()
    {
      const int kDEVICE_COMPONENT_UPDATE_INTERVAL = 2000;   // ms
      var rand = new Random();
      const double kDEVICE_COMPONENT_UPDATE_JITTER_PC = 0.2;
      var jitter = (rand.NextDouble() - 0.5) * kDEVICE_COMPONENT_UPDATE_JITTER_PC;
      return kDEVICE_COMPONENT_UPDATE_INTERVAL + kDEVICE_COMPONENT_UPDATE_INTERVAL * jitter;
    }

    /// <summary>
    /// Shared watchdog handler. Ticks before 3000 ms in DETECTED return early; the first later tick
    /// unsubscribes, whatever happens next. For example, entering DETECTED at t=0, a tick at 2500
    /// ms returns, and a tick at 5500 ms unsubscribes and reopens only if the device is still
    /// DETECTED and online.
    /// </summary>
    private void DeviceStateRefreshTimerElapsedHandler(Object? source, ElapsedEventArgs e)
    {
      try
      {
        TraceEvent(TraceEventType.Verbose, 0, $"{nameof(DeviceStateRefreshTimerElapsedHandler)}: DeviceState is currently {State} for {DebugName}");

        if ((DateTime.Now - _deviceStateRefreshTimerStart).TotalMilliseconds < kDEVICE_STATE_REFRESH_TIME)
        {
          return;
        }

        // Unsubscribing before the state check means a device that has already moved on stops
        // receiving shared ticks.
        DeviceStateRefreshTimer.Elapsed -= DeviceStateRefreshTimerElapsedHandler;

        // We have been in the DETECTED state for some time. Something has gone wrong.
        if (IsOnline == true && State == DeviceState.DETECTED)
        {
          TraceEvent(TraceEventType.Warning, 0, $"Reopening device {DebugName} as it didn't reach the Resolved DeviceState.");
          ReopenRemote(callingMethod: nameof(DeviceStateRefreshTimerElapsedHandler));
        }
      }
      catch (Exception ex)
      {
        TraceEvent(TraceEventType.Error, 0, $"{nameof(DeviceStateRefreshTimerElapsedHandler)} failed with {ex}");
      }
    }

    /// <summary>
    /// Returns false only when no ConMon client exists; true means the message was handed over for
    /// sending, not that it arrived, and failures are only traced from the callback. The payload is
    /// built immediately, on the caller's thread.
    /// </summary>
    internal bool SendConMonControlMessage(Func<TxMessage> payloadCallback, [CallerMemberName] string callerName = "")
    {
      PriroraAssert.Assert(payloadCallback != null);

      var result = DanteAPI.ConMonClient;
      if (result == null)
      {
        TraceEvent(TraceEventType.Warning, 0, $"{callerName}: no ConMon Client for comms ({this}).");
        return false;
      }
      var request = new TxMessageRequest(payloadCallback());
      request.Callback += delegate (TxMessageRequest txMessageRequest)
      {
        TraceEvent(TraceEventType.Verbose, 0, $"SendConMonControlMessage sending {this.DebugName}.{callerName} {txMessageRequest}");
        if (!txMessageRequest.WasSuccessful)
        {
          TraceEvent(TraceEventType.Verbose, 0, $"{this.DebugName}.{callerName} {txMessageRequest} failed with {txMessageRequest.ResultString}");
        }
      };
      result.RequestSendControlMessage(request, false);
      return true;
    }

    /// <summary>
    /// A browser node add or remove, carrying a name that differs from this device's provisional
    /// name while it still has one, reopens the remote under the browsed name. Other event types
    /// are ignored.
    /// </summary>
    internal void HandleBrowsingEvent(Browser.BrowserEventType p, DanteFacade.Browsing.Device d)
    {
      switch (p)
      {
        case Browser.BrowserEventType.NodeAdded:
          if (Names.HasProvisionalName && !d.Name.Equals(Names.ProvisionalName))
          {
            TraceEvent(TraceEventType.Information, 0, "Routing device \"" + DebugName + "\" has changed its name to \"" + d.Name + "\"");
            TraceEvent(TraceEventType.Verbose, 0, "All names: " + Names.ToFullString());
            ReopenRemote(d.Name);
          }
          break;

        case Browser.BrowserEventType.NodeRemoved:
          if (Names.HasProvisionalName && !d.Name.Equals(Names.ProvisionalName))
          {
            TraceEvent(TraceEventType.Information, 0, "Routing device \"" + DebugName + "\" has changed its name to \"" + d.Name + "\"");
            TraceEvent(TraceEventType.Verbose, 0, "All names: " + Names.ToFullString());
            ReopenRemote(d.Name);
          }
          break;
      }
    }

    /// <summary>
    /// Base handling first, then CanCommunicateChanged listeners.
    /// </summary>
    protected override void HandleCanCommunicateChanged()
    {
      base.HandleCanCommunicateChanged();
      OnCanCommunicateChanged();
    }

    /// <summary>
    /// Once the device is resolved outside a managed domain, the base IPEndPoints are used.
    /// Otherwise every network id gets IPAddress.None with port 0, and the result replaces the
    /// network interface handler's endpoints.
    /// </summary>
    protected override void HandleConnectionEndpointsChanged()
    {
      base.HandleConnectionEndpointsChanged();
      PerNetworkResources<IPEndPoint> endpoints;
      if (State >= DeviceState.RESOLVED && !ResolvedInManagedDomain)
      {
        // PARTIAL SUPPORT - Just this host managed. Remote is unmanaged, so come back to unmanaged IPs.
        endpoints = PerNetworkResources<IPEndPoint>.BuildFrom(IPEndPoints);
      }
      else
      {
        endpoints
          = new PerNetworkResources<IPEndPoint>(PerNetworkResources<IPEndPoint>.NetworkIds
            .Select(networkId => new
              {
                networkId,
                endpoint
                              = new IPEndPoint(IPAddress.None,
                                               0)
              })
            .Select(item => new KeyValuePair<NetworkId, IPEndPoint>(item.networkId, item.endpoint)));
      }
      NetworkInterfacesHandler.UpdateEndpoints(endpoints);
    }

    /// <summary>
    /// After the base closes, the resource id is passed to Devices to remove work still queued for
    /// it.
    /// </summary>
    protected override void HandleClosing(nint resourceId)
    {
      base.HandleClosing(resourceId);
      _devices.RemoveWorkForDevice(resourceId, DebugName);
    }

    /// <summary>
    /// NameChanged carries the old name and the provisional name as it stands after the base has
    /// updated Names.
    /// </summary>
    protected override void HandleRenamed(String oldName)
    {
      base.HandleRenamed(oldName);
      TraceEvent(TraceEventType.Verbose, 0, "HandleRenamed: names are " + Names.ToFullString());
      OnNameChanged(new RenameEventArgs(oldName, Names.ProvisionalName));
    }

    /// <summary>
    /// Transition table: while IsOnline is null, only Online changes it, to true, without
    /// reopening. Once known, Unknown is ignored and a repeat of the current value returns. true
    /// followed by Offline closes the connection, and false followed by Online reopens it.
    /// </summary>
    public void ApplyNetworkStatus(NodeNetworkStatus nodeStatus)
    {
      var nowOnline = (nodeStatus == NodeNetworkStatus.Online);
      TraceEvent(TraceEventType.Verbose, 0, $"{DebugName} received status {nodeStatus}");
      if (IsOnline == null)
      {
        if (nowOnline)
        {
          IsOnline = true;
        }
      }
      else if (nodeStatus != NodeNetworkStatus.Unknown)
      {
        if (IsOnline.Value == nowOnline)
        {
          return;
        }
        IsOnline = nowOnline;
        if (nowOnline)
        {
          HandleComeBackOnline();
        }
        else
        {
          GoneOffline();
        }
      }
    }

    private void HandleComeBackOnline()
    {
      TraceEvent(TraceEventType.Verbose, 0, DebugName + " has come back online");
      ReopenRemote(callingMethod: nameof(HandleComeBackOnline));
    }

    private void GoneOffline()
    {
      TraceEvent(TraceEventType.Verbose, 0, DebugName + " has gone offline");
      RequestClose();
    }

    public DeviceTxChannels DeviceTxChannels { get { return _deviceTxChannels; } }

    public DeviceRxChannels DeviceRxChannels { get { return _deviceRxChannels; } }

    /// <summary>
    /// The setter raises HasValidChannelsChanged only on an actual change, so repeated
    /// recomputation does not flood listeners.
    /// </summary>
    public bool HasValidChannels
    {
      get { return _hasValidChannels; }
      private set
      {
        if (_hasValidChannels == value)
        {
          return;
        }
        _hasValidChannels = value;
        OnHasValidChannelsChanged();
      }
    }

    /// <summary>
    /// True only when capabilities have been queried, the state is at least ACTIVE, and each
    /// direction has either no channels or obtained channels. For example, Rx count 0 and Tx count
    /// 8 not yet obtained gives false, turning true once Tx is obtained.
    /// </summary>
    private void UpdateHasValidChannels()
    {
      if (!CapabilitiesQueried)
      {
        HasValidChannels = false;
        return;
      }
      if (State < DeviceState.ACTIVE)
      {
        HasValidChannels = false;
        return;
      }

      HasValidChannels = (RxChannelCount == 0 || DeviceRxChannels.HasObtainedChannels)
                         && (TxChannelCount == 0 || DeviceTxChannels.HasObtainedChannels);
    }

    /// <summary>
    /// A read-only view over the live list; once Dispose clears that list, the view is empty.
    /// </summary>
    public IReadOnlyList<IDeviceStatusHandler> StatusHandlers { get { return this.DeviceStatusHandlers.AsReadOnly(); } }

    public DeviceNetworkInterfacesHandler NetworkInterfacesHandler { get { return this.deviceNetworkInterfacesHandler; } }

    public DeviceManufacturerVersionsHandler ManufacturerVersionsHandler { get { return this.deviceManufacturerVersionsHandler; } }

    public DeviceRoutingReadyHandler RoutingReadyHandler { get { return this.deviceRoutingReadyHandler; } }

    public DeviceSampleRateHandler SampleRateHandler { get { return this.deviceSampleRateHandler; } }

    public DeviceSwitchVlanConfigHandler SwitchVlanConfigHandler { get { return this.deviceSwitchVlanConfigHandler; } }

    public DeviceAudioInterfaceStatusHandler AudioInterfaceStatusHandler { get { return this.deviceAudioInterfaceStatusHandler; } }

    public DeviceClockingStatusHandler ClockingStatusHandler { get { return this.deviceClockingStatusHandler; } }

    public DeviceInterfaceStatsHandler InterfaceStatsHandler { get { return this.deviceInterfaceStatsHandler; } }

    public DeviceMasterStatusHandler MasterStatusHandler { get { return this.deviceMasterStatusHandler; } }

    public DeviceRxChannelRxErrorHandler RxChannelRxErrorHandler { get { return this.deviceRxChannelRxErrorHandler; } }

    public DeviceRxFlowErrorChangeHandler RxFlowErrorChangeHandler { get { return this.deviceRxFlowErrorChangeHandler; } }

    public DeviceTopologyChangeHandler TopologyChangeHandler { get { return this.deviceTopologyChangeHandler; } }

    public DeviceUnicastClockingStatusHandler UnicastClockingStatusHandler { get { return this.deviceUnicastClockingStatusHandler; } }

    /// <summary>
    /// These overrides only forward base class channel notifications to the matching Tx or Rx
    /// collection.
    /// </summary>
    protected override void RefreshTxChannels()
    {
      _deviceTxChannels.OnRefreshChannelsComplete();
    }

    protected override void RefreshTxLabels()
    {
      _deviceTxChannels.ReceiveChannel();
    }

    protected override void RefreshRxChannels()
    {
      _deviceRxChannels.OnRefreshChannelsComplete();
    }

    protected override void InvalidateAllChannels()
    {
      // The flag is cleared before either collection is reset, so listeners already see invalid
      // channels while the reset runs.
      HasValidChannels = false;
      _deviceTxChannels.OnDisconnect();
      _deviceRxChannels.OnDisconnect();
    }

    protected override void TxChannelMarkStale(uint index)
    {
      _deviceTxChannels.ReceiveChannel(index);
    }

    protected override void RxChannelMarkStale(uint index)
    {
      _deviceRxChannels.ReceiveChannel(index);
    }

    /// <summary>
    /// The query runs on the queue; on failure the callback reopens the whole remote rather than
    /// repeating the query.
    /// </summary>
    protected override void QueryCapabilities()
    {
      var request = new QueryCapabilitiesRequest { Callback = HandleQueryCapabilitiesResultAsync };
      _devices.EnqueueRequestWork(() => QueryCapabilities(request), GetResourceId(), false);
    }

    /// <summary>
    /// Uses the same 5000 ms age backoff as the open handlers, but recovers by reopening instead of
    /// calling ResetForResubmission.
    /// </summary>
    private async void HandleQueryCapabilitiesResultAsync(QueryCapabilitiesRequest request)
    {
      if (!(request.WasSuccessful || request.Result == Result.InProgress))
      {
        if (request.Age < kOPEN_REMOTE_INITIAL_BACKOFF)
        {
          var msToWait = kOPEN_REMOTE_INITIAL_BACKOFF - (int)request.Age;
          await Task.Delay(msToWait).ConfigureAwait(false);
        }
        ReopenRemote(callingMethod: $"{nameof(HandleQueryCapabilitiesResultAsync)}: {request}");
      }
    }

    /// <summary>
    /// Queues the base overload that takes a ValueRequest, so the actual update runs on the Devices
    /// queue.
    /// </summary>
    protected override void UpdateStaleComponent(DeviceComponentId componentId)
    {
      TraceEvent(TraceEventType.Verbose, 0, $"UpdateStaleComponent {DebugName}: {componentId}");

      _devices.EnqueueRequestWork(() => UpdateStaleComponent(new ValueRequest<DeviceComponentId>(componentId)), GetResourceId(), false);
    }

    public void RequestPing(PingRequest pingRequest)
    {
      _devices.EnqueueRequestWork(() => Ping(pingRequest), GetResourceId(), false);
    }

    public void Stats()
    {
      _devices.DisplayStats();
    }

    /// <summary>
    /// Queues submitRequestCallback(request) under this device's resource id. With withCallback,
    /// the request also gets a ReSubmissionCallback, which RefreshTimedOutRequests calls after
    /// cancelling a timed-out request so the same request is submitted again.
    /// </summary>
    internal void EnqueueRequestWork<T>(T request, Action<T> submitRequestCallback, bool withCallback = true)
      where T : Request
    {
      PriroraAssert.Assert(request != null, "request != null");
      PriroraAssert.Assert(submitRequestCallback != null, "submitRequestCallback != null");

      TraceEvent(TraceEventType.Verbose, 0, $"{nameof(EnqueueRequestWork)}: {request}");

      if (withCallback)
      {
        // use re-submission to re-queue the request if it is cancelled
        request.ReSubmissionCallback = () => _devices.ResubmitRequestWork(() => submitRequestCallback(request), 0);
      }

      _devices.EnqueueRequestWork(() => submitRequestCallback(request), GetResourceId(), false);
    }

    // Returns whether any requests are being cancelled, along with the number cancelled.
    internal bool RefreshTimedOutRequests(out uint cancelledCount)
    {
      // Pings time out after 1000 ms and everything else after 10000 ms. For example, a ping aged
      // 1500 ms or a rename aged 10500 ms is cancelled, while a general request aged 9000 ms is
      // kept. Cancellation is queued, but resubmission is called at once, so the new submission
      // may be queued before the cancel runs.
      var cancelling = false;
      cancelledCount = 0;
      foreach (var timedOutRequest in AllRequests.Where(r => r.Age > (r is PingRequest ? kREQUEST_TIMEOUT_PING : kREQUEST_TIMEOUT_GENERAL)))
      {
        cancelling = true;
        TraceEvent(TraceEventType.Verbose, 0, $"RefreshTimedOutRequests {DebugName}: cancelling {timedOutRequest}");
        _devices.EnqueueCancelWork(() => CancelRequest(timedOutRequest, true));
        cancelledCount++;

        var reSubmissionCallback = timedOutRequest.ReSubmissionCallback;

        if (reSubmissionCallback != null)
        {
          TraceEvent(TraceEventType.Verbose, 0, $"RefreshTimedOutRequests {DebugName}: re-submitting {timedOutRequest}");

          reSubmissionCallback();
        }
      }
      return cancelling;
    }

    /// <summary>
    /// The cached sample rate status is invalidated before reopening, so the reopened device
    /// reports its new rate afresh.
    /// </summary>
    internal void HandleSampleRateChanged(uint lastSampleRateKnown)
    {
      var deviceSampleRateHandler = this.SampleRateHandler;
      if (deviceSampleRateHandler == null)
      {
        return;
      }

      TraceEvent(TraceEventType.Information, 0, $"Reopening Dante RoutingDevice for \"{DebugName}\" because its sample rate has changed from {lastSampleRateKnown} to {deviceSampleRateHandler.LatestStatus.CurrentRate}.");
      deviceSampleRateHandler.InvalidateStatus();
      ReopenRemote(callingMethod: nameof(HandleSampleRateChanged));
    }

    /// <summary>
    /// Same pattern as HandleSampleRateChanged, applied to clocking status.
    /// </summary>
    internal void HandleClockingStatusChanged(ClockingStatus lastClockingResult)
    {
      var deviceClockingStatusHandler = this.ClockingStatusHandler;
      if (deviceClockingStatusHandler == null)
      {
        return;
      }

      TraceEvent(TraceEventType.Information, 0,
                  $"Reopening Dante RoutingDevice for \"{DebugName}\" because its clocking status has changed from {lastClockingResult} to {deviceClockingStatusHandler.LatestStatus.Description()}.");
      deviceClockingStatusHandler.InvalidateStatus();
      ReopenRemote(callingMethod: nameof(HandleClockingStatusChanged));
    }

    /// <summary>
    /// The raisers below use null-conditional invocation, so an event with no subscribers is
    /// skipped; handlers run on the thread that raised the change.
    /// </summary>
    private void OnStateChanged(RoutingDeviceStateChangeEventArgs routingDeviceStateChangeEventArgs)
    {
      StateChanged?.Invoke(this, routingDeviceStateChangeEventArgs);
    }

    private void OnCanCommunicateChanged()
    {
      CanCommunicateChanged?.Invoke(this, EventArgs.Empty);
    }

    private void OnNameChanged(RenameEventArgs renameEventArgs)
    {
      NameChanged?.Invoke(this, renameEventArgs);
    }

    private void OnHasValidChannelsChanged()
    {
      HasValidChannelsChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// A disposed or closed device prints a fixed marker instead of its names.
    /// </summary>
    public override string ToString()
    {
      return IsOpen ? Names.ToString() : "CLOSED DEVICE";
    }

    /// <summary>
    /// Flushes whatever accumulated during the quiet period; exceptions are traced because timer
    /// callbacks run on thread pool threads.
    /// </summary>
    private void SubscriptionBatchTimerElapsed(Object? source, ElapsedEventArgs e)
    {
      try
      {
        FlushBatchedSubscriptions();
      }
      catch (Exception ex)
      {
        TraceEvent(TraceEventType.Error, 0, $"{nameof(SubscriptionBatchTimerElapsed)} failed with {ex}");
      }
    }

    private void UpdateHasValidChannels(Object? sender, EventArgs e)
    {
      UpdateHasValidChannels();
    }

    /// <summary>
    /// Detaches every handler, including the one on the static watchdog timer, which would
    /// otherwise keep a delegate to this instance. It then clears events, disposes and clears
    /// status handlers, and unregisters the device. base.Dispose sits in finally, so it runs even
    /// if this cleanup throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          _deviceRxChannels.HasObtainedChannelsChanged -= UpdateHasValidChannels;
          _deviceTxChannels.HasObtainedChannelsChanged -= UpdateHasValidChannels;
          DeviceStateRefreshTimer.Elapsed -= DeviceStateRefreshTimerElapsedHandler;
          NameChanged = null;
          StateChanged = null;
          CanCommunicateChanged = null;
          HasValidChannelsChanged = null;

          DeviceStatusHandlers.DisposeAll();
          DeviceStatusHandlers.Clear();

          lock (OpenDevices)
          {
            OpenDevices.Remove(this);
          }
        }
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// A null channel is ignored. At 128 queued Dante entries the batch is flushed before adding,
    /// so the 129th call sends 128 and starts a new batch of one. Setting Interval on a running
    /// System.Timers.Timer restarts its count, so the flush happens 200 ms after the most recent
    /// call.
    /// </summary>
    public void SetSubscription(RxChannel rxChannel, DanteSubscription subscription)
    {
      TraceEvent(TraceEventType.Verbose, 0, $"{DebugName} : SetSubscription {rxChannel} <- {subscription}");
      if (rxChannel == null)
      {
        return; // no channel
      }

      // FlushBatchedSubscriptions locks the same object again; C# lock is reentrant on one thread,
      // so the nested lock does not block.
      lock (_subscriptionBatch)
      {
        if (_subscriptionBatch.DanteSubscriptions.Count >= kSUBSCRIPTION_BATCH_MAX)
        {
          FlushBatchedSubscriptions();
        }
        _subscriptionBatch.Add(rxChannel, subscription);
      }

      _subscriptionBatchTimer.Start();
      _subscriptionBatchTimer.Interval = kSUBSCRIPTION_BATCH_TIMER_INTERVAL;
    }

    /// <summary>
    /// AES67 counterpart of the Dante overload; its 128-entry cap is counted separately from Dante
    /// entries.
    /// </summary>
    public void SetSubscription(RxChannel rxChannel, Aes67Subscription aes67Subscription)
    {
      TraceEvent(TraceEventType.Verbose, 0, $"{DebugName} : SetSubscription {rxChannel} <- {aes67Subscription}");
      if (rxChannel == null)
      {
        return; // no channel
      }

      lock (_subscriptionBatch)
      {
        if (_subscriptionBatch.Aes67Subscriptions.Count >= kSUBSCRIPTION_BATCH_MAX)
        {
          FlushBatchedSubscriptions();
        }
        _subscriptionBatch.Add(rxChannel, aes67Subscription);
      }

      _subscriptionBatchTimer.Start();
      _subscriptionBatchTimer.Interval = kSUBSCRIPTION_BATCH_TIMER_INTERVAL;
    }
    /// <summary>
    /// Under the batch lock, Dante entries become one batch request and AES67 entries one request
    /// per channel. Both go through EnqueueRequestWork with resubmission on timeout, and a kind
    /// with no entries produces no request.
    /// </summary>
    private void FlushBatchedSubscriptions()
    {
      lock (_subscriptionBatch)
      {
        Dictionary<RxChannel, DanteSubscription> danteBatch = null;
        Dictionary<RxChannel, Aes67Subscription> aes67Batch = null;
        if (_subscriptionBatch.AnyDanteSubscriptions())
        {
          danteBatch = _subscriptionBatch.DanteSubscriptions;
          TraceEvent(TraceEventType.Verbose, 0, $"'{DebugName}' : {danteBatch.Count} Dante subscription(s) in batch");
        }
        if (_subscriptionBatch.AnyAes67Subscriptions())
        {
          aes67Batch = _subscriptionBatch.Aes67Subscriptions;
          TraceEvent(TraceEventType.Verbose, 0, $"'{DebugName}' : {aes67Batch.Count} AES67 subscription(s) in batch");
        }
        _subscriptionBatch.Clear();

        if (danteBatch != null)
        {
          var request = new BatchDanteSubscriptionRequest(danteBatch) { Callback = BatchDanteSubscriptionCallback };
          EnqueueRequestWork(request, BatchDanteSubscribe);
        }
        if (aes67Batch != null)
        {
          foreach (var kvp in aes67Batch)
          {
            var request = new Aes67SubscriptionRequest(kvp.Key, kvp.Value) { Callback = Aes67SubscriptionCallback };
            EnqueueRequestWork(request, AesSubscribe);
          }
        }
      }
    }

    /// <summary>
    /// Maps the base class's Enum level onto TraceEventType by casting.
    /// </summary>
    protected override void TraceEvent(Enum level, int id, string message)
    {
      TraceEvent((TraceEventType)level, id, message);
    }

    /// <summary>
    /// When the verbose filter is non-empty and DebugName contains it, the shared switch is raised
    /// to Verbose for this one message and then restored. Otherwise normal level filtering applies.
    /// For example, filter "Left" and DebugName "Stage-Left" print verbose lines even under an
    /// Information switch.
    /// </summary>
    private void TraceEvent(TraceEventType eventType, int id, string format)
    {
      var debugFilter = Device.GetVerboseTraceFilter();
      if (!String.IsNullOrEmpty(DebugName)
            && !String.IsNullOrEmpty(debugFilter)
         && DebugName.Contains(debugFilter))
      {
        lock (LockObj)
        {
          var oldLevel = TraceSource.Switch.Level;
          TraceSource.Switch.Level = SourceLevels.Verbose;
          TraceSource.TraceEvent(eventType, id, format);
          TraceSource.Switch.Level = oldLevel;
        }
      }
      else
      {
        lock (LockObj)
        {
          if (!TraceSource.Switch.ShouldTrace(eventType))
          {
            return;
          }
          TraceSource.TraceEvent(eventType, id, format);
        }
      }
    }

    /// <summary>
    /// Passes the ping outcome, success or failure, to the browser, which judges device
    /// reachability from it.
    /// </summary>
    private void OnPingReplyReceived(PingRequest request)
    {
      DanteAPI.Browser.ReportDevicePingResult(this, request.WasSuccessful);
    }

    /// <summary>
    /// Failed batch subscriptions are only traced here; any retry comes from timeout resubmission,
    /// not from this callback.
    /// </summary>
    private static void BatchDanteSubscriptionCallback(BatchDanteSubscriptionRequest request)
    {
      if (!request.WasSuccessful)
      {
        TraceSource.TraceEvent(TraceEventType.Error, "Failed to make batch Dante subscriptions: {0}", request);
      }
    }

    private static void Aes67SubscriptionCallback(Aes67SubscriptionRequest request)
    {
      if (!request.WasSuccessful)
      {
        TraceSource.TraceEvent(TraceEventType.Error, "Failed to make AES subscription: {0}", request);
      }
    }
  }
}

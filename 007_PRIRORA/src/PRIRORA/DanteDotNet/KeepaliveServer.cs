/*
 * Tracks whether Dante devices are reachable by subscribing to a ConMon keepalive channel per
 * device and translating each subscription's receive status into Online, Offline or Unknown. The
 * constructor hooks client disconnection and subscription-status events and turns on inbound
 * keepalive monitoring; StartMonitoringDevice and StopMonitoringDevice add and remove per-device
 * state. Status reports go through UpdateDeviceStatus, which holds back Offline for 15 seconds by
 * reporting Unknown and arming a one-shot timer. SetDeviceStatus then stores real changes and
 * raises DeviceStatusUpdated through the environment's update handler. One lock guards the device
 * dictionary and each device's timer and last status.
 */
using DanteFacade;
using DanteFacade.Browsing;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.Browsing;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Client = PRIRORA.DanteDotNet.ConMon.Client;
namespace PRIRORA.DanteDotNet {
    /// <summary>
    /// Bundles the trace source and the update handler that KeepaliveServer uses to log and to
    /// dispatch status notifications; both are asserted non-null.
    /// </summary>
    public class KeepaliveEnvironment {
        private readonly TraceSource traceSource;
        private readonly KeepaliveUpdateHandler updateHandler;
        public KeepaliveEnvironment(TraceSource traceSource, KeepaliveUpdateHandler updateHandler) {
            PriroraAssert.Assert(traceSource != null);
            PriroraAssert.Assert(updateHandler != null);
            this.traceSource = traceSource;
            this.updateHandler = updateHandler;
        }
        public TraceSource TraceSource {
            get {
                return traceSource;
            }
        }
        public KeepaliveUpdateHandler UpdateHandler {
            get {
                return updateHandler;
            }
        }
    }
    public sealed class KeepaliveServer : IDisposable {
        /// <summary>
        /// How long an Offline report must stand before it is published; until then the device is
        /// shown as Unknown.
        /// </summary>
        private const int DeferOfflineDelayMs = 15000;
        private Client conMonClient;
        private readonly KeepaliveEnvironment environment;
        private volatile bool disposed;
        private readonly object syncRoot = new object();
        /// <summary>
        /// Maps a device name to its last published status and pending offline timer; holds only
        /// devices whose keepalive subscription succeeded.
        /// </summary>
        private readonly Dictionary<string, DeviceState> devices = new Dictionary<string, DeviceState>();
        /// <summary>
        /// Starts true, so NoConnection maps to Offline until InformDanteNetworkConnectionAvailable
        /// says otherwise.
        /// </summary>
        private bool danteNetworkAvailable = true;
        internal KeepaliveServer(Client conMonClient, KeepaliveEnvironment environment) {
            PriroraAssert.Assert(conMonClient != null, "conMonClient != null");
            PriroraAssert.Assert(environment != null, "environment != null");
            this.conMonClient = conMonClient;
            this.environment = environment;
            this.conMonClient.Disconnected += ConMonClient_Disconnected;
            SubscribeToSubscriptionStatusChanges();
            RequestMonitoringMessages(true);
        }
        /// <summary>
        /// Returns a copy of the keys taken under the lock, so callers can iterate while other
        /// threads change the dictionary.
        /// </summary>
        public string[] DeviceNames {
            get {
                lock (syncRoot) {
                    return devices.Keys.ToArray();
                }
            }
        }
        private static SubscriptionRequest CreateSubscriptionRequest(string deviceName) {
            PriroraAssert.Assert(deviceName != null, "deviceName != null");
            return new SubscriptionRequest(ChannelType.KeepAlive, deviceName);
        }
        private static bool IsKeepaliveSubscription(ClientSubscription subscription) {
            PriroraAssert.Assert(subscription != null, "subscription != null");
            return subscription.Channel == ChannelType.KeepAlive;
        }
        /// <summary>
        /// Returns null when the device is not monitored or has no keepalive subscription;
        /// otherwise maps the subscription's current receive status, without the offline deferral
        /// that UpdateDeviceStatus applies.
        /// </summary>
        public DeviceNetworkStatus? GetDeviceNetworkStatus(string deviceName) {
            PriroraAssert.Assert(!string.IsNullOrEmpty(deviceName), "!string.IsNullOrEmpty(deviceName)");
            RxStatus? e = GetRxStatus(deviceName);
            return e == null ? null : ToNetworkStatus(e.Value);
        }
        private RxStatus? GetRxStatus(string deviceName) {
            return FindSubscription(deviceName)?.RxStatus;
        }
        /// <summary>
        /// Names not in the dictionary yield null even if ConMon holds a subscription for them;
        /// otherwise the first keepalive subscription whose device name matches exactly (ordinal,
        /// case-sensitive) is returned.
        /// </summary>
        private ClientSubscription FindSubscription(string deviceName) {
            PriroraAssert.Assert(!string.IsNullOrEmpty(deviceName), "!string.IsNullOrEmpty(deviceName)");
            if (!IsMonitoringDevice(deviceName)) {
                return null;
            }
            return conMonClient.DeviceChannelSubscriber.AllSubscriptions.Where(IsKeepaliveSubscription).FirstOrDefault(subscription => string.Equals(subscription.DeviceName, deviceName));
        }
        /// <summary>
        /// Only Unicast and Multicast count as Online. NoConnection means Offline only while a
        /// Dante network is available, otherwise Unknown. Every other listed status is Unknown, and
        /// an unlisted value throws.
        /// </summary>
        private DeviceNetworkStatus ToNetworkStatus(RxStatus rxStatus) {
            switch(rxStatus) {
                case RxStatus.None:
                case RxStatus.Unresolved:
                case RxStatus.Resolved:
                case RxStatus.CommsError:
                case RxStatus.InvalidReply:
                case RxStatus.InvalidChannel:
                case RxStatus.TxFail: {
                    return DeviceNetworkStatus.Unknown;
                }
                case RxStatus.NoConnection: {
                    return danteNetworkAvailable ? DeviceNetworkStatus.Offline : DeviceNetworkStatus.Unknown;
                }
                case RxStatus.Unicast:
                case RxStatus.Multicast: {
                    return DeviceNetworkStatus.Online;
                }
                default: {
                    throw new ArgumentOutOfRangeException("rxStatus");
                }
            }
        }
        private static Device GetDevice(string deviceName) {
            return deviceName.GetDevice();
        }
        private TraceSource TraceSource {
            get {
                return environment.TraceSource;
            }
        }
        /// <summary>
        /// Adds device state only after ConMon accepts the subscription, so a failed subscribe
        /// leaves nothing tracked; a name already tracked is refused with a warning. Tracing
        /// happens after the lock is released.
        /// </summary>
        public bool StartMonitoringDevice(string deviceName) {
            bool e = false;
            lock (syncRoot) {
                if (devices.ContainsKey(deviceName)) {
                    TraceSource.TraceEvent(TraceEventType.Warning, 0, "{0}: Monitoring of \"{1}\" has already been started.", "KeepaliveServer.StartMonitoringDevice", deviceName);
                    return false;
                } else if (conMonClient.DeviceChannelSubscriber.Subscribe(CreateSubscriptionRequest(deviceName))) {
                    e = true;
                    // The new state has no status yet, so the first SetDeviceStatus for this
                    // device always counts as a change.
                    devices.Add(deviceName, new DeviceState());
                }
            }
            if (e) {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, "{0}: Monitoring of \"{1}\" started.", "KeepaliveServer.StartMonitoringDevice", deviceName);
                return true;
            }
            TraceSource.TraceEvent(TraceEventType.Error, 0, "{0}: Monitoring of \"{1}\" not started; ConMon client failed to subscribe keepalive.", "KeepaliveServer.StartMonitoringDevice", deviceName);
            return false;
        }
        /// <summary>
        /// If ConMon refuses to unsubscribe, the device stays tracked and false is returned,
        /// keeping local state aligned with the subscription.
        /// </summary>
        public bool StopMonitoringDevice(string deviceName) {
            PriroraAssert.Assert(deviceName != null, "deviceName != null");
            bool e = false;
            lock (syncRoot) {
                if (!devices.ContainsKey(deviceName)) {
                    TraceSource.TraceEvent(TraceEventType.Warning, 0, "{0}: Monitoring of \"{1}\" was never started.", "KeepaliveServer.StopMonitoringDevice", deviceName);
                    return false;
                } else if (conMonClient.DeviceChannelSubscriber.Unsubscribe(CreateSubscriptionRequest(deviceName))) {
                    e = true;
                    // Disposes any pending offline timer before the state is dropped, so no
                    // Offline is published for a device that is no longer monitored.
                    CancelDeferredOffline(deviceName);
                    devices.Remove(deviceName);
                }
            }
            if (e) {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, "{0}: Monitoring of \"{1}\" stopped.", "KeepaliveServer.StopMonitoringDevice", deviceName);
                return true;
            }
            TraceSource.TraceEvent(TraceEventType.Error, 0, "{0}: Monitoring of \"{1}\" not stopped; ConMon client failed to unsubscribe keepalive.", "KeepaliveServer.StopMonitoringDevice", deviceName);
            return false;
        }
        public bool IsMonitoringDevice(string deviceName) {
            lock (syncRoot) {
                return devices.ContainsKey(deviceName);
            }
        }
        /// <summary>
        /// Re-evaluates only devices whose keepalive currently reports NoConnection, the one status
        /// whose mapping depends on this flag. Example: when the flag goes false, such a device
        /// maps to Unknown and its pending offline timer is cancelled; when it goes true, it maps
        /// to Offline and a fresh 15 s deferral starts. Passing the current value does nothing.
        /// </summary>
        public void InformDanteNetworkConnectionAvailable(bool available) {
            if (danteNetworkAvailable == available) {
                return;
            }
            danteNetworkAvailable = available;
            if (danteNetworkAvailable) {
                TraceSource.TraceInformation("Informed that a Dante connection is available");
            } else {
                TraceSource.TraceEvent(TraceEventType.Warning, 0, "Informed that a Dante connection is not available");
            }
            lock (syncRoot) {
                // ToList snapshots the matching names before any update runs; HasNoConnection
                // takes the lock again, which Monitor allows on the same thread.
                foreach (string deviceName in devices.Keys.Where(HasNoConnection).ToList()) {
                    UpdateDeviceStatus(deviceName, ToNetworkStatus(RxStatus.NoConnection), $"InformDanteNetworkConnectionAvailable({available})");
                }
            }
        }
        private void SubscribeToSubscriptionStatusChanges() {
            DeviceChannelSubscriber configuredChannelSubscriptions = conMonClient.DeviceChannelSubscriber;
            PriroraAssert.Assert(configuredChannelSubscriptions != null, "configuredChannelSubscriptions != null");
            configuredChannelSubscriptions.SubscriptionStatusChanged += OnSubscriptionStatusChanged;
        }
        /// <summary>
        /// Switches inbound keepalive monitoring messages on (constructor) or off (Dispose).
        /// </summary>
        private void RequestMonitoringMessages(bool enable) {
            conMonClient.ChannelRegistrar.RequestReceiveMonitoringMessages(new MonitoringMessageRequest(ChannelType.KeepAlive, ChannelDirection.Inbound, enable));
        }
        /// <summary>
        /// After the ConMon client disconnects, every tracked device is set to Unknown, which also
        /// cancels any pending offline timer.
        /// </summary>
        private void ConMonClient_Disconnected(object sender, EventArgs args) {
            lock (syncRoot) {
                if (devices.Count == 0) {
                    return;
                }
                foreach (string deviceName in DeviceNames) {
                    UpdateDeviceStatus(deviceName, DeviceNetworkStatus.Unknown, "ConMonClient_Disconnected");
                }
            }
        }
        /// <summary>
        /// Ignores non-keepalive subscriptions and those without a device name; the rest go through
        /// UpdateDeviceStatus so that Offline is deferred.
        /// </summary>
        private void OnSubscriptionStatusChanged(object sender, ClientSubscriptionEventArgs args) {
            ClientSubscription e = args.Subscription;
            if (!IsKeepaliveSubscription(e)) {
                return;
            }
            string w = e.DeviceName;
            if (w != null) {
                DeviceNetworkStatus x = ToNetworkStatus(e.RxStatus);
                UpdateDeviceStatus(w, x, $"SubscriptionStatusChanged({e.RxStatus} => {x})");
            }
        }
        /// <summary>
        /// Returns true only when a pending timer existed and was disposed; FlagDeviceOffline uses
        /// this to tell whether its deferral is still current.
        /// </summary>
        private bool CancelDeferredOffline(string deviceName) {
            lock (syncRoot) {
                DeviceState x;
                if (devices.TryGetValue(deviceName, out x) && x.DeferOfflineTimer != null) {
                    x.DeferOfflineTimer.Dispose();
                    x.DeferOfflineTimer = null;
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Offline starts a deferral if none is running and publishes Unknown now; any other status
        /// cancels a pending deferral and publishes directly. Example: NoConnection at 0 s shows
        /// Unknown; Unicast at 5 s shows Online and drops the timer; with no such report, Offline
        /// appears at 15 s.
        /// </summary>
        private void UpdateDeviceStatus(string deviceName, DeviceNetworkStatus status, string callerName) {
            lock (syncRoot) {
                if (status == DeviceNetworkStatus.Offline) {
                    string x = $"defer offline from {callerName}";
                    DeferOffline(deviceName, x);
                    SetDeviceStatus(deviceName, DeviceNetworkStatus.Unknown, x);
                } else {
                    CancelDeferredOffline(deviceName);
                    SetDeviceStatus(deviceName, status, callerName);
                }
            }
        }
        private void DeferOffline(string deviceName, string callerName) {
            lock (syncRoot) {
                DeviceState x;
                // A running timer is kept, not restarted, so repeated Offline reports do not
                // extend the 15 s window; untracked names get no timer.
                if (devices.TryGetValue(deviceName, out x) && x.DeferOfflineTimer == null) {
                    // One-shot: a period of Timeout.Infinite means the callback runs once, on a
                    // thread-pool thread.
                    x.DeferOfflineTimer = new Timer(FlagDeviceOffline, new FlagDeviceOfflineData(deviceName, callerName), DeferOfflineDelayMs, Timeout.Infinite);
                }
            }
        }
        /// <summary>
        /// Timer callback. Exceptions are caught and traced because an unhandled exception on a
        /// thread-pool thread ends the process.
        /// </summary>
        private void FlagDeviceOffline(object state) {
            try {
                lock (syncRoot) {
                    FlagDeviceOfflineData x = state as FlagDeviceOfflineData;
                    PriroraAssert.Assert(x != null, "flagDeviceOfflineData != null");
                    // If the deferral was cancelled after the timer fired but before this lock was
                    // taken, this returns false and Offline is not published.
                    if (CancelDeferredOffline(x.DeviceName)) {
                        SetDeviceStatus(x.DeviceName, DeviceNetworkStatus.Offline, $"FlagDeviceOffline from {x.CallerName}");
                    }
                }
            } catch (Exception e) {
                TraceSource.TraceEvent(TraceEventType.Error, 0, $"FlagDeviceOffline failed with {e}");
            }
        }
        /// <summary>
        /// The change check and the store happen under the lock; notification is handed to the
        /// update handler outside it. A name not in the dictionary has no stored status to compare,
        /// so its update is dispatched anyway.
        /// </summary>
        private void SetDeviceStatus(string deviceName, DeviceNetworkStatus status, string callerName) {
            lock (syncRoot) {
                DeviceState y;
                if (devices.TryGetValue(deviceName, out y)) {
                    var isUnchanged = y.NetworkStatus == status;
                    if (isUnchanged) {
                        return;
                    }
                    y.NetworkStatus = status;
                }
            }
            // For Offline, the device found by GetDevice is asked to reconfirm when it is a
            // NetworkNode, before the event is raised; the status becomes a NodeNetworkStatus by
            // numeric cast.
            environment.UpdateHandler.Invoke(() => {
                if (status == DeviceNetworkStatus.Offline) {
                    (GetDevice(deviceName) as NetworkNode)?.Reconfirm(false);
                }
                RaiseDeviceStatusUpdated(new DeviceStatusEventArgs(deviceName, (NodeNetworkStatus)status), callerName);
            });
        }
        public event EventHandler<DeviceStatusEventArgs> DeviceStatusUpdated;
        /// <summary>
        /// Traces the new status with the originating caller, then raises the event; having no
        /// subscribers is fine.
        /// </summary>
        private void RaiseDeviceStatusUpdated(DeviceStatusEventArgs args, string callerName) {
            TraceSource.TraceEvent(TraceEventType.Information, 0, $"Device \"{args.DeviceName}\" state is now {args.Status} from {callerName}");
            DeviceStatusUpdated?.Invoke(this, args);
        }
        public void Dispose() {
            Dispose(true);
        }
        /// <summary>
        /// Runs once. It clears event subscribers, turns off keepalive monitoring, disposes all
        /// pending timers, forgets all devices, and detaches from the client's Disconnected event
        /// before dropping the client reference.
        /// </summary>
        private void Dispose(bool disposing) {
            if (disposing && !disposed) {
                DeviceStatusUpdated = null;
                RequestMonitoringMessages(false);
                lock (syncRoot) {
                    foreach (string aa in DeviceNames) {
                        CancelDeferredOffline(aa);
                    }
                    devices.Clear();
                }
                var client = conMonClient;
                if (client != null) {
                    client.Disconnected -= ConMonClient_Disconnected;
                    conMonClient = null;
                }
                disposed = true;
            }
        }
        /// <summary>
        /// False for untracked devices and for devices without a keepalive subscription, since
        /// their status is null.
        /// </summary>
        private bool HasNoConnection(string deviceName) {
            RxStatus? e = GetRxStatus(deviceName);
            return e != null && e == RxStatus.NoConnection;
        }
        /// <summary>
        /// Per-device mutable state, read and written under syncRoot. NetworkStatus is null until
        /// first published; DeferOfflineTimer is non-null only while an Offline deferral is
        /// pending.
        /// </summary>
        private class DeviceState {
            private Timer deferOfflineTimer;
            private DeviceNetworkStatus? networkStatus;
            public Timer DeferOfflineTimer {
                get {
                    return deferOfflineTimer;
                } set {
                    deferOfflineTimer = value;
                }
            }
            public DeviceNetworkStatus? NetworkStatus {
                get {
                    return networkStatus;
                } set {
                    networkStatus = value;
                }
            }
        }
        /// <summary>
        /// Timer state naming the device to mark offline and the caller description used in the
        /// trace.
        /// </summary>
        private class FlagDeviceOfflineData {
            private readonly string deviceName;
            private readonly string callerName;
            public FlagDeviceOfflineData(string deviceName, string callerName) {
                this.deviceName = deviceName;
                this.callerName = callerName;
            }
            public string DeviceName {
                get {
                    return deviceName;
                }
            }
            public string CallerName {
                get {
                    return callerName;
                }
            }
        }
    }
}

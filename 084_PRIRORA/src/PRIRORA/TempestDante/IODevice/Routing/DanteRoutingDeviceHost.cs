using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DanteFacade.ConMon;
using DanteFacade.Routing;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using TempestDante.IODevice;
using Device = PRIRORA.DanteDotNet.Routing.RoutingDevice;

namespace PRIRORA.TempestDante.IODevice.Routing
{
    /// <summary>
    /// Helper class that will link a DanteDevice with a Dante DeviceInformation and track the changes to the Dante DeviceInformation.
    /// When the DanteDeviceInformation is ready for audio routing this class will setup the Routing Channel assignments
    /// </summary>
    public sealed class DanteRoutingDeviceHost : IHasRoutingDevice, IDisposable
    {
        /// <summary>
        /// One lock shared by every host in the process, so channel updates from all devices are
        /// queued onto a single chain and never run at the same time.
        /// </summary>
        private static readonly object globalLockObject = new object();
        /// <summary>
        /// Tracking the tasks that attempts to change the network because we need to dispose of a lock.
        /// </summary>
        /// <remarks>
        /// The task and the lock are only used when the routing channel assignments is changed because each call is made up of multiple calls
        /// to Dante Redge and we will get frequent calls.
        /// </remarks>
        private static Task networkChangeTask;

        /// <summary>
        /// Static, so one trace source serves all hosts.
        /// </summary>
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource(
            "TempestDante.IODevice.Routing.DanteRoutingDeviceHost",
            System.Diagnostics.SourceLevels.Information);

        private Device deviceInformation;
        private bool readyForAudioRouting;
        private DanteDeviceDriver danteDeviceDriver;
        
        #region Events
        
        /// <summary>
        /// Event fired when the network changes.
        /// </summary>
        public event EventHandler RoutingDeviceChanged;

        /// <summary>
        /// Event fired when the DeviceInformation is ready for Audio Routing.
        /// When the device information are first received from Dante it might not be ready to accept
        /// assignments of routing channels to channel drivers.
        /// </summary>
        public event EventHandler ReadyForAudioRouting;
        
        /// <summary>
        /// Event fired when the routing channel assignments change.
        /// </summary>
        public event EventHandler<ChannelDriversEventArgs> RoutingChannelAssignmentsChanged;

        #endregion

        /// <summary>
        /// Only the driver's own construction code creates a host; the driver must not be null.
        /// </summary>
        internal DanteRoutingDeviceHost(DanteDeviceDriver danteDeviceDriver)
        {
            PriroraAssert.Assert(danteDeviceDriver != null);
            this.DeviceDriver = danteDeviceDriver;
        }

        /// <summary>
        /// Gets the driver for the device this DanteRoutingDeviceHost is hosting.
        /// </summary>
        public DanteDeviceDriver DeviceDriver
        {
            get => this.danteDeviceDriver;
            private set => this.danteDeviceDriver = value;
        }

        /// <summary>
        /// Gets or sets the RoutingDevice associated with the DanteDevice.
        /// </summary>
        public DanteDotNet.Routing.RoutingDevice RoutingDevice
        {
            get => this.deviceInformation;
            set
            {
                // Assigning the same device again neither re-subscribes nor raises
                // RoutingDeviceChanged.
                if (this.deviceInformation == value)
                {
                    return;
                }

                // Detaching first clears the old device's channel assignments and handlers, so two
                // devices never feed one driver.
                this.UnregisterRoutingDevice();
                this.deviceInformation = value;

                if (this.deviceInformation != null)
                {
                    this.deviceInformation.CanCommunicateChanged += this.RoutingDevice_CanCommunicateChanged;
                    this.deviceInformation.NetworkInterfacesHandler.StatusChanged += this.RoutingDevice_NetworkInterfacesChanged;
                    this.deviceInformation.NameChanged += this.RoutingDevice_NameChanged;
                    this.deviceInformation.HasValidChannelsChanged += this.RoutingDevice_HasValidChannelsChanged;
                    this.deviceInformation.SampleRateHandler.StatusChanged += this.RoutingDevice_SampleRateChanged;
                }

                // Runs after attaching or detaching, so listeners hear of a null device too;
                // channel setup is skipped when the device is null.
                this.UpdateNetwork();
            }
        }

        /// <summary>
        /// The old channel assignments are removed before the handlers are dropped, and the field
        /// is cleared last, because RemoveAudioRouting still reads the driver while it runs.
        /// </summary>
        private void UnregisterRoutingDevice()
        {
            if (this.deviceInformation == null)
            {
                return;
            }

            // Blocks until the queued removal has finished.
            this.DisposeAudioRouting();
            this.IsReadyForAudioRouting = false;
            this.deviceInformation.CanCommunicateChanged -= this.RoutingDevice_CanCommunicateChanged;
            this.deviceInformation.NetworkInterfacesHandler.StatusChanged -= this.RoutingDevice_NetworkInterfacesChanged;
            this.deviceInformation.NameChanged -= this.RoutingDevice_NameChanged;
            this.deviceInformation.HasValidChannelsChanged -= this.RoutingDevice_HasValidChannelsChanged;
            this.deviceInformation.SampleRateHandler.StatusChanged -= this.RoutingDevice_SampleRateChanged;
            this.deviceInformation = null;
        }

        /// <summary>
        /// Wrapper to deal with the lifetime of the DeviceInformation.
        /// </summary>
        public void SafeAccessRoutingDevice(Action<Device> accessor)
        {
            PriroraAssert.Assert(accessor != null);
            // The field is read once into a local, so a setter running on another thread can't
            // null it between the check and the call.
            Device safeDeviceInformation = this.deviceInformation;
            if (safeDeviceInformation == null)
            {
                return;
            }

            accessor.Invoke(safeDeviceInformation);
        }

        /// <summary>
        /// Wrapper to deal with the lifetime of the DeviceInformation.
        /// </summary>
        public TResult SafeAccessRoutingDevice<TResult>(Func<Device, TResult> accessor, TResult defaultResult = default)
        {
            PriroraAssert.Assert(accessor != null);
            // Same single read as the Action overload; defaultResult is returned when no device is
            // attached.
            var safeDeviceInformation = this.deviceInformation;
            if (safeDeviceInformation == null)
            {
                return defaultResult;
            }

            return accessor(safeDeviceInformation);
        }

        /// <summary>
        /// Gets the sample rate of the remote device, or null when it is not available.
        /// </summary>
        public SampleRate? RemoteSampleRate => this.SafeAccessRoutingDevice(d =>
        {
            var handler = d.SampleRateHandler;
            if (handler == null)
            {
                return null;
            }

            var deviceSampleRateStatus = handler.LatestStatus;
            if (deviceSampleRateStatus == null)
            {
                return null;
            }

            // Both the handler and its latest status may be missing before the device has
            // reported, so either gives null instead of a rate.
            return SampleRateHelper.ConvertToSampleRate(deviceSampleRateStatus.CurrentRate);
        });

        /// <summary>
        /// Gets a value indicating whether the DeviceInformation is ready for audio routing.
        /// When the device information are first received from Dante it might not be ready to accept
        /// assignments of routing channels to channel drivers. This is because we had to construct a DeviceInformation from
        /// the meta data received from Dante, but we did not have all information available at the time the device is find
        /// on the Dante network. This flag indicates that enough information has come available to do so.
        /// </summary>
        public bool IsReadyForAudioRouting
        {
            get => this.readyForAudioRouting;
            private set
            {
                // ReadyForAudioRouting fires only on a false-to-true change, never when the flag
                // is cleared.
                if (this.readyForAudioRouting == value)
                {
                    return;
                }

                this.readyForAudioRouting = value;
                if (this.readyForAudioRouting)
                {
                    this.OnDeviceInformationReadyForAudioRouting();
                }
            }
        }

        /// <summary>
        /// Listeners are notified before channel setup, so they see the new device even when its
        /// channels are not yet valid.
        /// </summary>
        private void UpdateNetwork()
        {
            this.OnDeviceInformationChanged();
            this.SafeAccessRoutingDevice(this.ConfigureRoutingChannels);
        }

        /// <summary>
        /// Called whenever HasValidChannels changes. When the channels become invalid or no device
        /// is attached, the assignments are torn down and readiness is cleared, so they are rebuilt
        /// when the channels become valid again.
        /// </summary>
        private void UpdateRoutingChannelAssignments()
        {
            var deviceInformationSafe = this.RoutingDevice;
            if (deviceInformationSafe == null || !deviceInformationSafe.HasValidChannels)
            {
                var reason = deviceInformationSafe == null ? "routingDevice is null" : "routingDevice does not have valid channels";
                TraceSource.TraceEvent(
                    System.Diagnostics.TraceEventType.Verbose,
                    0,
                    $"Clearing assignments of routing channels to channel drivers for {this.DeviceDriver?.Name} because {reason}.");
                this.DisposeAudioRouting();
                this.IsReadyForAudioRouting = false;
                return;
            }

            TraceSource.TraceEvent(
                System.Diagnostics.TraceEventType.Verbose,
                0,
                $"Configuring assignments of routing channels to channel drivers for {this.DeviceDriver?.Name}.");
            this.ConfigureRoutingChannels(deviceInformationSafe);
        }

        /// <summary>
        /// When called will create Dante channel drivers for any channels that is published by the device, and remove channel drivers for any channels that are no longer published by the device.
        /// </summary>
        private void ConfigureRoutingChannels(Device deviceInformation)
        {
            TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, $"TryConfigureRoutingChannels for {this.DeviceDriver?.Name ?? "[No name]"}");

            // Setup waits here until HasValidChannels turns true and triggers it again through the
            // change handler.
            if (!deviceInformation.HasValidChannels)
            {
                return;
            }

            this.ApplyRoutingChannelAssignments(deviceInformation);
        }

        /// <summary>
        /// Blocks the caller until this update and every update queued before it have finished.
        /// </summary>
        internal void ApplyRoutingChannelAssignments(Device device)
        {
            // We only access Dante here so we can simply lock while maintaining consistency.
            LockAndRun(() => this.SaveData(device));
        }

        internal void DisposeAudioRouting()
        {
            LockAndRun(this.RemoveAudioRouting);
        }

        private void SaveData(Device device)
        {
            // Checked again inside the queued work, because the channels or the driver state may
            // have changed while this waited in the queue.
            if (!device.HasValidChannels || !this.DeviceDriver.DeviceIODriversReady)
            {
                return;
            }

            var channelRanges = this.DeviceDriver.DanteChannelRanges;
            var audioRoutingList = new List<DanteDeviceIO>();

            using (var inputChannelDrivers = this.DeviceDriver.GetInputAudioChannelDrivers())
            {
                // Input drivers are matched to the device's Tx channels and output drivers to its
                // Rx channels, each limited to the driver's configured range.
                audioRoutingList.AddRange(inputChannelDrivers.RemoveDanteChannels(device.DeviceTxChannels, channelRanges.TxChannels));
            }

            using (var outputChannelDrivers = this.DeviceDriver.GetOutputAudioChannelDrivers())
            {
                audioRoutingList.AddRange(outputChannelDrivers.RemoveDanteChannels(device.DeviceRxChannels, channelRanges.RxChannels));
            }

            // An event is raised only when some channel drivers were actually affected.
            if (audioRoutingList.Count > 0)
            {
                this.OnRoutingChannelAssignmentsChanged(new ChannelDriversEventArgs(audioRoutingList.ToArray()));
            }
            
            // Set even when nothing changed, so the first successful pass marks the device ready.
            this.IsReadyForAudioRouting = true;
        }

        /// <summary>
        /// Does the same thing as SaveData except removes the assignment instead of creating it.
        /// </summary>
        private void RemoveAudioRouting()
        {
            var audioRouting = new List<DanteDeviceIO>();
            using (var inputChannelDrivers = this.DeviceDriver.GetInputAudioChannelDrivers())
            {
                audioRouting.AddRange(inputChannelDrivers.DisposeChannels());
            }

            using (var outputChannelDrivers = this.DeviceDriver.GetOutputAudioChannelDrivers())
            {
                audioRouting.AddRange(outputChannelDrivers.DisposeChannels());
            }

            if (audioRouting.Count > 0)
            {
                this.OnRoutingChannelAssignmentsChanged(new ChannelDriversEventArgs(audioRouting.ToArray()));
            }
        }
       
        /// <returns>True if renaming got initiated, false otherwise.</returns>
        public bool TryApplyNameToRemoteDevice(string deviceName)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(deviceName));
            return this.SafeAccessRoutingDevice(d =>
            {
                var deviceNameSet = d.Names;
                if (deviceNameSet == null)
                {
                    return false;
                }

                var provisionalName = deviceNameSet.ProvisionalName;
                // Returns false without a request when the name is unchanged, so reapplying the
                // same name sends nothing.
                if (string.Equals(deviceName, provisionalName))
                {
                    return false;
                }

                TraceSource.TraceEvent(
                    System.Diagnostics.TraceEventType.Information,
                    0,
                    "Driver for \"{0}\" is renaming Dante routing device (current name is \"{1}\").",
                    deviceName,
                    provisionalName);
                // Starts the rename; true means it was requested, not that it is finished.
                d.RequestRename(deviceName);
                return true;
            });
        }

        #region Event functions
        
        /// <summary>
        /// Fires the RoutingDeviceChanged event.
        /// </summary>
        private void OnDeviceInformationChanged()
        {
            var handler = this.RoutingDeviceChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Fires the ReadyForAudioRouting event.
        /// </summary>
        private void OnDeviceInformationReadyForAudioRouting()
        {
            var handler = this.ReadyForAudioRouting;
            handler?.Invoke(this, EventArgs.Empty);
        }

        private void OnRoutingChannelAssignmentsChanged(ChannelDriversEventArgs eventArgs)
        {
            var handler = this.RoutingChannelAssignmentsChanged;
            handler?.Invoke(this, eventArgs);
        }

        #endregion
        
        #region Device information events

        /// <summary>
        /// Fired whenever the device's ability to communicate changes; the streaming status of the driver is updated.
        /// </summary>
        private void RoutingDevice_CanCommunicateChanged(object sender, EventArgs e)
        {
            this.DeviceDriver?.SignalNetworkConnectionsChanged();
        }
        
        /// <summary>
        /// Fired whenever the network interfaces status of the device changes; the streaming status of the driver is updated.
        /// </summary>
        private void RoutingDevice_NetworkInterfacesChanged(object sender, EventArgs e)
        {
            this.DeviceDriver?.SignalNetworkConnectionsChanged();
        }

        /// <summary>
        /// Fired whenever the device name received from Dante has changed; the driver resolves any resulting name conflict.
        /// </summary>
        private void RoutingDevice_NameChanged(object sender, RenameEventArgs e)
        {
            this.DeviceDriver?.ApplyDanteDeviceNameChange(e.OldName, e.NewName);
        }

        /// <summary>
        /// Fired whenever the devices HasValidChannels value changes, this will happen between subscriptions push updates from Dante. 
        /// Hence whenever it changes we will check whether we need to update the Dante Channels connected to the driver channels of the UltimateDevice.
        /// </summary>
        private void RoutingDevice_HasValidChannelsChanged(object sender, EventArgs e)
        {
            this.UpdateRoutingChannelAssignments();
        }

        /// <summary>
        /// Fired whenever the devices sample rate changes.
        /// The driver is informed of the remote device's sample rate.
        /// </summary>
        private void RoutingDevice_SampleRateChanged(object sender, EventArgs e)
        {
            this.DeviceDriver?.ApplyRemoteSampleRate(this.RemoteSampleRate);
        }

        #endregion

        public override string ToString()
        {
            var deviceDriver = this.DeviceDriver;
            return deviceDriver == null ? "DETACHED ROUTING DEVICE HOST" : deviceDriver.Name;
        }

        #region IDisposable

        public void Dispose() => this.Dispose(true);

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are cleared before detaching, so the teardown raises no events to
                // outside listeners.
                this.RoutingDeviceChanged = null;
                this.ReadyForAudioRouting = null;
                this.RoutingChannelAssignmentsChanged = null;
                this.UnregisterRoutingDevice();
                // Cleared last, because UnregisterRoutingDevice still uses the driver to remove
                // channel assignments.
                this.DeviceDriver = null;
            }
        }
        #endregion // IDisposable

        /// <summary>
        /// Each action is chained after the previous one, so actions run strictly in call order on
        /// the thread pool. ContinueWith runs even if the previous action failed, so one failure
        /// does not block the chain. The chain is built inside the lock and the wait is outside it,
        /// so callers queue without holding the lock.
        /// </summary>
        private static void LockAndRun(Action action)
        {
            Task task;
            lock (globalLockObject)
            {
                if (networkChangeTask == null)
                {
                    task = new Task(action);
                    task.Start();
                }
                else
                {
                    // The continuation is started by the task scheduler, so only the first task
                    // needs Start.
                    task = networkChangeTask.ContinueWith(_ => action());
                }

                networkChangeTask = task;
            }
            
            // Exceptions from this action come back here wrapped in an AggregateException.
            task.Wait();
        }
    }
}

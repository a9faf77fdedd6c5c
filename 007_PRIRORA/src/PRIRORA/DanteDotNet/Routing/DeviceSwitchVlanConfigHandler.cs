using DanteFacade.ConMon;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.DanteDotNet.Routing
{
    /// <summary>
    /// Tracks which switch/VLAN configurations a device supports, which one is active and which
    /// will apply after reboot, and sends change and query requests.
    /// </summary>
    public sealed class DeviceSwitchVlanConfigHandler : TimeoutRetryDeviceStatusHandler
    {
        private readonly RoutingDevice parentDevice;

        /// <summary>
        /// List of selection supported
        /// </summary>
        private SwitchVlanConfig[] switchVlanConfigs;

        /// <summary>
        /// Current switch config setting
        /// </summary>
        private SwitchVlanConfig currentSwitchVlanConfig;

        /// <summary>
        /// Switch config setting after a reboot
        /// </summary>
        private SwitchVlanConfig switchVlanConfigOnReboot;

        /// <summary>
        /// Locks the settings of this class instance.
        /// </summary>
        private readonly object statusLock = new object();

        #region Construction
        internal DeviceSwitchVlanConfigHandler(RoutingDevice parentDevice, TraceSource traceSource) : base(traceSource)
        {
            this.parentDevice = parentDevice;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// List of selection supported
        /// </summary>
        public SwitchVlanConfig[] SupportedSwitchVlanConfigs
        {
            get
            {
                lock (statusLock)
                {
                    // Returns a copy so callers cannot alter the stored array; the elements
                    // themselves are shared.
                    return switchVlanConfigs == null ? null : (SwitchVlanConfig[])switchVlanConfigs.Clone();
                }

            }
        }

        /// <summary>
        /// Current switch config setting
        /// </summary>
        public SwitchVlanConfig CurrentSwitchVlanConfig
        {
            // Read without taking statusLock, so this value and the supported list may come from
            // different updates.
            get { return this.currentSwitchVlanConfig; }
            private set
            {
                this.currentSwitchVlanConfig = value;
            }
        }

        /// <summary>
        /// Switch config setting after a reboot
        /// </summary>
        public SwitchVlanConfig SwitchVlanConfigOnReboot
        {
            get { return this.switchVlanConfigOnReboot; }
            private set
            {
                this.switchVlanConfigOnReboot = value;
            }
        }
        #endregion

        /// <summary>
        /// Request changes
        /// </summary>
        public void RequestSetSwitchVlanConfig(SwitchVlanId switchVlanId)
        {
            TraceSource.TraceEvent(TraceEventType.Information, 0, "Sending request to change switch/VLAN configuration of {0} to {1}.", parentDevice, switchVlanId);

            // The message is built inside the callback, so it uses parentDevice.SamplingClockDeviceName
            // as it is when FormatNode invokes it.
            this.parentDevice.SendConMonControlMessage(() =>
            {
                return new SwitchVlanControlMessageFactory().BuildControlMessage(parentDevice.SamplingClockDeviceName, switchVlanId);
            });
        }

        #region TimeoutRetryDeviceStatusHandler overrides

        /// <summary>
        /// Reset the status of the switch/VLAN handler
        /// </summary>
        protected override void ResetStatus()
        {
            lock (statusLock)
            {
                // Clears all three values under one lock so readers of the supported list never
                // see a partial reset.
                this.switchVlanConfigs = null;
                this.CurrentSwitchVlanConfig = null;
                this.SwitchVlanConfigOnReboot = null;
            }
        }

        /// <summary>
        /// Request for status update from the device
        /// </summary>
        protected override void RequestStatusUpdate()
        {
            this.parentDevice.SendConMonControlMessage(() =>
            {
                return new SwitchVlanControlMessageFactory().BuildQueryMessage(parentDevice.SamplingClockDeviceName);
            });
        }

        #endregion

        /// <summary>
        /// Called by the DevicesStatusUpdateHandler to store the switch/VLAN status from this update
        /// </summary>
        internal void UpdateStatus(SwitchVlanConfig[] supportedConfigs,  SwitchVlanId current, SwitchVlanId onReboot)
        {
            lock (statusLock)
            {
                this.switchVlanConfigs = supportedConfigs;
                if (supportedConfigs == null)
                {
                    // With no supported list, neither current nor on-reboot can be matched, so
                    // both become null.
                    this.CurrentSwitchVlanConfig = this.SwitchVlanConfigOnReboot = null;
                }
                else
                {
                    // Either value is null when its id matches no entry in the supported list, so
                    // null does not mean the device sent nothing.
                    this.CurrentSwitchVlanConfig = this.switchVlanConfigs.FirstOrDefault((SwitchVlanConfig s) => { return s.Id == current; });
                    this.SwitchVlanConfigOnReboot = this.switchVlanConfigs.FirstOrDefault((SwitchVlanConfig s) => { return s.Id == onReboot; });
                }
            }

            // Events are raised after the lock is released so handlers can read the properties
            // without blocking on statusLock.
            this.OnStatusChanged();

            this.OnStatusUpdateReceived();
        }
    }
}

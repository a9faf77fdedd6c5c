using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.NetworkTypes.IODevice;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using Conflict = PRIRORA.NetworkTypes.IODevice.Conflict;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// A base for classes that provide new devices on-demand to the TSP engine.  The main purpose of services is to provide
    /// devices that TT can Control and Transmit with.  The process of creating and disposing devices from
    /// a service is set by the derived classes.
    /// </summary>
    public abstract class DevicesHost : IHostsDevices
    {

        public abstract int Id { get; }
        public abstract string BuildDeviceName(DeviceDriverBase deviceDriver);

        #region Fields & Constructor

        /// <summary>The main tracing TraceSource</summary>
        private static readonly SeverityTraceSource _trace = new SeverityTraceSource("IODevice.DevicesHost");

        /// <summary>A tracing TraceSource for extra Information</summary>
        private static readonly SeverityTraceSource _infoTrace = new SeverityTraceSource
        ("IODevice.DevicesHost(Info)",
            UtilsLib.ProcessUtil.IsInDevelopmentMode
                ? SourceLevels.Information
                : SourceLevels.Verbose);

        private NetworkStatus _networkStatus;
        private bool _acceptsAttachments;
        private readonly List<Classification> _supportedClassifications = new List<Classification>();
        private readonly DeviceCollection _hostedDevices = new DeviceCollection();
        private readonly DeviceCollection _conflictingDevices = new DeviceCollection();

        private readonly Container container = new Container();

        protected DevicesHost()
        {
            // The disposer is held only through its event subscription on ConflictingDevices,
            // which keeps it alive as long as that collection lives.
            var devicesAutoDisposer = new DevicesAutoDisposer(ConflictingDevices);
        }

        public static bool InOfflineSetup
        {
            get
            {
                // Offline setup means the process neither runs on a console nor pretends to.
                return !UtilsLib.ProcessUtil.IsOnAConsole && !UtilsLib.ProcessUtil.PretendOnAConsole;
            }
        }

        protected static SeverityTraceSource Trace
        {
            get { return _trace; }
        }

        protected static SeverityTraceSource InfoTrace
        {
            get { return _infoTrace; }
        }

        /// <summary>
        /// Gets a container that holds services added to the device driver.  
        /// Services dispose when the host of this service is disposed of.
        /// </summary>
        /// <value>The services.</value>
        public Container Services
        {
            get
            {
                return container;
            }
        }

        /// <summary>
        /// Sets and gets the NetworkStatus object for this service.  
        /// </summary>
        /// <value>The network status.</value>
        public NetworkStatus NetworkStatus
        {
            get { return _networkStatus; }
            protected set
            {
                // Assigning the same instance raises no NetworkStatusChanged event.
                if (_networkStatus == value)
                    return;
                _networkStatus = value;
                OnNetworkStatusChanged();
            }
        }

        /// <summary>
        /// Sets and gets if the service accepts device attachments.  The derived class 
        /// determines how and when to attach devices.  Services attach discovered devices
        /// when set to allow attachments, and set the devices to detach when set to not
        /// allow attachments.
        /// </summary>
        /// <value>If attachments are acceptable.</value>
        public bool AcceptsAttachments
        {
            get { return _acceptsAttachments; }
            set
            {
                if (_acceptsAttachments == value)
                    return;
                _acceptsAttachments = value;
                // A change triggers RefreshAttachedDevices, which does nothing unless a derived
                // class overrides it.
                RefreshAttachedDevices();
            }
        }

        /// <summary>
        /// Sets and gets the list of supported classifications.
        /// </summary>
        /// <value>The supported classifications.</value>
        public virtual IEnumerable<Classification> SupportedClassifications
        {
            get { return _supportedClassifications; }
        }

        /// <summary>
        /// Replaces existing colleciton of supported classifications with provided enumerable
        /// </summary>
        /// <param name="classifications">new collection of classifications</param>
        public void SetSupportedClassifications(IEnumerable<Classification> classifications)
        {
             // Clearing first means a failure while enumerating the argument leaves the list
             // partly filled, and no change event is raised in that case.
             _supportedClassifications.Clear();
             _supportedClassifications.AddRange(classifications);
             OnSupportedClassificationsChanged();
        }

        protected void AddSupportedClassification(Classification classification)
        {
            // Duplicates are not checked, so the same classification can be added twice, and every
            // call raises the change event.
            _supportedClassifications.Add(classification);
            OnSupportedClassificationsChanged();
        }

        /// <summary>
        /// HostedDevices are devices that are attached via AttachDevice.
        /// </summary>
        /// <value>The hosted devices.</value>
        public DeviceCollection HostedDevices
        {
            get { return _hostedDevices; }
        }

        /// <summary>
        /// ConflictingDevices are devices that are forcefully attached via a ConflictResolver.
        /// </summary>
        /// <value>The conflicting devices.</value>
        public DeviceCollection ConflictingDevices
        {
            get { return _conflictingDevices; }
        }

        #endregion

        #region Attachment & Purge

        /// <summary>
        /// Attaches the device to the service.  The request must fail if the
        /// device is already attached to the service.
        /// </summary>
        /// <param name="newDevice">The new device to attach.</param>
        /// <returns>True if the device was sucessfully attached to the service, False if not.</returns>
        public bool AttachDevice(DeviceDriverBase newDevice)
        {
            Trace.TraceEvent(TraceEventType.Start, 0, "{0} AttachDevice({1})", this, newDevice);
            if (!AcceptsAttachments)
            {
                Trace.TraceEvent(TraceEventType.Information, 0, "{0} AttachDevice({1}) not accepting attachments", this,
                                 newDevice);
                    return false;
            }

            if (!DeviceMayBeAttached(newDevice)) 
            {
                _infoTrace.TraceEvent(TraceEventType.Warning, 0,"Device \"{0}\" is not permitted to be attached", newDevice);
                return false;
            }

            try
            {
                // Hosted attachment is tried first; only when it fails is the device attached to
                // the conflicting set, with the second argument set to true.
                if (_hostedDevices.Add(newDevice, false))
                {
                    return true;
                }

                if (_conflictingDevices.Add(newDevice, true))
                {
                    _infoTrace.TraceEvent(TraceEventType.Information, 0, "Attached conflicting device \"{0}\"",
                                          newDevice);
                    return true;
                }
                else
                {
                    // Reaching this point means both collections refused the device.
                    Trace.TraceEvent(TraceEventType.Error, 0, "{0} AttachDevice(\"{1}\") detected a problem attaching device",
                                     this, newDevice);
                    return false;
                }
            }
            finally
            {
                // Stop is traced on every path, including exceptions, so each Start trace gets a
                // matching Stop.
                Trace.TraceEvent(TraceEventType.Stop, 0, "{0} AttachDevice({1})", this, newDevice);
            }
        }

        /// <summary>
        /// Override this method to add checks for devices to <see cref="DevicesHost.AttachDevice"/>.
        /// Default implementation returns true.
        /// </summary>
        protected virtual bool DeviceMayBeAttached(DeviceDriverBase device)
        {
            return true;
        }

        public DeviceDriverBase GetDeviceAtIndex(int index)
        {
            return _hostedDevices.GetDevice(index);
        }

        /// <summary>
        /// By default, do nothing.  Looking for devices should occur
        /// when AcceptsAttatchments is set.
        /// </summary>
        public virtual void RefreshAttachedDevices()
        {
        }

        /// <summary>
        /// Removes all devices hosted by this service.
        /// </summary>
        /// <param name="removalPolicy">The removal policy passed to DeviceCollection.Remove.  Default is Try, a parameter for safe removal that tests conditions beforehand and returns failure if the device doesn't meet them.</param>
        public void PurgeDevices(DeviceCollection.RemovalPolicy removalPolicy = DeviceCollection.RemovalPolicy.Try)
        {
            _infoTrace.TraceEvent(TraceEventType.Verbose, 0, "{0} purging all devices (policy: {1})", this,
                                  removalPolicy);

            // Conflicting devices are removed before hosted ones, and each device is disposed only
            // after the collection has released it.
            foreach (var device in ConflictingDevices.RemoveAll(removalPolicy))
            {
                _infoTrace.TraceEvent(TraceEventType.Information, 0, "Purging conflicting device \"{0}\"", device);
                device.Dispose();
            }
            foreach (var device in HostedDevices.RemoveAll(removalPolicy))
            {
                _infoTrace.TraceEvent(TraceEventType.Information, 0, "Purging hosted device \"{0}\"", device);
                device.Dispose();
            }
            // Conflicts are resolved again only under Try, because that policy can leave
            // conflicting devices in place that may now be accepted.
            if (removalPolicy == DeviceCollection.RemovalPolicy.Try)
            {
                ResolveConflicts();
            }
        }

        private void ResolveConflicts()
        {
            // A snapshot is taken because accepting a conflict can change ConflictingDevices
            // during the loop.
            var deviceDrivers = ConflictingDevices.ToArray();
            foreach (var device in deviceDrivers)
            {
                using (var conflict = new ConflictResolver(this, device.IndexOnHost))
                {
                     var status = conflict.AcceptConflictingDevice();
                    switch (status)
                    {
                        // Validating, Success and Error are all treated as handled; any other
                        // status throws and stops resolution of the remaining devices.
                        case Conflict.Status.Validating:
                        case Conflict.Status.Success:
                        case Conflict.Status.Error:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
        }
        #endregion

        #region Events & Triggers

        /// <summary>
        /// Occurs when supported classifications change.  
        /// </summary>
        public event EventHandler<DeviceClassificationsEventArgs> SupportedClassificationsChanged;
        protected void OnSupportedClassificationsChanged()
        {
            if (SupportedClassificationsChanged != null)
                SupportedClassificationsChanged(this, new DeviceClassificationsEventArgs(SupportedClassifications.ToArray()));
        }

        /// <summary>
        /// Occurs when NetworkStatus changes.
        /// </summary>
        public event EventHandler NetworkStatusChanged;
        private void OnNetworkStatusChanged()
        {
            if (NetworkStatusChanged != null)
                NetworkStatusChanged(this, EventArgs.Empty);
        }
        #endregion
    }
}

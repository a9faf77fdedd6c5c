using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using PRIRORA.IODevice.Parameter;
using PRIRORA.SolraLor;
using PRIRORA.SolraLor.Domains;
using PRIRORA.SolraLor.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// Stores attached, required information about a device.
    /// </summary>
    public abstract class DeviceDriverBase : HardwareObject, IHasDeviceIO
    {
        /// <summary>
        /// Name used for unintegrated device names.
        /// </summary>
        public const string UnintegratedDeviceName = "UNINTEGRATED";

        /// <summary>
        /// Name used for unhosted device names.
        /// </summary>
        public const string UnhostedDeviceName = "UNHOSTED";

        private readonly object m_netDomainLock = new object();
        private readonly object m_hostLock = new object();

        private readonly List<DeviceParameter> m_deviceParameters =
            new List<DeviceParameter>();

        private readonly List<DeviceIOCollection> m_deviceIOCollections =
            new List<DeviceIOCollection>();

        private Host m_netHost;
        private IHostsDevices m_host;
        private bool? m_isOnline;
        private SignalFlows m_signalFlows = SignalFlows.Tx | SignalFlows.Rx;
        private bool m_isOnlineAmbiguous = true;
        private bool m_wasAutoDetected;
        private SampleRate m_sampleRate;
        private IEnvironment m_environment;

        private string m_myNameChanged;
        private bool m_hasCustomName;

        /// <summary>
        /// Trace source used by this device.
        /// </summary>
        public abstract SeverityTraceSource Trace 
        {
            get;
        }

        /// <summary>
        /// Trace source used by this device to log general information.
        /// </summary>
        public abstract SeverityTraceSource InfoTrace
        {
            get;
        }

        /// <summary>
        /// Device settings. Cloned copy.
        /// </summary>
        public abstract DeviceSettings Settings
        {
            get;
        }

        /// <summary>
        /// COmmunications protocol used by the device
        /// </summary>
        public abstract CommunicationsProtocol CommunicationsProtocol
        {
            get;
        }

        /// <summary>
        /// Id describing the type of device. Same for devices of the same classification.
        /// </summary>
        /// <threadsafety instance="true"/>
        public abstract string DeviceId
        {
            get;
        }

        /// <summary>
        /// Creates a new DeviceDriverBase.
        /// </summary>
        /// <param name="host">host this device is linked with</param>
        /// <exception cref="ArgumentNullException">host is null</exception>
        protected DeviceDriverBase(IHostsDevices host)
        {
            PriroraAssert.Assert(host != null,"host != null");
            Host = host;
        }

        /// <summary>
        /// Must be called exactly once by the implementing class' constructor after all
        /// members have been initialized.
        /// </summary>
        protected void FinishInit()
        {
            // The first refresh turns m_isOnline from null into a definite value. Calling it
            // before subclass members are ready could run overridden hooks on uninitialised state.
            RefreshIsOnline();
        }

        /// <summary>
        /// Categorization of the device.
        /// </summary>
        public virtual Classification Classification
        {
            get
            {
                DeviceClassificationAttribute attribute =
                    AttributeHelpers.GetAttribute<DeviceClassificationAttribute>(this, false);

                // Returns null when the concrete type has no classification attribute.
                return attribute == null ? null : attribute.Classification;
            }
        }

        /// <summary>
        /// Default device id used to integrate new instances of the device.
        /// </summary>
        public virtual string DefaultDeviceId
        {
            get { return "0"; }
        }

        /// <summary>
        /// Name describing the individual device instance.
        /// </summary>
        /// <exception cref="ArgumentNullException">value is null</exception>
        public string Name
        {
            get
            {
                Host netHost = NetHost;
                // Without a net host the name is always the unintegrated token, even if a rename
                // was requested.
                return netHost == null
                    ? UnintegratedDeviceName
                    : netHost.Name;
            }
            set
            {
                PriroraAssert.Assert(value != null,"value != null");
                if (MayRename(value))
                {
                    ApplyName(value);
                }
            }
        }

        /// <summary>
        /// Checks whether or not the supplied name is currently being applied
        /// </summary>
        /// <param name="name">name to check</param>
        /// <returns>true if the specified name is currently being applied, otherwise false</returns>
        public bool IsApplyingName(string name)
        {
            // Matching is exact and case-sensitive. A null pending name never matches.
            return
                m_myNameChanged != null &&
                m_myNameChanged.Equals(name);
        }

        /// <summary>
        /// Clears the applying name property, indicating the device implementation
        /// has completed the process of applying the specified name.
        /// </summary>
        public void ClearApplyingName()
        {
            m_myNameChanged = null;
        }

        /// <summary>
        /// Callback function for the Name setter.
        /// Name validatiion logic goes here.
        /// </summary>
        /// <param name="newName">proposed new name value</param>
        /// <returns>true if the new name is acceptable, otherwise false</returns>
        protected virtual bool MayRename(string newName)
        {
            PriroraAssert.Assert(newName != null, "newName != null");
            return true;
        }

        private void ApplyName(string name)
        {
            // The default-name token is a request to revert. HasCustomName is cleared and the
            // generated DefaultName is applied instead of the token text.
            bool isDefaultName = name == DeviceSettings.DefaultNameToken;

            HasCustomName = !isDefaultName;

            Host netHost = NetHost;

            // HasCustomName is already updated even when no net host exists and the rename is
            // abandoned.
            if (netHost == null)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "Device {0} has no host domain, so name can not be applied.", DeviceId);
                return;
            }

            string newName = isDefaultName ? DefaultName : name;

            if (newName != netHost.Name)
            {
                InfoTrace.TraceEvent(TraceEventType.Information, 0, "{0} is changing name to \"{1}\".", this, newName);
                // m_myNameChanged is recorded only when the device is online and the name actually
                // differs. IsApplyingName then reports it until the implementation calls
                // ClearApplyingName.
                if (IsOnline)
                {
                    m_myNameChanged = newName;
                }
            }

            // Assigned even when unchanged. Whether the net host raises NameChanged for an equal
            // value is decided by Host, not here.
            netHost.Name = newName;
        }

        /// <summary>
        /// True if this device has the custom user-assign name and false
        /// if it has a default name.
        /// </summary>
        public bool HasCustomName
        {
            get { return m_hasCustomName; }
            private set
            { m_hasCustomName = value; }
        }

        /// <summary>
        /// NetHost that is managing this device, null if not managed.
        /// </summary>
        public Host NetHost
        {
            get { lock (m_netDomainLock) { return m_netHost; } }
            private set
            {
                // The old net host's NameChanged is unsubscribed under the lock, so at most one
                // net host raises DomainNameChanged on this device.
                lock (m_netDomainLock)
                {
                    if (m_netHost != null)
                    {
                        m_netHost.NameChanged -= DomainNameChanged;
                    }
                    m_netHost = value;
                    if (m_netHost != null)
                    {
                        m_netHost.NameChanged += DomainNameChanged;
                    }
                }

                // Runs outside the lock. A newly assigned net host immediately gets OutOfService
                // or Online from the current IsOnline.
                UpdateNetStatus();
            }
        }

        /// <summary>
        /// Flags that indicate the direction of audio for the system device that
        /// is associated with this device.
        /// </summary>
        public SignalFlows SignalFlows
        {
            get { return m_signalFlows; }
            protected set
            {
                // Unchanged flags return early, so domains are not deregistered again and no
                // duplicate announcement is made.
                if (m_signalFlows == value)
                {
                    return;
                }
                m_signalFlows = value;
                // Runs before the announcement, so slots that lost their direction are
                // deregistered before listeners learn the new flags.
                HandleSignalFlowsChanged();

                AnnounceSettings(new DeviceSettings
                {
                    HostHasRx = m_signalFlows.HasFlag(SignalFlows.Rx),
                    HostHasTx = m_signalFlows.HasFlag(SignalFlows.Tx)
                });
            }
        }

        /// <summary>
        /// True if the device is ready and available and false otherwise.
        /// </summary>
        public bool IsOnline
        {
            // An uninitialised state reads as offline; use HasIsOnlineInitialised to tell the two
            // apart.
            get { return m_isOnline.HasValue && m_isOnline.Value; }
            protected set
            {
                // A null m_isOnline means the state was never set. The first assignment always
                // passes this check, even when the value is false. For example, null then false
                // writes false and raises events, while false then false returns early.
                bool? isOnline = m_isOnline;
                if (isOnline.GetValueOrDefault() == value && 
                    isOnline.HasValue)
                {
                    return;
                }
                // Order matters: the net host status is updated before the subclass hook, the
                // IsOnlineChanged event and the settings announcement, so listeners see the host
                // already matching the new state.
                m_isOnline = value;

                UpdateNetStatus();

                HandleIsOnlineChanged();

                OnIsOnlineChanged();

                AnnounceSettings(new DeviceSettings
                {
                    IsOnline = m_isOnline
                });
            }
        }

        /// <summary>
        /// True if the on/offline state of the device has been inirtialised, otherwise false.
        /// Always true once the device has been integrated.
        /// </summary>
        public bool HasIsOnlineInitialised
        {
            get { return m_isOnline.HasValue; }
        }

        /// <summary>
        /// Indicates whether or not the current online status is considered
        /// ambiguous. This occurs if the device should be online, but has not been
        /// detected online yet.
        /// </summary>
        public bool IsOnlineAmbiguous
        {
            get { return m_isOnlineAmbiguous; }
            protected set
            {
                if (m_isOnlineAmbiguous == value)
                {
                    return;
                }
                m_isOnlineAmbiguous = value;
            }
        }

        /// <summary>
        /// Wizard for generating a default device name. Override if name generation
        /// is required.
        /// </summary>
        public virtual string DefaultName
        {
            get
            {
                IHostsDevices host = Host;
                // Host is only null after Dispose, since the constructor asserts a non-null host.
                return host == null
                           ? UnintegratedDeviceName
                           : host.BuildDeviceName(this);
            }
        }

        /// <summary>
        /// True if autodected and false otherwise.
        /// </summary>
        public bool WasAutoDetected
        {
            get { return m_wasAutoDetected; }
            protected internal set
            {
                if (m_wasAutoDetected == value)
                {
                    return;
                }
                m_wasAutoDetected = value;

                AnnounceSettings(new DeviceSettings
                {
                    WasAutodetected = value
                });
            }
        }

        /// <summary>
        /// IHostsDevices device is managed by
        /// </summary>
        public IHostsDevices Host
        {
            get { lock (m_hostLock) { return m_host; } }
            private set
            {
                // The flag defers the IsOnline update until the lock is released. Setting IsOnline
                // raises events and calls subclass hooks, which would otherwise run under
                // m_hostLock.
                bool flag = false;

                lock (m_hostLock)
                {
                    // Returning on the same host avoids subscribing HostNetworkStatusChanged twice
                    // to one host.
                    if (m_host == value)
                    {
                        return;
                    }

                    if (m_host != null)
                    {
                        m_host.NetworkStatusChanged -= HostNetworkStatusChanged;
                    }

                    m_host = value;

                    if (m_host != null)
                    {
                        m_host.NetworkStatusChanged += HostNetworkStatusChanged;
                    }
                    else
                    {
                        // Losing the host also means losing online state: it becomes a definite
                        // false, not ambiguous.
                        flag = true;
                    }
                }

                if (flag)
                {
                    IsOnlineAmbiguous = false;
                    IsOnline = false;
                }
            }
        }

        /// <summary>
        /// True if the host is online according to the host driver and false otherwise.
        /// </summary>
        public bool HostIsOnline
        {
            get
            {
                IHostsDevices h = Host;

                return h != null && h.NetworkStatus == NetworkStatus.Online;
            }
        }

        /// <summary>
        /// Index of the device on its host.
        /// </summary>
        public virtual ushort IndexOnHost
        {
            get { return 0; }
        }

        /// <summary>
        /// True if the device is integrated into the environment and false otherwise.
        /// </summary>
        public bool IsIntegrated
        {
            get { return Environment != null; }
        }

        /// <summary>
        /// IEnvironment this device is integrated into.
        /// id is null when device is not integrated.
        /// </summary>
        protected IEnvironment Environment
        {
            get { return m_environment; }
            private set
            {
                if (m_environment == value)
                    return;
                m_environment = value;
                HandleEnvironmentChanged();
            }
        }

        /// <summary>
        /// List of parameters pertaining to the device that the user can use
        /// to configure the device.
        /// </summary>
        public DeviceParameter[] Parameters
        {
            get { lock (m_deviceParameters) { return m_deviceParameters.ToArray(); } }
        }

        /// <summary>
        /// Endpoint io collections for this device.
        /// </summary>
        public IEnumerable<DeviceIOCollection> DeviceIOCollections
        {
            get { lock (m_deviceIOCollections) { return m_deviceIOCollections.ToArray(); } }
        }

        /// <summary>
        /// Sample rate settings of the audio coming from/to the device.
        /// </summary>
        public SampleRate AudioSampleRate
        {
            get { return m_sampleRate; }
            protected set
            {
                // Equal values are ignored, so the net host is not rewritten and no event fires.
                // Because of this, SynchronizeSampleRate adopting a host rate fires
                // AudioSampleRateChanged only when the value differs.
                if (m_sampleRate == value)
                {
                    return;
                }
                m_sampleRate = value;
                Host netHost = NetHost;
                if (netHost != null)
                {
                    netHost.AudioSampleRate = m_sampleRate;
                }
                HandleSampleRateChanged();
                OnAudioSampleRateChanged();
            }
        }

        /// <summary>
        /// Call this to refresh the IsOnline flag. Default implementation uses the host status
        /// </summary>
        protected virtual void RefreshIsOnline()
        {
            // The default treats the host's network status as authoritative and clears ambiguity
            // on every refresh, including when called from FinishInit and on host network status
            // changes.
            IsOnlineAmbiguous = false;
            IsOnline = HostIsOnline;
        }

        /// <summary>
        /// Integrate into the environment.
        /// </summary>
        /// <param name="environment">Environment to integrate into</param>
        /// <returns>True if the device could be integrated and false otherwise</returns>
        public virtual bool IntegrateIntoEnvironment(IEnvironment environment)
        {
            PriroraAssert.Assert(environment != null, "environment != null");

            // A second integration throws instead of returning false. The false return in the
            // contract is never produced by this implementation.
            if (IsIntegrated)
            {
                throw new InvalidOperationException("Device is already integrated into an environment");
            }

            // NetHost must be set before SynchronizeSampleRate and before Environment, because
            // setting Environment runs HandleEnvironmentChanged, which needs a net host to build
            // parameters and I/O.
            NetHost = GetOrCreateNetHost(environment);

            SynchronizeSampleRate();

            Environment = environment;

            InfoTrace.TraceEvent(TraceEventType.Verbose, 0, "Integrated \"{0}\".", this);
            return true;
        }

        private Host GetOrCreateNetHost(IEnvironment environment)
        {
            PriroraAssert.Assert(environment != null, "environment != null");

            string deviceId = DeviceId;

            DeviceID netDeviceId = new DeviceID(deviceId);

            NetManager netManager = environment.Services.Get<NetManager>();

            DomainsManager domains = netManager.Domains;

            Host host;

            // An empty or null DeviceId always creates a new host. A non-empty one reuses a host
            // already known to the net manager for that device id.
            if (!string.IsNullOrEmpty(deviceId))
            {
                HostID hostId = netManager.Hosts.GetHostId(netDeviceId);

                if (hostId != HostID.Default)
                {
                    // A reused host may come back null if the domain at that address is not a
                    // Host.
                    return domains.GetDomain(new Address(hostId)) as Host;
                }
            }

            host = new Host(DefaultName, netDeviceId, Classification);

            // Any result from Register counts as failure. A freshly created host that fails to
            // register throws.
            if (domains.Register(host).Any())
            {
                throw new ApplicationException(
                    string.Format(
                        "Failed to register device driver's I/O Net Host \"{0}\"",
                        host));
            }

            return host;
        }

        private void SynchronizeSampleRate()
        {
            Host netHost = NetHost;
            if (netHost == null)
            {
                return;
            }

            // An unknown local rate adopts the host's rate. Otherwise the device's rate overwrites
            // the host's, so the device wins when both are known.
            if (AudioSampleRate == SampleRate.NoSampleRate)
            {
                AudioSampleRate = netHost.AudioSampleRate;
            }
            else
            {
                netHost.AudioSampleRate = AudioSampleRate;
            }
        }

        /// <summary>
        ///Device id is protected, and so this method must be called
        ///when the device id is fully initialized.
        /// </summary>
        /// <returns></returns>
        protected bool UpdateIntegratedDeviceId()
        {
            IEnvironment environment = Environment;

            if (environment == null)
            {
                return false;
            }

            // Returns false when not integrated. Otherwise the net manager's result for rebinding
            // the current net host to the current DeviceId is passed through.
            return environment.Services.Get<NetManager>().Hosts.UpdateDeviceId(NetHost, new DeviceID(DeviceId));
        }

        /// <summary>
        /// Callback for online state changing. Triggered by the IsOnline setter
        /// when the online state changes.
        /// </summary>
        protected virtual void HandleIsOnlineChanged()
        {
        }

        /// <summary>
        /// Callback for when the sample rate changes.
        /// </summary>
        protected virtual void HandleSampleRateChanged()
        {
        }

        /// <summary>
        /// Callback for when the environment has changed.
        /// </summary>
        protected virtual void HandleEnvironmentChanged()
        {
            Trace.TraceEvent(TraceEventType.Start, 0, "HandleEnvironmentChanged \"{0}\"", this);
            try
            {
                if (Environment != null)
                {
                    Trace.TraceEvent(TraceEventType.Verbose, 0, "HandleEnvironmentChanged \"{0}\" building I/O", this);

                    Host netHost = NetHost;

                    if (netHost == null)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0, "HandleEnvironmentChanged \"{0}\" environment is non-null, but device has no host domain", this);
                        return;
                    }

                    // the I/O is built here, not in IntegrateIntoEnvironment, so that only the driver
                    // builds the I/O for the host
                    BuildParameters(netHost);
                    // Parameters are built before I/O, and the IntegratedIntoEnvironment event
                    // fires only after both succeed. A missing net host skips all three.
                    BuildAndRegisterIO(netHost);
                    OnIntegratedIntoEnvironment();
                }
            }
            finally
            {
                Trace.TraceEvent(TraceEventType.Stop, 0, "HandleEnvironmentChanged \"{0}\"", this);
            }
        }

        private void BuildParameters(Host netHost)
        {
            // Subclasses attach parameters first. Only parameters whose NetParameter is non-null
            // after building are associated with the host.
            AttachDeviceParameters(netHost);
            lock (m_deviceParameters)
            {
                foreach (DeviceParameter parameter in m_deviceParameters)
                {                   
                    parameter.BuildNetParameter();
                }
                netHost.AssociateParameters(m_deviceParameters.Select(x => x.NetParameter).WhereNotNull().ToArray());
            }
        }

        /// <summary>
        /// Override this method to attach parameters.
        /// </summary>
        /// <param name="netHost">device's host - never null</param>
        protected virtual void AttachDeviceParameters(Host netHost)
        {
        }

        /// <summary>
        /// Add a parameter to the device.
        /// </summary>
        /// <param name="parameter">DeviceParameter to add</param>
        protected void AttachParameter(DeviceParameter parameter)
        {
            PriroraAssert.Assert(parameter != null, "parameter != null");

            lock (m_deviceParameters)
            {
                // Duplicates are checked by assertion only; if assertions do not throw, the same
                // parameter is added twice.
                PriroraAssert.Assert(!m_deviceParameters.Contains(parameter), "!m_deviceParameters.Contains(parameter)");
                m_deviceParameters.Add(parameter);
            }
        }

        /// <summary>
        /// Subclasses should override this method to create all input and output parameters for a device.
        /// Invoked only when the device has been integrated into an environment.
        /// </summary>
        /// <param name="netHost">device's host - never null</param>
        protected virtual void BuildAndRegisterIO(Host netHost)
        {
        }

        /// <summary>
        /// Call this from within BuildAndRegisterIO if this device has Input or Output Parameters.
        /// </summary>
        /// <param name="deviceIOCollection">IO to store</param>
        /// <param name="registerDomains">
        /// true to immediately register the domains of the device IO and false otherwise.
        /// </param>
        /// <returns>True if added and false if already contained.</returns>
        protected bool AttachIO(DeviceIOCollection deviceIOCollection, bool registerDomains = true)
        {
            // StoreIO throws on a duplicate rather than returning false, so the false branch below
            // is never taken by this implementation.
            if (!StoreIO(deviceIOCollection))
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "AttachIO \"{0}\" failed to store {1}", this, deviceIOCollection);
                return false;
            }

            // Subscribes once per attach. Since a duplicate collection throws in StoreIO, a
            // DeviceIO appearing in two different collections would get two handlers.
            SubscribeIO(deviceIOCollection);

            // A registration failure is only logged. The collection stays stored and subscribed,
            // and true is still returned.
            if (registerDomains && !RegisterIODomains(deviceIOCollection))
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "AttachIO \"{0}\" failed to register {1} into environment", this, deviceIOCollection);
            }
            return true;
        }

        private bool StoreIO(DeviceIOCollection deviceIOCollection)
        {
            PriroraAssert.Assert(deviceIOCollection != null, "deviceIOCollection != null");

            lock (m_deviceIOCollections)
            {
                if (m_deviceIOCollections.Contains(deviceIOCollection))
                {
                    throw new ArgumentException("Collection has already been stored.", "deviceIOCollection");
                }

                m_deviceIOCollections.Add(deviceIOCollection);
            }
            return true;
        }

        private void SubscribeIO(DeviceIOCollection deviceIOCollection)
        {
            PriroraAssert.Assert(deviceIOCollection != null, "deviceIOCollection != null");
            IEnumerable<DeviceIO> deviceIOs = Enumerables.Flatten(new IEnumerable<DeviceIO>[] { deviceIOCollection.Inputs, deviceIOCollection.Outputs });
            foreach (DeviceIO deviceIO in deviceIOs)
            {
                deviceIO.SnapshottedSettingsChanged += DeviceIOSnapshottedSettingsChanged;
                deviceIO.SettingsChanged += DeviceIOSettingsChanged;
            }
        }

        private void DeviceIOSnapshottedSettingsChanged(object sender, EventArgs e)
        {
            OnSnapshottedSettingsChanged();
        }

        private void DeviceIOSettingsChanged(object sender, SettingsEventArgs e)
        {
            // Every endpoint change is stamped with this device's IndexOnHost before forwarding,
            // overwriting whatever index the sender set.
            e.DeviceIndex = IndexOnHost;
            OnSettingsChanged(e);
        }

        private bool RegisterIODomains(DeviceIOCollection deviceIOCollection)
        {
            PriroraAssert.Assert(deviceIOCollection != null, "deviceIOCollection != null");
            IEnvironment environment = Environment;

            if (environment == null)
            {
                return false;
            }

            DomainsManager domains = environment.Services.Get<NetManager>().Domains;

            if (domains == null)
            {
                return false;
            }

            domains.Register(deviceIOCollection.SubHost);
            // Read once so both direction checks use the same snapshot. The sub-host is always
            // registered, and the input or output slots and endpoint domains only when their flag
            // is set.
            SignalFlows signalFlows = SignalFlows;
            if (signalFlows.HasFlag(SignalFlows.Rx))
            {
                domains.Register(deviceIOCollection.InputSlot);
                // Distinct prevents registering a domain twice when several endpoints share it.
                domains.Register(deviceIOCollection.Inputs.SelectMany(x => x.NetDomains).Distinct().ToArray());
            }
            if (signalFlows.HasFlag(SignalFlows.Tx))
            {
                domains.Register(deviceIOCollection.OutputSlot);
                domains.Register(deviceIOCollection.Outputs.SelectMany(x => x.NetDomains).Distinct().ToArray());
            }
            return true;
        }

        /// <summary>
        /// Callback for SignalFlows changed
        /// </summary>
        protected virtual void HandleSignalFlowsChanged()
        {
            IEnvironment environment = Environment;
            if (environment == null)
            {
                return;
            }

            NetManager netManager = environment.Services.Get<NetManager>();

            SignalFlows signalFlows = SignalFlows;
            // Only deregisters. Re-enabling a direction does not re-register its slots here. Only
            // the slot addresses are removed, not the endpoint domains.
            if (!signalFlows.HasFlag(SignalFlows.Tx))
            {
                foreach (DeviceIOCollection collection in DeviceIOCollections)
                {
                    netManager.Domains.Deregister(new[] { collection.OutputSlot.Address });
                }
            }
            if (!signalFlows.HasFlag(SignalFlows.Rx))
            {
                foreach (DeviceIOCollection collection in DeviceIOCollections)
                {
                    netManager.Domains.Deregister(new[] { collection.InputSlot.Address });
                }
            }
        }

        private void UpdateNetStatus()
        {
            Host netHost = NetHost;

            if (netHost != null)
            {
                // Only two statuses are published: Online when IsOnline, otherwise OutOfService,
                // including for an uninitialised state.
                NetworkStatus status = IsOnline
                    ? NetworkStatus.Online
                    : NetworkStatus.Offline;

                netHost.NetStatus = status;

                Trace.TraceEvent(TraceEventType.Information, 0, "\"{0}\" updated to {1}", this, status);
            }
        }

        /// <summary>
        /// Raised when a snapshot of device's settings has changed.
        /// Changes do not include automatic audio sample rate updates or
        /// persistent port status updates.
        /// </summary>
        public event EventHandler SnapshottedSettingsChanged;

        private void OnSnapshottedSettingsChanged()
        {
            EventHandler handler = SnapshottedSettingsChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Broadcast when a setting changes.
        /// </summary>
        public event EventHandler<SettingsEventArgs> SettingsChanged;

        /// <summary>
        /// Safe method for invoking the SettingsChanged event.
        /// </summary>
        protected virtual void OnSettingsChanged(SettingsEventArgs e)
        {
            EventHandler<SettingsEventArgs> handler = SettingsChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Announces a settings change for the device. 
        /// <para>Partial properties of this DeviceSettings object are applied to the device settings object
        /// </para>
        /// <para>
        /// Use to reduce the number of events broadcast when multiple changes occur
        /// Example: changing the name of a device usually also changes the online status.
        /// </para>
        /// </summary>
        /// <param name="settings">Settings to announce device upates for</param>
        protected void AnnounceSettings(DeviceSettings settings)
        {
            PriroraAssert.Assert(settings != null, "settings != null");

            // Each announcement carries only the changed fields, tagged with this device's index.
            OnSettingsChanged(new SettingsEventArgs
            {
                DeviceIndex = IndexOnHost,
                Settings = settings
            });
        }

        /// <summary>
        /// Raised when the name has changed.
        /// </summary>
        public event EventHandler NameChanged;

        /// <summary>
        /// Invokes the name has changed event.
        /// </summary>
        protected virtual void OnNameChanged()
        {
            EventHandler handler = NameChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised when the online state has changed.
        /// </summary>
        public event EventHandler IsOnlineChanged;

        private void OnIsOnlineChanged()
        {
            EventHandler handler = IsOnlineChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Broadcast when the sample rate has changed.
        /// </summary>
        public event EventHandler AudioSampleRateChanged;

        private void OnAudioSampleRateChanged()
        {
            EventHandler handler = AudioSampleRateChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void HostNetworkStatusChanged(object sender, EventArgs e)
        {
            RefreshIsOnline();
        }

        private void DomainNameChanged(object sender, NameChangedEventArgs e)
        {
            // The net host's name change is forwarded both as NameChanged and as a partial
            // settings announcement carrying only the name.
            OnNameChanged();

            AnnounceSettings(new DeviceSettings
            {
                Name = Name
            });
        }

        /// <summary>
        /// Given a partial list of device settings, the driver fills in the settings with the appropriate
        /// data for this device.. Implementations should call the base method for this method.
        /// </summary>
        /// <param name="deviceSettings">partial device settings list - never null</param>
        /// <returns>finished device settings list - never null</returns>
        public virtual DeviceSettings FillDeviceSettings(DeviceSettings deviceSettings)
        {
            PriroraAssert.Assert(deviceSettings != null, "deviceSettings != null");

            // Overwrites the identity, name, index, online and direction fields of the supplied
            // object in place and returns the same instance.
            deviceSettings.Id = DeviceId;
            deviceSettings.Classification = Classification;
            deviceSettings.Name = Name;
            deviceSettings.WasAutodetected = WasAutoDetected;
            deviceSettings.Index = IndexOnHost;
            deviceSettings.IsOnline = IsOnline;
            deviceSettings.HostHasRx = SignalFlows.HasFlag(SignalFlows.Rx);
            deviceSettings.HostHasTx = SignalFlows.HasFlag(SignalFlows.Tx);

            return deviceSettings;
        }

        /// <summary>
        /// Apply the specified device settings. For now only name is supported.
        /// This method will eventually be removed when the driver allows clients to set
        /// properties directly.
        /// </summary>
        /// <param name="settingsIndex">index of them device input or output this is for</param>
        /// <param name="settings">device settings to apply - never null</param>
        /// <returns>true if the device settings could be applied and false otherwise</returns>
        public virtual bool ApplySettings(int settingsIndex, object settings)
        {
            PriroraAssert.Assert(settings != null, "settings != null");

            // Non-DeviceSettings objects are rejected with false. Only a non-null Name is applied,
            // and true is returned even if MayRename refuses it or no net host exists.
            DeviceSettings deviceSettings = settings as DeviceSettings;
            if (deviceSettings == null)
            {
                return false;
            }

            string name = deviceSettings.Name;
            if (name != null)
            {
                Name = name;
            }

            return true;
        }

        /// <summary>
        /// tries to get the device firmware versions and returns false otherwise
        /// </summary>
        /// <param name="versionDatas">versions</param>
        /// <returns>true if the firmware versions are available and false otherwise</returns>
        public virtual bool GetFirmwareVersions(out VersionData[] versionDatas)
        {
            versionDatas = null;
            return false;
        }

        /// <summary>
        /// Raised when the firmware versions for the device changes
        /// </summary>
        public event EventHandler<VersionListValueEventArgs> FirmwareVersionsChanged;

        /// <summary>
        /// Invokes the FirmwareVersionsChanged event safely
        /// </summary>
        protected void OnFirmwareVersionsChanged()
        {
            VersionData[] versionDatas;

            // Listeners always get event args. When versions are unavailable the args are built
            // without data.
            VersionListValueEventArgs args =
                GetFirmwareVersions(out versionDatas)
                    ? new VersionListValueEventArgs(versionDatas)
                    : new VersionListValueEventArgs();

            EventHandler<VersionListValueEventArgs> handler = FirmwareVersionsChanged;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// A broadcast event telling clients that this device is integrated
        /// into an environment.
        /// </summary>
        public event EventHandler<DeviceEventArgs> IntegratedIntoEnvironment;

        private void OnIntegratedIntoEnvironment()
        {
            EventHandler<DeviceEventArgs> handler = IntegratedIntoEnvironment;
            if (handler != null)
            {
                handler(this, new DeviceEventArgs(this));
            }
        }

        /// <summary>
        /// Stringification of the device.
        /// </summary>
        public override string ToString()
        {
            string description = string.Format(
                "{0} [\"{1}\"][ID:{2}]", 
                Classification, 
                Name, 
                DeviceId);

            IHostsDevices host = Host;

            if(host == null)
            {
                return string.Format("{0}[{1}]", description, UnhostedDeviceName);
            }

            // The index is shown one-based. For example, IndexOnHost 0 prints as [host.1].
            string hostDescription = string.Format(
                "[{0}.{1}]", 
                host,
                IndexOnHost + 1);

            return string.Format("{0}{1}", description, hostDescription);
        }

        /// <summary>
        /// Returns a more detail stringification of the device and the device's properties
        /// and connection information.
        /// </summary>
        public virtual string ToVerboseString()
        {
            StringBuilder b = new StringBuilder();
            b.AppendLine(ToString());
            // DeviceIOCollections returns a snapshot copy, so the nested enumeration does not hold
            // the list lock.
            foreach (var i in DeviceIOCollections)
            {
                b.AppendLine(i.ToString());
                foreach (var j in i.Inputs)
                {
                    b.AppendLine(j.ToString());
                    foreach (var k in j.DeviceParameters)
                    {
                        b.AppendLine(k.ToString());
                    }
                }
                foreach (var j in i.Outputs)
                {
                    b.AppendLine(j.ToString());
                    foreach (var k in j.DeviceParameters)
                    {
                        b.AppendLine(k.ToString());
                    }
                }
            }
            return b.ToString();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // Handlers are dropped first so the state changes made during teardown below
                    // notify no one.
                    IntegratedIntoEnvironment = null;
                    IsOnlineChanged = null;
                    FirmwareVersionsChanged = null;
                    SettingsChanged = null;
                    SnapshottedSettingsChanged = null;
                    NameChanged = null;

                    Host netHost = NetHost;

                    if (netHost != null)
                    {
                        IEnvironment environment = Environment;
                        if (environment != null)
                        {
                            NetManager netManager = environment.Services.Get<NetManager>();
                            if (netManager != null)
                            {
                                // Deregisters only the host's own address; sub-host, slot and
                                // endpoint domains registered by RegisterIODomains are not
                                // deregistered here.
                                netManager.Domains.Deregister(new[] { netHost.Address });
                            }
                        }

                        // The host is disposed even when no environment or NetManager is found to
                        // deregister it from.
                        netHost.Dispose();
                    }

                    // Disposes every input and output of every stored collection while holding the
                    // list lock, so a concurrent AttachIO waits until disposal finishes.
                    lock (m_deviceIOCollections)
                    {
                        m_deviceIOCollections.SelectMany(x => x.Inputs)
                            .DisposeAll();
                        m_deviceIOCollections.SelectMany(x => x.Outputs)
                            .DisposeAll();
                    }

                    // Clearing Environment runs HandleEnvironmentChanged, which does nothing when
                    // Environment is null. The order matters: NetHost is cleared before Host so
                    // UpdateNetStatus finds no net host when Host = null forces IsOnline false.
                    Environment = null;
                    NetHost = null;
                    // Setting Host to null unsubscribes from NetworkStatusChanged and forces
                    // IsOnlineAmbiguous and IsOnline to false, which still raises IsOnlineChanged
                    // and a settings announcement. Handlers were cleared above, so no subscriber
                    // hears it.
                    Host = null;
                }
            }
            finally
            {
                // The base dispose runs even if deregistration or disposal above throws.
                base.Dispose(disposing);
            }
        }
    }
}

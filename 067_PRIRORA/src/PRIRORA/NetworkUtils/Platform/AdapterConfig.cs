/*
 * Tracks one network adapter from detection to ready-for-use, and exposes its hardware and IP
 * settings as copies taken under locks, raising events when they change.
 * InitialiseFromDetectedGuid must run first: it stores the WMI management object and creates the
 * WMI wrapper, and until then CheckAvailabilityStatus only logs an error. CheckAvailabilityStatus
 * refreshes the WMI data and stores the hardware settings. It then either marks the adapter
 * available and reads all settings through ValidateSettings, or escalates repair attempts in
 * FixAdapterStatus up to a limit. Later changes arrive through the IAdapterChangeReceiver methods,
 * which compare against the stored settings and fire events only on a difference. Setters push IP,
 * mask, gateway and DNS values through the WMI wrapper and report failures as user settings
 * errors.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Management;
using PRIRORA.UtilsLib;
namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Class to store and manipulate a network adapter configuration.
    /// This class contains three sets of information.
    /// 1. Hardware configuration. This is obtained using WMI (Windows Management Instrumentation).
    ///    Some of the data can be changed using WMI (see SetAdapterEnabled, DhcpMode, FixedMode etc. on this class),
    ///    but it can also be changed using registry editing tools.
    /// 2. IP configuration. This is obtained from Windows with code calling NetworkInterface.GetAllNetworkInterfaces() and then
    ///    looking for the correct adapter in the returned set. The same steps need to be taken to change these settings.
    /// 3. Hardware error reporting and management using the Windows Device Manager Configuration Manager queries. This will
    ///    detect the cause of failures where the hardware is disabled or physically missing.
    /// </summary>
    public class AdapterConfig : IAdapterChangeReceiver, IHostNetworkInfoProvider
    {
        /// <summary>
        /// Shared by every instance and also handed to each AdapterWmiConfig, so WMI-level messages
        /// share this source name and level.
        /// </summary>
        private static readonly PRIRORA.Severity.SeverityTraceSource trace = new PRIRORA.Severity.SeverityTraceSource("AdapterConfig", SourceLevels.Information);
        /// <summary>
        /// FixAdapterStatus makes repair attempts on calls one to five; the pre-increment makes the
        /// sixth call exceed this and mark the adapter as failed.
        /// </summary>
        private const int maxInitAttempts = 5;
        private AdapterWmiConfig wmiConfig;     // Object to access the corresponding WMI info on the adapter
        /// <summary>
        /// Set at detection and re-read by RefreshAdapterManagementObject; it is disposed and
        /// nulled when a refresh throws, so the next refresh fetches a fresh clone from wmiConfig.
        /// </summary>
        private ManagementObject hwManagementObject;
        private readonly string defaultIpAddr;
        private readonly NetworkInterfaceUtils networkInterfaceUtils = new NetworkInterfaceUtils();

        // locked by ipSettingsLock
        private IpSettings ipSettings;
        /// <summary>
        /// Also held by every public IP setter around the WMI call. C# locks are re-entrant, so
        /// setters can read IpAddress or DhcpMode, which take this lock again, without deadlocking.
        /// </summary>
        private readonly object ipSettingsLock = new object();
        public event EventHandler<IpAddressChangeEventArgs> IpAddressChanged;
        private readonly NetAdapterId adapterId;
        private string guidString;
        private InitState initState;
        private HwSettings hwSettings;
        /// <summary>
        /// Only incremented, in FixAdapterStatus, where its exact value chooses the repair step.
        /// </summary>
        private int initAttempts;

        // these events get updated under hwSettingsLock
        private readonly object hwSettingsLock = new object();
        public event EventHandler<HwSettingsChangeEventArgs> HwSettingsChanged
        {
            // The replay passes through OnHwSettingsChanged, so every existing subscriber is also
            // sent the current settings, not just the one being added.
            add { lock (hwSettingsLock) { hwSettingsChanged += value; OnHwSettingsChanged(CurrentHwSettings); } } // make sure new subscriber is told about any pending info
            remove { lock (hwSettingsLock) { hwSettingsChanged -= value; } }
        }
        private IpSettings clashingIpSettings;
        public event EventHandler<IpSettingsChangeEventArgs> IpSettingsChanged;
        private readonly object availabilityLock = new object();
        public event EventHandler<AdapterAvailabilityEventArgs> AvailabilityChanged
        {
            add
            {
                lock (availabilityLock)
                {
                    availabilityChanged += value;
                    // Replays only when already initialised; a subscriber added earlier hears
                    // nothing until CheckForCorrectHardwareInitialisation raises the event.
                    if (AvailableForUse) // make sure new subscriber is told about any pending info
                    {
                        OnAvailabilityChanged(AvailableForUse);
                    }
                }
            }
            remove { lock (availabilityLock) { availabilityChanged -= value; } }
        }
        /// <summary>
        /// Raised by ReportUserSettingsError after LastUISettingErrorStr has been set, so handlers
        /// can read the message.
        /// </summary>
        public event EventHandler UserSettingsError;
        /// <summary>
        /// Raised on an IP address conflict and when FixAdapterStatus gives up;
        /// LastOperatingSystemSettingsErrorStr holds the text.
        /// </summary>
        public event EventHandler AdapterSettingsError;
        /// <summary>
        /// Raised only from SetSubnetClashStatus when the clash status flips.
        /// </summary>
        public event EventHandler IpSubnetIsClashingChange;

        /// <summary>
        /// Starts with empty hardware settings and IP settings holding the default address, so
        /// property reads work before InitialiseFromDetectedGuid.
        /// </summary>
        public AdapterConfig(NetAdapterId id)
        {
            adapterId = id;
            defaultIpAddr = id == NetAdapterId.Lan ? System.Net.IPAddress.Loopback.ToString() : "0.0.0.0";
            hwSettings = new HwSettings();
            ipSettings = new IpSettings(defaultIpAddr);
        }
        public NetAdapterId Id { get { return adapterId; } }
        public string GuidStr {
            get { return guidString; }
            private set { guidString = value; }
        }
        public InitState State {
            get { return initState; }
            private set { initState = value; }
        }
        private string lastUISettingErrorStr;
        public string LastUISettingErrorStr {
            get { return lastUISettingErrorStr; }
            private set { lastUISettingErrorStr = value; }
        }
        private string lastOsSettingsErrorStr;
        public string LastOperatingSystemSettingsErrorStr { // Message to display on a dashboard if issues with the dashboard host OS network adapter prevents connection to the TDM
            get { return lastOsSettingsErrorStr; }
            private set { lastOsSettingsErrorStr = value; }
        }
        private string ipSubnetClashErrorStr;
        public string IpSubnetClashErrorStr
        {
            get { return ipSubnetClashErrorStr; }
            private set { ipSubnetClashErrorStr = value; }
        }
        /// <summary>
        /// HardwareDetected is true for every state except HardwareNotDetected, including
        /// InitialisationFailed.
        /// </summary>
        public bool HardwareDetected { get { return State != InitState.HardwareNotDetected; } }
        public bool Initialising { get { return State == InitState.DetectedAndInitialising; } }
        public bool AvailableForUse { get { return State == InitState.InitialisedOk; } }
        /// <summary>
        /// Each of these properties copies the whole HwSettings under the lock, so two separate
        /// reads may come from different updates.
        /// </summary>
        public string ConnectionName { get { return CurrentHwSettings.NetConnectionId; } } // S/W configured connection name set on CST host
        public string HardwareName { get { return CurrentHwSettings.Description; } }
        public string PnpDeviceId { get { return CurrentHwSettings.PnpDeviceId; } }
        private bool hasCriticalSettingsError;
        public bool HasCriticalSettingsError {
            get { return hasCriticalSettingsError; }
            private set { hasCriticalSettingsError = value; }
        }
        /// <summary>
        /// Set to local time when CheckForCorrectHardwareInitialisation marks the adapter as
        /// available.
        /// </summary>
        private DateTime? deviceAvailTimeStamp;
        public DateTime? DeviceAvailTimeStamp // Timestamp when first made available for use, null if not available
        {
            get { return deviceAvailTimeStamp; }
            private set { deviceAvailTimeStamp = value; }
        }
        private bool ipSubnetIsClashing;
        public bool IpSubnetIsClashing {
            get { return ipSubnetIsClashing; }
            private set { ipSubnetIsClashing = value; }
        }
        public IpSettings CurrentIpSettings
        {
            get
            {
                // The copy lets callers read or change fields without holding the lock and without
                // touching the stored object.
                lock (ipSettingsLock) { return new IpSettings(ipSettings); } // return a copy
            }
        }
        public HwSettings CurrentHwSettings
        {
            get
            {
                lock (hwSettingsLock) { return new HwSettings(hwSettings); } // return a copy
            }
        }
        /// <summary>
        /// wmiConfig is null until InitialiseFromDetectedGuid runs, so this property and the other
        /// members that use wmiConfig directly need that call first.
        /// </summary>
        public bool IsRestarting { get { return wmiConfig.IsRestarting; } }
        public bool Enabled { get { return CurrentHwSettings.Enabled; } }
        public bool MediaConnected { get { return CurrentHwSettings.BoolMediaConnectionStatus; } }
        public string MacAddress { get { return CurrentHwSettings.MacAddress; } }
        public bool IpEnabled { get { return CurrentIpSettings.IpEnabled; } }
        public string IpAddress { get { return CurrentIpSettings.IpAddr; } }
        public string SubNetmask { get { return CurrentIpSettings.NetMask; } }
        public string DnsAddresses { get { return CurrentIpSettings.DnsAddrs; } }
        public string Gateway { get { return CurrentIpSettings.Gateway; } }
        public bool DhcpMode { get { return CurrentIpSettings.DhcpMode; } }
        private event EventHandler<HwSettingsChangeEventArgs> hwSettingsChanged;
        private event EventHandler<AdapterAvailabilityEventArgs> availabilityChanged;

        /// <summary>
        /// The state is set before the locks are taken. Both locks are taken in the order ip then
        /// hw, the same nesting WriteConfigToConsole uses when its property reads take
        /// hwSettingsLock inside ipSettingsLock.
        /// </summary>
        public void InitialiseFromDetectedGuid(string guidStr, ManagementObject mObject)
        {
            trace.TraceEvent(TraceEventType.Verbose, 0, "InitialiseFromDetectedGuid called for adapter {0}", Id);
            State = InitState.DetectedAndInitialising;
            hwManagementObject = mObject;
            lock (ipSettingsLock)
                lock (hwSettingsLock)
                {
                    GuidStr = guidStr;
                    wmiConfig = new AdapterWmiConfig(GuidStr,Id,trace);
                }
        }
        /// <summary>
        /// Polling entry point. With shouldTryToFixBadStatus false it only refreshes settings and
        /// may promote the state. Once the adapter is InitialisedOk, each call just refreshes the
        /// stored hardware settings. All exceptions are logged and swallowed.
        /// </summary>
        public void CheckAvailabilityStatus(bool shouldTryToFixBadStatus)
        {
            trace.TraceEvent(TraceEventType.Verbose, 0, "CheckAvailabilityStatus called for adapter {0}", Id);
            if (null != wmiConfig)
            {
                // retrieve latest status info
                try
                {
                    // Re-reads the WMI object first so GetHwSettings sees current device state; a
                    // failed refresh leaves hwManagementObject null for the next call to replace.
                    RefreshAdapterManagementObject();
                    HwSettings hwSett = wmiConfig.GetHwSettings(hwManagementObject);
                    // Stores a copy of the full settings under hwSettingsLock, as notifications do.
                    UpdateHwSettings(new HwSettings(hwSett));
                    trace.TraceEvent(TraceEventType.Verbose, 0, "CheckAvailabilityStatus got device info: {0}", hwSett);
                    if (State != InitState.InitialisedOk)
                    {
                        if (CheckForCorrectHardwareInitialisation(hwSett))
                        {
                            // Runs on the call that promotes the state; it registers with the
                            // settings watcher and reads the full hardware and IP settings.
                            ValidateSettings();
                        }
                        else if (shouldTryToFixBadStatus)
                        {
                            FixAdapterStatus(hwSett);
                        }
                    }
                }
                catch (Exception e)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "CheckAvailabilityStatus exception {0}", e);
                }
            }
            else
            {
                trace.TraceEvent(TraceEventType.Error, 0, "CheckAvailabilityStatus: the hardware for \"{0}\" is not detected yet!", Id);
            }
        }
        /// <summary>
        /// Needs both ConfigManagerErrCode DeviceOk and Availability RunningOrFullPower. The state
        /// is set before the event so handlers see AvailableForUse as true.
        /// </summary>
        private bool CheckForCorrectHardwareInitialisation(HwSettings hwSett)
        {
            if (hwSett.ConfigManagerErrCode == ConfigManagerErrorCode.DeviceOk && hwSett.Availability == DeviceAvailablity.RunningOrFullPower)
            {
                State = InitState.InitialisedOk;
                // Holding availabilityLock serialises this event with the AvailabilityChanged
                // adder, which checks AvailableForUse under the same lock.
                lock (availabilityLock)
                {
                    trace.TraceEvent(TraceEventType.Verbose, 0, "CheckForCorrectHardwareInitialisation marking adapter {0} as available", Id);
                    DeviceAvailTimeStamp = DateTime.Now;
                    OnAvailabilityChanged(AvailableForUse);
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Only logs; nothing is changed or raised. It relies on ValidateSettings having just
        /// refreshed both settings objects.
        /// </summary>
        private void ValidateInitialSettings()
        {
            trace.TraceEvent(TraceEventType.Information, 0, "Interface '{0}' ({1}) initialised with {2} IP [\"{3}\" \"{4}\"] and connection state \"{5}\"",
                Id, ConnectionName, ipSettings.DhcpMode ? "DHCP" : "Static", ipSettings.IpAddr, ipSettings.NetMask, hwSettings.MediaConnectionStatus);
            if (hwSettings.ConfigManagerErrCode != ConfigManagerErrorCode.DeviceOk)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "ValidateInitialSettings: adapter {0} has config manager error code of {1}", Id, hwSettings.ConfigManagerErrCode);
            }
            if (hwSettings.LastErrorCode != 0)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "ValidateInitialSettings: adapter {0} has logical device error code of {1} '{2}'", Id, hwSettings.LastErrorCode, hwSettings.ErrorDescription);
            }
            if ((Id == NetAdapterId.Lan) && (!ipSettings.IpEnabled))
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "ValidateInitialSettings: IP not enabled for adapter {0}", Id);
            }
            // A Lan address equal to loopback means either the OS reported it or ValidateIpAddress
            // replaced an illegal address with it.
            if ((Id == NetAdapterId.Lan) && ipSettings.IpAddr.Equals(defaultIpAddr))
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "ValidateInitialSettings: adapter {0} initialised with default IP address {1}", Id, ipSettings.IpAddr);
            }
        }
        /// <summary>
        /// Called by the settings watcher. A promotion here raises AvailabilityChanged but, unlike
        /// CheckAvailabilityStatus, does not call ValidateSettings.
        /// </summary>
        void IAdapterChangeReceiver.HardwareSettingsChanged(HwSettings hwSett)
        {
            if (State != InitState.InitialisedOk)
            {
                CheckForCorrectHardwareInitialisation(hwSett);
            }
            // Runs after the availability check, so for one notification AvailabilityChanged fires
            // before HwSettingsChanged.
            UpdateHwSettings(hwSett);
        }
        void IAdapterChangeReceiver.IpSettingsChanged(IpSettings ipSett)
        {
            UpdateIpSettings(ipSett);
        }
        /// <summary>
        /// Change detection rests on HwSettings.Equals. The caller's object itself is stored, so
        /// callers must not modify it afterwards. Handlers get a separate copy and run outside the
        /// lock.
        /// </summary>
        private void UpdateHwSettings(HwSettings hwSett)
        {
            bool changed = false;
            lock (hwSettingsLock)
            {
                changed = (!hwSettings.Equals(hwSett));
                if (changed)
                {
                    hwSettings = hwSett;
                }
            }
            if (changed)
            {
                OnHwSettingsChanged(new HwSettings(hwSett));
            }
        }
        private void UpdateIpSettings(IpSettings ipSett)
        {
            bool changed = false;
            string oldIpAddr = ipSettings.IpAddr;
            ipSett.IpAddr = ValidateIpAddress(ipSett.IpAddr);
            string newIpAddr = ipSett.IpAddr;
            lock (ipSettingsLock)
            {
                // Runs on every notification, even an unchanged one, so a lasting conflict raises
                // AdapterSettingsError each time the watcher reports.
                CheckIpSettingsErrors(ipSett);
                changed = (!ipSettings.Equals(ipSett));
                if (changed)
                {
                    ipSettings = ipSett;
                }
            }
            if (changed)
            {
                // Handlers run outside the lock with their own copy.
                OnIpSettingsChanged(new IpSettings(ipSett));
                CheckForIpAddressChange(oldIpAddr, newIpAddr);
            }
        }
        /// <summary>
        /// A notification without a conflict sets HasCriticalSettingsError false and empties the OS
        /// error string, including a message set by FixAdapterStatus.
        /// </summary>
        private void CheckIpSettingsErrors(IpSettings ipSett)
        {
            HasCriticalSettingsError = ipSett.HasIpAddressConflict;
            if (HasCriticalSettingsError)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "IP address conflict detected for {0} IP='{1}'", Id, ipSett.UnvalidatedIpAddress);
                LastOperatingSystemSettingsErrorStr = "IP address conflict detected for " + Id.ToDescription() + ", please reconfigure IP settings and restart.";
                OnAdapterSettingsError();
            }
            else
            {
                LastOperatingSystemSettingsErrorStr = "";
            }
            // Multiple addresses are logged only; IpAddr has already been reduced to the single
            // validated value.
            if (ipSett.HasMultipleIpAddresses)
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "Multiple IP addresses detected for {0} (addresses='{1}')", Id, ipSett.UnvalidatedIpAddress);
            }
        }
        /// <summary>
        /// Plain string inequality, so equal text in different objects raises no event.
        /// </summary>
        private void CheckForIpAddressChange(string oldIpAddr, string newIpAddr) // check for events
        {
            if (newIpAddr != oldIpAddr)
                OnIpAddressChanged(oldIpAddr, newIpAddr);
        }
        /// <summary>
        /// Escalation for DeviceCannotStart or InvalidOrError: attempts 1, 4 and 5 restart the
        /// adapter by its PnP id. Attempt 2 disables, re-enables and then restarts it. Attempt 3
        /// restarts a fixed USB device only when the adapter's PnP id contains "USB", and does
        /// nothing otherwise. A disabled device is re-enabled on each of attempts 1 to 5. Other
        /// error codes are only logged.
        /// </summary>
        private void FixAdapterStatus(HwSettings hwSett)
        {
            if (++initAttempts > maxInitAttempts)
            {
                State = InitState.InitialisationFailed;
                trace.TraceEvent(TraceEventType.Error, 0, "FixAdapterStatus: giving up on adapter {0} after {1} initialisation attempts. Settings are: {2}", Id, maxInitAttempts, hwSett);
                // The state is not InitialisedOk, so later checks still run: recovered hardware
                // can still be promoted, and each further fix attempt repeats this error and
                // event.
                HasCriticalSettingsError = true;
                LastOperatingSystemSettingsErrorStr = string.Format("An error occurred when setting up the {0} network adapter, you must restart the system to clear this problem", Id.ToDescription());
                OnAdapterSettingsError();
            }
            else
            {
                if (hwSett.Availability != DeviceAvailablity.RunningOrFullPower)
                {
                    trace.TraceEvent(TraceEventType.Warning, 0, "FixAdapterStatus: adapter {0} has DeviceAvailablity '{1}'", Id, hwSett.Availability);
                }
                if (hwSett.ConfigManagerErrCode != ConfigManagerErrorCode.DeviceOk)
                {
                    trace.TraceEvent(TraceEventType.Warning, 0, "FixAdapterStatus: adapter {0} has ConfigManagerErrorCode '{1}'", Id, hwSett.ConfigManagerErrCode);
                }

                if (hwSett.ConfigManagerErrCode == ConfigManagerErrorCode.DeviceIsDisabled)
                {
                    trace.TraceEvent(TraceEventType.Warning, 0, "FixAdapterStatus: re-enabling adapter {0} that is disabled", Id);
                    SetAdapterEnabled(true);
                }
                else if (hwSett.ConfigManagerErrCode == ConfigManagerErrorCode.DeviceCannotStart || hwSett.ConfigManagerErrCode == ConfigManagerErrorCode.InvalidOrError)
                {
                    if (2 == initAttempts)
                    {
                        trace.TraceEvent(TraceEventType.Warning, 0, "FixAdapterStatus: disabling and re-enabling adapter {0} with error state '{1}'", Id, hwSett.ConfigManagerErrCode);
                        SetAdapterEnabled(false);
                        SetAdapterEnabled(true);
                    }
                    if (3 == initAttempts)
                    {
                        // Reads the stored hardware settings rather than hwSett;
                        // CheckAvailabilityStatus has just stored the same data, so they agree
                        // there.
                        if (PnpDeviceId.Contains("USB"))
                        {
                            trace.TraceEvent(TraceEventType.Warning, 0, "FixAdapterStatus: restarting root hub for USB adapter {0} with error state '{1}'", Id, hwSett.ConfigManagerErrCode);
                            // Passes a fixed PnP device id rather than this adapter's own id.
                            ConfigDspAdapter.RestartAdapter(@"USB\VID_2109&PID_2811\");
                        }
                    }
                    else
                    {
                        trace.TraceEvent(TraceEventType.Warning, 0, "FixAdapterStatus: trying to re-initialise adapter {0} with error state '{1}'", Id, hwSett.ConfigManagerErrCode);
                        ConfigDspAdapter.RestartAdapter(hwSett.PnpDeviceId);
                    }
                }
            }
        }
        /// <summary>
        /// Errors never propagate. If fetching a clone throws, the field stays null and there is
        /// nothing to dispose.
        /// </summary>
        private void RefreshAdapterManagementObject()
        {
            // refresh the management object
            try
            {
                if (null == hwManagementObject)
                {
                    trace.TraceEvent(TraceEventType.Warning, 0, "RefreshAdapterManagementObject: getting new WMI data for {0}", Id);
                    hwManagementObject = wmiConfig.GetHardwareManagementObjectClone();
                }
                hwManagementObject.Get();
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "RefreshAdapterManagementObject for {0} threw {1}", Id, e);
                if (null != hwManagementObject)
                {
                    hwManagementObject.Dispose();
                    hwManagementObject = null;
                }
            }
        }
        /// <summary>
        /// Subscribing and reading happen under ipSettingsLock, where UpdateIpSettings stores new
        /// values, so the returned address matches the stored settings at registration.
        /// </summary>
        public string RegisterForIpAddressChanges(EventHandler<IpAddressChangeEventArgs> args)
        {
            lock (ipSettingsLock)
            {
                IpAddressChanged += args;
                return IpAddress;
            }
        }
        /// <summary>
        /// Registers this object as a change receiver and reads hardware settings through wmiConfig
        /// and IP settings by GUID through NetworkInterface data, before logging. If a read throws,
        /// the registration stays in place and the exception is only logged.
        /// </summary>
        private void ValidateSettings()
        {
            try
            {
                Singleton<SettingsChangeWatcher>.Instance.AddChangeReceiver(this);

                // Read all the settings
                UpdateHwSettings(wmiConfig.GetHwSettings());
                UpdateIpSettings(networkInterfaceUtils.GetIpSettings(GuidStr));
                ValidateInitialSettings();
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "ValidateSettings exception {0}", e);
            }
        }

        // guard against invalid IP addresses that can be caused externally when renewing lease
        private string ValidateIpAddress(string ipAddr)
        {
            return IpAddressUtils.IsLegalAdapterIpv4Address(ipAddr) ? ipAddr : defaultIpAddr;
        }
        /// <summary>
        /// Failures are only traced; unlike the IP setters, no user settings error is raised.
        /// </summary>
        public void SetAdapterEnabled(bool enabled)
        {
            try
            {
                wmiConfig.SetAdapterEnabled(enabled);
            }
            catch (Exception e)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "SetAdapterEnabled adapter {0}: exception {1}", Id, e);
            }
        }
        /// <summary>
        /// The check uses the stored settings, which change only through watcher notifications. The
        /// gateway is set to the current IP first, and the adapter is restarted only when WMI
        /// reports that DHCP mode was set.
        /// </summary>
        public void SetDhcpMode()
        {
            lock(ipSettingsLock)
                if (!DhcpMode) // ignore if already in DHCP mode
                {
                    try
                    {
                        wmiConfig.SetFixedGateway(IpAddress); // set gateway before entering DHCP mode
                        if (wmiConfig.SetDhcpMode())
                        {
                            wmiConfig.Restart();                // we have changed an IP attribute, restart the adapter
                        }
                        else
                        {
                            ReportUserSettingsError("Failed to set DHCP mode");
                        }
                    }
                    catch (Exception e)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, "SetDhcpMode adapter {0}: exception {1}", Id, e);
                        ReportUserSettingsError("Failed to set DHCP mode");
                    }
                }
        }
        /// <summary>
        /// Nulls pass straight to the WMI wrapper, which fills in defaults. On success the watcher
        /// is forced to re-read, so the stored settings and events update before this returns.
        /// DhcpMode is not checked here.
        /// </summary>
        public void SetFixedMode(string ipAddress=null, string netMask=null)
        {
            lock (ipSettingsLock)
            {
                try
                {
                    trace.TraceEvent(TraceEventType.Verbose, 0, "SetFixedMode on adapter {0} with IP={1} mask={2}", Id, !String.IsNullOrWhiteSpace(ipAddress) ? ipAddress : "null",
                                                                                                                            !String.IsNullOrWhiteSpace(netMask) ? netMask : "null"); 
                    if (!wmiConfig.SetFixedMode(ipAddress, netMask))
                    {
                        ReportUserSettingsError("Failed to set Fixed mode");
                    }
                    else
                    {
                        Singleton<SettingsChangeWatcher>.Instance.ForceCheckForSettingsChanges();
                    }
                }
                catch (Exception e)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "SetFixedMode adapter {0}: exception {1}", Id, e);
                    ReportUserSettingsError("Failed to set Fixed mode");
                }
            }
        }
        /// <summary>
        /// The lock keeps the mask read and the write together; SetFixedMode takes the same lock
        /// again.
        /// </summary>
        public void SetFixedIpAddress(string ipAddr) 
        {
            lock (ipSettingsLock)
            {
                SetFixedMode(ipAddr, SubNetmask); // if netmask is null it will be set to default (0xffffff00)
            };
        }
        /// <summary>
        /// Same pattern as SetFixedIpAddress, keeping the current address.
        /// </summary>
        public void SetFixedNetmask(string netMaskAddr)
        {
            lock (ipSettingsLock)
            {
                SetFixedMode(IpAddress, netMaskAddr); // if IP address is null it will be set to current
            };
        }
        /// <summary>
        /// In DHCP mode this does nothing and reports no error.
        /// </summary>
        public void ClearGateway()
        {
            lock (ipSettingsLock)
            {
                if (!DhcpMode)  // make it the same as IP address
                {
                    SetFixedGateway(IpAddress);
                }
            }
        }
        public void SetFixedGateway(string gatewayAddr)
        {
            lock (ipSettingsLock)
            {
                if (String.IsNullOrWhiteSpace(gatewayAddr) || gatewayAddr.StartsWith("0."))   // make it the same as IP address if not valid
                {
                    gatewayAddr = IpAddress;
                }
                try
                {
                    if (!wmiConfig.SetFixedGateway(gatewayAddr))    // this does not need a restart
                    {
                        ReportUserSettingsError("Failed to set gateway address");
                    }
                    else
                    {
                        Singleton<SettingsChangeWatcher>.Instance.ForceCheckForSettingsChanges();          // Set IP addresses now, so we dont exit this function with the clash UI not working
                    }
                }
                catch (Exception e)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "SetFixedGateway adapter {0}: exception {1}", Id, e);
                    ReportUserSettingsError("Failed to set gateway address");
                }
            }
        }
        /// <summary>
        /// In DHCP mode the change is refused with a user error unless forceChange is set. Unlike
        /// the gateway and fixed-mode setters, success does not force a watcher check.
        /// </summary>
        public void SetFixedDns(string[] dnsAddrs, bool forceChange=false)
        {
            lock (ipSettingsLock)
            {
                try
                {
                    if (!DhcpMode || forceChange)
                    {
                        if (!wmiConfig.SetFixedDns(dnsAddrs))   // this does not need a restart
                        {
                            ReportUserSettingsError("Failed to set DNS address");
                        }
                    }
                    else
                    {
                        ReportUserSettingsError("Cannot set DNS address when in DHCP");
                    }
                }
                catch (Exception e)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "SetFixedDns adapter {0}: exception {1}", Id, e);
                    ReportUserSettingsError("Failed to set DNS address");
                }
            }
        }
        /// <summary>
        /// Queries WMI live instead of the stored settings; exceptions propagate to the caller.
        /// </summary>
        public ConfigManagerErrorCode GetConfigManagerErrorCode()
        {
            return wmiConfig.GetConfigManagerErrorCode();
        }
        /// <summary>
        /// Acts only when the status flips, so a repeat call with the same status but a new message
        /// leaves the old message. Unlike the other events, the clash event is raised while
        /// ipSettingsLock is held.
        /// </summary>
        public void SetSubnetClashStatus(bool newClashStatus, string clashReasonMessage)
        {
            lock (ipSettingsLock)
            {
                if (IpSubnetIsClashing != newClashStatus)
                {
                    // The snapshot records the settings in force when the clash started and is
                    // cleared when it ends.
                    clashingIpSettings = newClashStatus ? CurrentIpSettings : null;
                    IpSubnetIsClashing = newClashStatus; // no new lease, so do not update the timestamp
                    IpSubnetClashErrorStr = clashReasonMessage;
                    OnIpSubnetIsClashingChange();
                }
            }
        }

        #region Event Triggers
        /// <summary>
        /// Each trigger copies the delegate to a local first, so an unsubscribe between the null
        /// check and the call cannot make the call hit null.
        /// </summary>
        private void OnIpSettingsChanged(IpSettings ipSett)
        {
            EventHandler<IpSettingsChangeEventArgs> tempHandler = IpSettingsChanged;
            if (tempHandler != null)
            {
                trace.TraceEvent(TraceEventType.Verbose, 0, "Adapter {0} IpSettingsChanged event fired", Id);
                tempHandler(this, new IpSettingsChangeEventArgs { NewIpSettings = ipSett });
            }
        }
        private void OnIpAddressChanged(string oldIpAddr, string newIpAddr)
        {
            EventHandler<IpAddressChangeEventArgs> tempHandler = IpAddressChanged;
            if (tempHandler != null)
            {
                trace.TraceEvent(TraceEventType.Verbose, 0, "Adapter {0} IpAddressChanged event fired {1} => {2}", Id, oldIpAddr, newIpAddr);
                tempHandler(this, new IpAddressChangeEventArgs(oldIpAddr, newIpAddr));
            }
        }
        /// <summary>
        /// Called under hwSettingsLock from the event adder and outside it from UpdateHwSettings.
        /// </summary>
        private void OnHwSettingsChanged(HwSettings hwSett)
        {
            EventHandler<HwSettingsChangeEventArgs> tempHandler = hwSettingsChanged;
            if (tempHandler != null)
            {
                trace.TraceEvent(TraceEventType.Verbose, 0, "Adapter {0} Hardware change event fired", Id);
                tempHandler(this, new HwSettingsChangeEventArgs { NewHwSettings = hwSett });
            }
        }
        /// <summary>
        /// Every call in this class passes true, since it is raised only when or while the state is
        /// InitialisedOk.
        /// </summary>
        private void OnAvailabilityChanged(bool availability)
        {
            EventHandler<AdapterAvailabilityEventArgs> tempHandler = availabilityChanged;
            if (tempHandler != null)
            {
                trace.TraceEvent(TraceEventType.Information, 0, "Adapter {0} availability change event fired (availability={1})", Id, availability);
                tempHandler(this, new AdapterAvailabilityEventArgs(availability));
            }
        }
        private void OnUserSettingsError()
        {
            EventHandler tempHandler = UserSettingsError;
            if (tempHandler != null)
            {
                trace.TraceEvent(TraceEventType.Verbose, 0, "Adapter {0} UserSettingsError event fired", Id);
                tempHandler(this, EventArgs.Empty);
            }
        }
        private void OnAdapterSettingsError()
        {
            EventHandler tempHandler = AdapterSettingsError;
            if (tempHandler != null)
            {
                trace.TraceEvent(TraceEventType.Verbose, 0, "Adapter {0} AdapterSettingsError event fired", Id);
                tempHandler(this, EventArgs.Empty);
            }
        }
        private void OnIpSubnetIsClashingChange()
        {
            EventHandler tempHandler = IpSubnetIsClashingChange;
            if (tempHandler != null)
            {
                trace.TraceEvent(TraceEventType.Verbose, 0, "Adapter {0} IpSubnetIsClashingChange event fired", Id);
                tempHandler(this, EventArgs.Empty);
            }
        }
        #endregion
        /// <summary>
        /// The message is stored before the event fires, for example "Failed to set DNS address ("
        /// + Id.ToDescription() + " network interface)".
        /// </summary>
        private void ReportUserSettingsError(string msg)
        {
            LastUISettingErrorStr = msg + " (" + Id.ToDescription() + " network interface)";
            trace.TraceEvent(TraceEventType.Error, 0, "Adapter {0} UserSettingsError \"{1}\"", Id, msg);
            OnUserSettingsError();
        }
        /// <summary>
        /// Each property read takes its own copy; the outer lock only keeps IP setters from running
        /// in between.
        /// </summary>
        public void WriteConfigToConsole()
        {
            lock (ipSettingsLock)
            {
                System.Console.WriteLine("Adapter type : " + Id);
                System.Console.WriteLine("InitState    : {0}", State);
                System.Console.WriteLine("Subnet clash : {0}", IpSubnetIsClashing);
                System.Console.WriteLine("System Name  : " + ConnectionName);
                System.Console.WriteLine("Hardware     : " + HardwareName);
                System.Console.WriteLine("GUID         : " + GuidStr);
                System.Console.WriteLine("PnP ID       : " + PnpDeviceId);
                System.Console.WriteLine("Enabled      : " + Enabled.ToString());
                System.Console.WriteLine("Mode         : {0}", DhcpMode ? "DHCP" : "FIXED");
                System.Console.WriteLine("Media state  : {0}", MediaConnected ? "Connected" : "Not connected or unknown");
                System.Console.WriteLine("IP Enabled   : {0}", IpEnabled ? "YES" : "NO");
                System.Console.WriteLine("IP address   : {0}", IpAddress ?? "none");
                System.Console.WriteLine("subnet mask  : {0}", SubNetmask ?? "none");
                System.Console.WriteLine("DNS address  : {0}", DnsAddresses ?? "none");
                System.Console.WriteLine("Gateway      : {0}", Gateway ?? "none");
                System.Console.WriteLine("Device info  : \n{0}", CurrentHwSettings);
            }
        }
        /// <summary>
        /// Requires InitialiseFromDetectedGuid to have created wmiConfig.
        /// </summary>
        public void WriteWmiInfoToConsole()
        {
            wmiConfig.WriteWmiHarwareInfoToConsole();
            wmiConfig.WriteWmiConfigInfoToConsole();
        }
        public override string ToString()
        {
            return (String.Format("{0,14} {1,15} {2} '{3}' '{4}'", Id, IpAddress ?? "No IP Addr", MediaConnected ? "   Connected" : "Disconnected", HardwareName, ConnectionName));
        }

    }
}

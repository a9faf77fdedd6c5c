/*
 * Listens for system network change events and, on each one or on request, rescans adapters and
 * reports differences to registered receivers. Receivers are kept in one dictionary keyed by their
 * GuidStr. The hardware scan matches them against physical Win32_NetworkAdapter instances read
 * through WMI, and the configuration scan matches them against NetworkInterface.Id values. In both
 * scans the fresh settings are compared with what the receiver currently reports, each differing
 * field is traced, and the whole new value is passed to the receiver. One lock covers registration
 * and both scans, so scans never overlap and the dictionary never changes during one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// This class periodically checks for changes in the system state of network adapters.
    /// This is notmally due to a user connecting or disconnecting the cable.
    /// In this case, all network applications have the opportunity to switch the path of outbound ITS traffic.
    /// </summary>
    public class SettingsChangeWatcher : Singleton<SettingsChangeWatcher>
    {
        /// <summary>
        /// WMI query to retrieve configuration data.
        /// </summary>
        private const string Filter = @"SELECT * FROM Win32_NetworkAdapterConfiguration";

        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("SettingsChangeWatcher", SourceLevels.Information);

        /// <summary>
        /// WMI query to retrieve hardware data.
        /// </summary>
        private const string Item = @"SELECT * FROM Win32_NetworkAdapter WHERE PhysicalAdapter=""True""";

        /// <summary>
        /// Collection of all the adapters in the system.
        /// </summary>
        private readonly Dictionary<string, IAdapterChangeReceiver> _adapters; // [GUID, Reference]

        /// <summary>
        /// Reads the IP settings of one NetworkInterface for the configuration scan; a null result
        /// is traced as an error for that adapter and is not reported as a change.
        /// </summary>
        private readonly NetworkInterfaceUtils _networkInterfaceUtils = new NetworkInterfaceUtils();

        /// <summary>
        /// Guards _adapters. Dictionary does not support adding and reading at once, and checks run
        /// on other threads, such as the Task.Run pool thread used by the forced check.
        /// </summary>
        private readonly object _addAccessLock = new object();

        /// <summary>
        /// Subscribes to the static NetworkChange events on construction, so checks can start as
        /// soon as an instance exists; receivers added later are picked up on the next check
        /// because each scan reads the dictionary afresh.
        /// </summary>
        public SettingsChangeWatcher()
        {
            _adapters = new Dictionary<string, IAdapterChangeReceiver>();
            NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
            NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
        }

        /// <summary>
        /// Adds an adapter to the list of ones we are monitoring for settings changes.
        /// </summary>
        /// <param name="receiver"></param>
        public void AddChangeReceiver(IAdapterChangeReceiver receiver)
        {
            // A second receiver with an already registered GuidStr is traced as an error and
            // dropped; the first one stays registered and keeps getting updates.
            lock (_addAccessLock)
            {
                if (!_adapters.ContainsKey(receiver.GuidStr))
                {
                    _adapters.Add(receiver.GuidStr, receiver);
                }
                else
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Cannot add duplicate adapter with GUID {0}", receiver.GuidStr);
                }
            }
        }

        /// <summary>
        /// Forces a test for system settings change, if for example, we know the change has already happened.
        /// </summary>
        public void ForceCheckForSettingsChanges()
        {
            // Returns at once and runs the scan on a pool thread; the scan still takes the lock,
            // so it waits behind any scan already in progress.
            Task.Run(new Action(ForceCheckAction));
        }

        /// <summary>
        /// An availability change triggers the same full scan as an address change; IsAvailable is
        /// only traced.
        /// </summary>
        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            ThreadManager.AddAndSetDebugName("Network Adapter Availability Change");
            Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "OnNetworkAvailabilityChanged available={0}", e.IsAvailable);
            CheckForSettingsChanges();
            ThreadManager.ClearDebugName();
        }

        /// <summary>
        /// The event carries no detail about which interface changed, so every registered adapter
        /// is compared.
        /// </summary>
        private void OnNetworkAddressChanged(object sender, EventArgs e)
        {
            ThreadManager.AddAndSetDebugName("Network Adapter Settings Change");
            Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "OnNetworkAddressChanged");
            CheckForSettingsChanges();
            ThreadManager.ClearDebugName();
        }

        private void CheckForSettingsChanges()
        {
            // The hardware scan runs before the configuration scan, with both inside one lock: a
            // receiver added during a check waits until both finish, and two triggers arriving
            // together run one after the other.
            lock (_addAccessLock)
            {
                ScanAdaptersForHardwareChanges();
                ScanAdaptersForConfigChanges();
            }
        }

        private void ScanAdaptersForHardwareChanges()
        {
            try
            {
                // TickCount wraps, but int subtraction is unchecked by default, so elapsed time
                // still comes out right: a start of 2147483600 and a later reading of -2147483596
                // give 100.
                int tickStart = Environment.TickCount;
                var scope = new ManagementScope(@"\\.\ROOT\cimv2");
                if (!LifetimeManagement.ApplicationHasBegunShuttingDown)
                {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, new ObjectQuery(Item)))
                    {
                        // Only instances with PhysicalAdapter true are returned, so a registered
                        // adapter that WMI does not mark as physical never gets hardware updates
                        // from this scan.
                        foreach (ManagementObject obj in searcher.Get())
                        {
                            // The dictionary is probed with the GUID string read from WMI, so a
                            // receiver's GuidStr must be in exactly that form to match.
                            string q = AdapterWmiUtils.GetGuidStr(obj);
                            IAdapterChangeReceiver receiver;
                            if (_adapters.TryGetValue(q, out receiver))
                            {
                                Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Got guid = {0} for adapter id {1}", receiver.GuidStr, receiver.Id);
                                HwSettings hwSettings = AdapterWmiUtils.GetHwSettings(obj);
                                TestForHwChange(receiver, hwSettings);
                            }
                        }
                    }
                }
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "CheckForAdapterHardwareChanges took {0}", Environment.TickCount - tickStart);
            }
            catch (Exception ex)
            {
                // A failure here, including one thrown by a receiver's handler, stops the hardware
                // checks for the remaining adapters in this pass, but it is swallowed, so the
                // configuration scan still runs.
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "CheckForAdapterHardwareChanges: Exception {0}", ex);
            }
        }

        private void ScanAdaptersForConfigChanges()
        {
            try
            {
                int tickStart = Environment.TickCount;
                // for each physical adapter
                //  if adapter is for current service instance
                //      check for IP settings change
                foreach (NetworkInterface i in NetworkInterface.GetAllNetworkInterfaces())
                {
                    // This scan probes with NetworkInterface.Id, not the WMI GUID, so a receiver
                    // only gets IP updates when its GuidStr is the same string as its interface's
                    // Id.
                    if(_adapters.ContainsKey(i.Id))
                    {
                        Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Checking IP settings for \"{0} {1}\"", i.Name, i.Description);
                        IpSettings settings = _networkInterfaceUtils.GetIpSettings(i);
                        // When the settings cannot be read, nothing is reported to the receiver,
                        // and its recorded settings stay as they were.
                        if (settings != null)
                        {
                            // This lookup finds the same receiver that ContainsKey matched,
                            // because the lock blocks any addition during the scan.
                            TestForIpSettingsChange(_adapters[i.Id], settings);
                        }
                        else
                        {
                            Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "CheckForAdapterIpSettingsChanges: Could not get IP settings for {0}", i.Name);
                        }
                    }
                }
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "CheckForAdapterIpSettingsChanges took {0}", Environment.TickCount - tickStart);
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "CheckForAdapterIpSettingsChanges: Exception {0}", ex);
            }
        }

        /// <summary>
        /// The watcher keeps no copy of its own. It compares with receiver.CurrentHwSettings, so
        /// the same difference is reported on every scan until that property returns settings equal
        /// to the new ones.
        /// </summary>
        private void TestForHwChange(IAdapterChangeReceiver receiver, HwSettings hwSettings)
        {
            HwSettings recorded = receiver.CurrentHwSettings;
            // Equals alone decides whether the receiver is called. The checks below only choose
            // which trace lines to write, so if Equals sees a difference in a field not listed,
            // the receiver is still called with only the summary line traced.
            if (!hwSettings.Equals(recorded))
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "HwChange change detected for {0}", hwSettings.NetConnectionId);
                // report individual changes
                if (hwSettings.Enabled != recorded.Enabled)
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Adapter '{0}' Enabled change from \"{1}\" to \"{2}\"", receiver.Id, recorded.Enabled, hwSettings.Enabled);
                }
                if (hwSettings.MediaConnectionStatus != recorded.MediaConnectionStatus)
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Adapter '{0}' media state change from \"{1}\" to \"{2}\"", receiver.Id, recorded.MediaConnectionStatus.GetUserDescription(), hwSettings.MediaConnectionStatus.GetUserDescription());
                }
                if (hwSettings.LastErrorCode != recorded.LastErrorCode)
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Adapter '{0}' last error code change from \"{1}\" to \"{2}\"", receiver.Id, recorded.LastErrorCode, hwSettings.LastErrorCode);
                }
                if (hwSettings.ConfigManagerErrCode != recorded.ConfigManagerErrCode)
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Adapter '{0}' config manager error code change from \"{1}\" to \"{2}\"", receiver.Id, recorded.ConfigManagerErrCode, hwSettings.ConfigManagerErrCode);
                }
                if (hwSettings.ErrorDescription != recorded.ErrorDescription)
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Adapter '{0}' last error description change from \"{1}\" to \"{2}\"", receiver.Id, recorded.ErrorDescription, hwSettings.ErrorDescription);
                }

                // report safe hw settings copy as a block
                receiver.HardwareSettingsChanged(hwSettings);
            }
        }

        private void TestForIpSettingsChange(IAdapterChangeReceiver receiver, IpSettings settings)
        {
            // compare to recorded changes
            IpSettings oldSettings = receiver.CurrentIpSettings;
            // As with hardware, the result depends only on Equals against
            // receiver.CurrentIpSettings, and the difference repeats on each scan until the
            // receiver reports the new settings.
            if (!settings.Equals(oldSettings))
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "CheckIpSettingsChanged: change detected for {0} old=\"{1}\" new=\"{2}\"", receiver.Id, oldSettings, settings);
                // report individual changes
                if (settings.IpEnabled != oldSettings.IpEnabled)
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Adapter '{0}' IP Enabled change from \"{1}\" to \"{2}\"", receiver.Id, oldSettings.IpEnabled, settings.IpEnabled);
                }
                if (settings.UnvalidatedIpAddress != oldSettings.UnvalidatedIpAddress)
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Adapter '{0}' IP address change from \"{1}\" to \"{2}\"", receiver.Id, oldSettings.UnvalidatedIpAddress, settings.UnvalidatedIpAddress);
                }
                if (settings.NetMask != oldSettings.NetMask)
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Adapter '{0}' IP netmask change from \"{1}\" to \"{2}\"", receiver.Id, oldSettings.NetMask, settings.NetMask);
                }
                if (settings.DnsAddrs != oldSettings.DnsAddrs)
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Adapter '{0}' IP DNS addrs change from \"{1}\" to \"{2}\"", receiver.Id, oldSettings.DnsAddrs, settings.DnsAddrs);
                }
                if (settings.Gateway != oldSettings.Gateway)
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Adapter '{0}' IP gateway change from \"{1}\" to \"{2}\"", receiver.Id, oldSettings.Gateway, settings.Gateway);
                }
                if (settings.DhcpMode != oldSettings.DhcpMode)
                {
                    Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Adapter '{0}' DHCP mode change from \"{1}\" to \"{2}\"", receiver.Id, oldSettings.DhcpMode, settings.DhcpMode);
                }

                // report safe settings copy as a block
                receiver.IpSettingsChanged(settings);
            }
        }

        private void ForceCheckAction()
        {
            try
            {
                // Names the pool thread for debugging; the finally block clears the name even when
                // the check throws.
                ThreadManager.AddAndSetDebugName("Force Check Network Adapter Settings Change");
                CheckForSettingsChanges();
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ForceCheckForSettingsChanges: Exception: {0}", ex);
                // The exception is rethrown only when this flag is set; otherwise the forced check
                // ends after the error trace.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
    }
}

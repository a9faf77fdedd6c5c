/*
 * Reads and changes one physical network adapter through WMI, found by the GUID given at
 * construction. Hardware state (enabled flag, connection status, device error code) comes from
 * Win32_NetworkAdapter, and IP state (static or DHCP address, gateway, DNS) comes from
 * Win32_NetworkAdapterConfiguration. Each public operation runs a fresh query through
 * CreateAndRunQuery and takes the first returned object. It then either parses that object through
 * AdapterWmiUtils or invokes a WMI method on it, where a returnValue of 0 means success. When the
 * GUID is blank or nothing matches, getters fall back to a default value and setters return false.
 */
using System;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using Microsoft.Win32;

using PRIRORA.NetworkUtils;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.Severity;

namespace PRIRORA.NetworkUtils.Platform
{
    public class AdapterWmiConfig
    {
        /// <summary>
        /// Taken with Monitor.TryEnter, which does not block, so a restart requested while another
        /// is running is logged and dropped rather than queued.
        /// </summary>
        private readonly Object restartLock = new Object();

        /// <summary>
        /// CreateAndRunQuery completes this text by appending the GUID in double quotes; the
        /// PhysicalAdapter condition keeps non-physical adapters out of every hardware lookup.
        /// </summary>
        private const string HardwareQueryPrefix = "SELECT * FROM Win32_NetworkAdapter WHERE PhysicalAdapter=\"True\" AND GUID=";
        /// <summary>
        /// Configuration rows are matched by SettingID against the same GUID string used for
        /// hardware queries.
        /// </summary>
        private const string ConfigQueryPrefix = "SELECT * FROM Win32_NetworkAdapterConfiguration WHERE SettingID=";
        /// <summary>
        /// SetFixedMode uses this when the address argument is null, empty or only whitespace.
        /// </summary>
        public const string DefaultStaticIpAddress = "192.168.1.253";
        private readonly SeverityTraceSource trace;
        private readonly NetAdapterId adapterId;
        /// <summary>
        /// If this is empty or whitespace, every query method returns null, so all lookups fall
        /// back to their defaults and all setters return false.
        /// </summary>
        private readonly string adapterGuid;
        /// <summary>
        /// Written only inside AsyncRestartAction: it is true from just after the restart lock is
        /// taken until the disable/enable pair finishes or throws.
        /// </summary>
        private bool isRestarting;

        public AdapterWmiConfig(string adapterGuidStr, NetAdapterId id, SeverityTraceSource trace)
        {
            this.adapterId = id;
            this.trace = trace;
            this.adapterGuid = adapterGuidStr;
        }

        public bool IsRestarting
        {
            get { return isRestarting; }
            private set { this.isRestarting = value; }
        }

        #region Public

        public IpSettings GetIpSettings()
        {
            // Returned unchanged when no configuration object is found, so callers get an all-zero
            // address rather than null; query or parsing exceptions are logged and rethrown.
            IpSettings settings = new IpSettings("0.0.0.0");
            try
            {
                using (WmiQuery query = CreateConfigQuery())
                {
                    if (query != null)
                    {
                        settings = AdapterWmiUtils.GetIpSettings(GetFirstObject(query));
                    }
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetIpSettings failed for {0} with ex {1}", this.adapterId, e);
                throw;
            }
            return settings;
        }

        public HwSettings GetHwSettings()
        {
            HwSettings settings = new HwSettings();
            try
            {
                using (WmiQuery query = CreateHardwareQuery())
                {
                    if (query != null)
                    {
                        settings = AdapterWmiUtils.GetHwSettings(GetFirstObject(query));
                    }
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetHwSettings failed for {0} with ex {1}", this.adapterId, e);
                throw;
            }

            return settings;
        }

        /// <summary>
        /// Lets a caller that already holds an adapter object, such as one from
        /// GetHardwareManagementObjectClone, parse it with the same error logging as the
        /// query-based overload.
        /// </summary>
        public HwSettings GetHwSettings(ManagementObject ob)
        {
            try
            {
                return AdapterWmiUtils.GetHwSettings(ob);
            }
            catch (Exception e)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetHwSettings failed for {0} with ex {1}", this.adapterId, e);
                throw;
            }
        }

        public bool SetAdapterEnabled(bool enabled)
        {

            using (WmiQuery query = CreateHardwareQuery())
            {
                if (query != null)
                {
                    ManagementObject adapterObject = GetFirstObject(query);
                    // If NetEnabled has no value, the adapter is left untouched and the method
                    // falls through to return false.
                    if (adapterObject.GetPropertyValue("NetEnabled") != null)
                    {
                        bool netEnabled = (bool)adapterObject.GetPropertyValue("NetEnabled");
                        // When the adapter is already in the requested state, no method is
                        // invoked, only a warning is logged, and the result is still false, so
                        // false does not always mean a failed change.
                        if (enabled != netEnabled)
                        {
                            // Enable and Disable take no input parameters; the returned
                            // out-parameter object carries the status code, and any non-zero code
                            // is logged.
                            uint e = (uint)adapterObject.InvokeMethod(enabled ? "Enable" : "Disable", null, null)["returnValue"];

                            if (e == 0) { return true; }

                            trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SetAdapterEnabled failed for {0} with code {1}", this.adapterId, e);
                            return false;
                        }
                        else
                        {
                            trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "SetAdapterEnabled adapter {0} is already in state {1}", this.adapterId, enabled);
                        }
                    }
                }
            }

            return false;
        }

        public bool SetFixedMode(string ipAddress = null, string netMask = null)
        {
            // Each value is wrapped in a one-element array because EnableStatic takes address and
            // mask arrays. For example, SetFixedMode(" ", mask) uses DefaultStaticIpAddress with
            // the given mask, and SetFixedMode() uses both defaults. Gateway and DNS are not
            // touched here.
            string[] addresses = string.IsNullOrWhiteSpace(ipAddress) ? new string[] { DefaultStaticIpAddress } : new string[] { ipAddress };
            string[] masks = string.IsNullOrWhiteSpace(netMask) ? new string[] { "255.255.255.0" } : new string[] { netMask };

            return CallEnableStatic(addresses, masks);
        }

        public bool SetDhcpMode()
        {
            using (WmiQuery query = CreateConfigQuery())
            {
                if (query != null)
                {
                    ManagementObject configObject = GetFirstObject(query);
                    // EnableDHCP takes no parameters; the DNS list is cleared only after it
                    // reports 0, and that second call's result is not checked, so success is
                    // judged by EnableDHCP alone.
                    uint e = (uint)configObject.InvokeMethod("EnableDHCP", null, null)["returnValue"];
                    if (e == 0)
                    {
                        // remove static DNS entries
                        configObject.InvokeMethod("SetDNSServerSearchOrder", null);
                        return true;
                    }

                    trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SetDhcpMode EnableDHCP failed for {0} with code {1}", this.adapterId, e);
                    return false;
                }
            }
            return false;
        }

        public bool SetFixedGateway(string gatewayAddr)
        {
            using (WmiQuery query = CreateConfigQuery())
            {
                if (query != null)
                {
                    ManagementObject configObject = GetFirstObject(query);
                    using (ManagementBaseObject parameters = configObject.GetMethodParameters("SetGateways"))
                    {
                        // SetGateways takes one cost metric per gateway, so the single gateway is
                        // paired with a one-element metric array holding cost 1.
                        parameters["DefaultIPGateway"] = new[] { gatewayAddr };
                        int[] costMetric = new int[] { 1 };
                        parameters["GatewayCostMetric"] = costMetric;
                        uint e = (uint)configObject.InvokeMethod("SetGateways", parameters, null)["returnValue"];

                        if (e == 0) { return true; }

                        trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SetFixedGateway failed for {0} with code {1}", this.adapterId, e);
                        return false;
                    }
                }
            }
            return false;
        }

        public bool SetFixedDns(string[] dnsAddrs)
        {
            using (WmiQuery query = CreateConfigQuery())
            {
                if (query != null)
                {
                    ManagementObject configObject = GetFirstObject(query);
                    using (ManagementBaseObject parameters = configObject.GetMethodParameters("SetDNSServerSearchOrder"))
                    {
                        // The array is passed as given and becomes the whole DNS search order,
                        // first entry first.
                        parameters["DNSServerSearchOrder"] = dnsAddrs;
                        uint e = (uint)configObject.InvokeMethod("SetDNSServerSearchOrder", parameters, null)["returnValue"];

                        if (e == 0) { return true; }

                        trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SetFixedDns failed for {0} with code {1}", this.adapterId, e);
                        return false;
                    }
                }
            }
            return false;
        }

        public ConfigManagerErrorCode GetConfigManagerErrorCode()
        {
            // Stays InvalidOrError when the GUID is blank or no physical adapter matches;
            // exceptions are logged and rethrown.
            ConfigManagerErrorCode configManagerErrorCode = ConfigManagerErrorCode.InvalidOrError;
            try
            {
                using (WmiQuery query = CreateHardwareQuery())
                {
                    if (query != null)
                    {
                        configManagerErrorCode = AdapterWmiUtils.GetConfigManagerErrorCode(GetFirstObject(query));
                    }
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetConfigManagerErrorCode failed for {0} with ex {1}", this.adapterId, e);
                throw;
            }

            return configManagerErrorCode;
        }


        public UInt16 GetNetConnectionStatus()
        {
            using (WmiQuery query = CreateHardwareQuery())
            {
                if (query != null)
                {
                    return AdapterWmiUtils.GetNetConnectionStatus(GetFirstObject(query));
                }
            }
            // Returned as a not-found marker when the GUID is blank or no physical adapter
            // matches.
            return UInt16.MaxValue;
        }

        public void WriteWmiHarwareInfoToConsole()
        {
            using (WmiQuery query = CreateHardwareQuery())
            {
                if (query != null)
                {
                    var adapterObject = GetFirstObject(query);
                    // The MOF text is printed with a carriage return after each line feed; the
                    // not-available text appears only if the first object is null, because an
                    // empty result already skips this block.
                    Console.WriteLine((adapterObject != null ? adapterObject.GetText(TextFormat.Mof) : "Win32_NetworkAdapter WMI info not available.").Replace("\n", "\n\r"));
                }
            }
        }

        public void WriteWmiConfigInfoToConsole()
        {
            using (WmiQuery query = CreateConfigQuery())
            {
                if (query != null)
                {
                    var configObject = GetFirstObject(query);
                    Console.WriteLine((configObject != null ? configObject.GetText(TextFormat.Mof) : "Win32_NetworkAdapterConfiguration WMI info not available.").Replace("\n", "\n\r"));

                }
            }
        }

        public string GetFirstValidGatewayAddress()
        {
            using (WmiQuery query = CreateConfigQuery())
            {
                if (query != null)
                {
                    return AdapterWmiUtils.GetFirstValidGateWay(GetFirstObject(query));
                }
            }
            // An empty string means no configuration object was found; otherwise
            // AdapterWmiUtils.GetFirstValidGateWay decides which gateway is reported.
            return "";
        }

        public ManagementObject GetHardwareManagementObjectClone()
        {
            using (WmiQuery query = CreateHardwareQuery())
            {
                if (query != null)
                {
                    ManagementObject adapterObject = GetFirstObject(query);
                    if (adapterObject != null)
                    {
                        // A clone is returned so the caller gets its own copy rather than the
                        // object held by the query this using block disposes; null means no match.
                        return adapterObject.Clone() as ManagementObject;
                    }
                }
            }

            return null;
        }
        
        public ManagementObject GetConfigManagementObjectClone()
        {
            using (WmiQuery query = CreateConfigQuery())
            {
                if (query != null)
                {
                    ManagementObject configObject = GetFirstObject(query);
                    if (configObject != null)
                    {
                        return configObject.Clone() as ManagementObject;
                    }
                }
            }

            return null;
        }

        public void Restart()
        {
            // Returns at once without waiting. The outcome is visible only through IsRestarting
            // and the trace log, and AsyncRestartAction drops a call made while a restart is
            // already running.
            Task.Run(new Action(RunRestart));
        }
        #endregion

        #region private

        private void AsyncRestartAction()
        {
            try
            {
                // Names the pool thread for debugging; the outer finally clears the name whatever
                // happens below.
                ThreadManager.AddAndSetDebugName("Adapter Restart Thread for " + this.adapterId);

                if (System.Threading.Monitor.TryEnter(restartLock))
                {
                    try
                    {
                        IsRestarting = true;

                        // Disable, then enable, in that order. Each call re-queries WMI and its
                        // boolean result is ignored, so a disable that returns false still goes on
                        // to the enable.
                        SetAdapterEnabled(false);
                        SetAdapterEnabled(true);
                    }
                    catch (Exception ex)
                    {
                        trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "AsyncRestartAction for {0} threw {1}", this.adapterId, ex);
                    }
                    finally
                    {
                        // Reset in finally so an exception from either call cannot leave
                        // IsRestarting stuck at true.
                        IsRestarting = false;
                    }

                    System.Threading.Monitor.Exit(restartLock);
                }
                else
                {
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "AsyncRestartAction adapter {0} is already restarting", this.adapterId);
                }
            }
            catch (Exception e)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "RestartAction: Exception: {0}", e);

                // This outer handler covers failures outside the restart itself, such as from
                // ThreadManager. The exception is rethrown only when the process is set to
                // terminate on unhandled exceptions; otherwise it is just logged.
                if (UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw; // rethrow if enabled so someone sees something. 
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Writes static IPv4 settings straight into the adapter's Tcpip interface key under HKLM:
        /// DHCP off, then the address and mask lists as multi-string values. If the key is missing,
        /// key is null, and the resulting exception is logged and swallowed like any other failure.
        /// </summary>
        private void SetFixedModeRegistryAddresses(string[] addressArray, string[] maskArray)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\services\\Tcpip\\Parameters\\Interfaces\\" + this.adapterGuid, true))
                {
                    key.SetValue("EnableDHCP", 0);
                    key.SetValue("IPAddress", addressArray, RegistryValueKind.MultiString);
                    key.SetValue("SubnetMask", maskArray, RegistryValueKind.MultiString);
                }
            }
            catch (Exception ex)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SetFixedModeRegistryAddresses failed for {0} with exn {1}", this.adapterId, ex);
            }
        }

        /// <summary>
        /// SetFixedMode calls this. EnableStatic pairs the address at each index with the mask at
        /// the same index; a non-zero returnValue is logged and yields false.
        /// </summary>
        private bool CallEnableStatic(string[] ipAddress, string[] subnetMask)
        {
            using (WmiQuery query = CreateConfigQuery())
            {
                if (query != null)
                {
                    ManagementObject configObject = GetFirstObject(query);
                    using (ManagementBaseObject parameters = configObject.GetMethodParameters("EnableStatic"))
                    {
                        parameters["SubnetMask"] = subnetMask;
                        parameters["IPAddress"] = ipAddress;

                        UInt32 e = (UInt32)configObject.InvokeMethod("EnableStatic", parameters, null)["returnValue"];

                        if (e == 0)
                        {
                            return true;
                        }

                        trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "CallEnableStatic failed for {0} with code {1}", this.adapterId, e);
                        return false;
                    }
                }
            }
            return false;
        }

        //
        // Wmi adapters
        //
        private WmiQuery CreateConfigQuery()
        {
            return CreateAndRunQuery(ConfigQueryPrefix);
        }

        private WmiQuery CreateHardwareQuery()
        {
            return CreateAndRunQuery(HardwareQueryPrefix);
        }
        
        /// <summary>
        /// Runs the query at once and returns it only if it found at least one object. For GUID X
        /// with ConfigQueryPrefix, the text ends in SettingID="X". Null covers both a blank GUID
        /// and no match, and callers dispose a non-null result through their using blocks.
        /// </summary>
        private WmiQuery CreateAndRunQuery(string queryPrefix)
        {
            if (string.IsNullOrWhiteSpace(this.adapterGuid))
            {
                this.trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "CreateAndRunQuery: the adapter {0} has no GUID to identify it when running query {1}", this.adapterId, queryPrefix);
                return null;
            }

            WmiQuery query = new WmiQuery(queryPrefix + string.Format("\"{0}\"", this.adapterGuid), this.trace);
            query.Run();

            if (query.NumResults != 0)
            {
                return query;
            }

            this.trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0,"CreateAndRunQuery: cannot find any WMI data for {0} with query {1}", this.adapterId, queryPrefix);
            return null;
        }

        /// <summary>
        /// Callers reach this only after CreateAndRunQuery reported a non-zero result count;
        /// First() would throw on an empty sequence.
        /// </summary>
        private ManagementObject GetFirstObject(WmiQuery query)
        {
            return query.Objects.Cast<ManagementObject>().First();
        }

        /// <summary>
        /// Entry point handed to Task.Run by Restart.
        /// </summary>
        private void RunRestart()
        {
            AsyncRestartAction();
        }

        #endregion

    }


}

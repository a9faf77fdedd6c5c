using System;
using System.Linq;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// Manages adapter WMI operations such as querying state and changing settings.
    /// This class does not store persistent state.
    /// </summary>
    public class AdapterWmiConfig
    {
        /// <summary>
        /// Provides limited tracing information for this class.
        /// </summary>
        private readonly SeverityTraceSource _trace;

        /// <summary>
        /// Handle of the associated network adapter being worked on.
        /// </summary>
        private readonly NetAdapterId _id;

        /// <summary>
        /// WMI query to retrieve configuration data.
        /// </summary>
        private const string ConfigQuery =
            @"SELECT * FROM Win32_NetworkAdapterConfiguration WHERE SettingID=";

        /// <summary>
        /// WMI query to retrieve hardware data.
        /// </summary>
        private const string AdapterQuery =
            @"SELECT * FROM Win32_NetworkAdapter WHERE PhysicalAdapter=""True"" AND GUID=";

        /// <summary>
        /// The adapter's network device GUID.
        /// The association is made for us in the Win32_NetworkAdapter class's GUID property.
        /// </summary>
        private readonly string _adapterGuid;

        /// <summary>
        /// The default address used when switching to a static IP profile.
        /// </summary>
        public const string DefaultStaticIpAddress = "192.168.1.253";
        
        /// <summary>
        /// True while the adapter is restarting.
        /// </summary>
        private bool _isRestarting;

        /// <summary>
        /// Serializes calls to Restart.
        /// </summary>
        private readonly object _restartLock = new object();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="adapterGuidStr"></param>
        /// <param name="id"></param>
        /// <param name="trace"></param>
        public AdapterWmiConfig(string adapterGuidStr, NetAdapterId id, SeverityTraceSource trace)
        {
            _id = id;
            _trace = trace;
            _adapterGuid = adapterGuidStr;
        }

        /// <summary>
        /// Is true if this adapter is restarting.
        /// </summary>
        public bool IsRestarting
        {
            private set { _isRestarting = value; }
            get { return _isRestarting; }
        }

        /// <summary>
        /// Returns the current IP settings.
        /// </summary>
        /// <returns></returns>
        public IpSettings GetIpSettings()
        {
            // Starts as an all-zero address so a missing GUID or empty query result returns a
            // placeholder rather than null.
            var fields = new IpSettings("0.0.0.0");
            try
            {
                // CreateConfigQuery returns null when the GUID is blank or WMI finds no match, so
                // the null check below is the only guard on GetFirstObject.
                using (WmiQuery query = CreateConfigQuery())
                {
                    if (query != null)
                    {
                        ManagementObject mgmtObj = GetFirstObject(query);
                        fields = AdapterWmiUtils.GetIpSettings(mgmtObj);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged with the adapter id, then rethrown so callers still see the failure.
                _trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetIpSettings failed for {0} with ex {1}", _id, ex);
                throw;
            }
            return fields;
        }

        /// <summary>
        /// Returns the current hardware settings.
        /// </summary>
        /// <returns></returns>
        public HwSettings GetHwSettings()
        {
            // A default HwSettings is returned when no query result exists; exceptions are logged
            // and rethrown.
            var fields = new HwSettings();
            try
            {
                using (WmiQuery query = CreateHardwareQuery())
                {
                    if (query != null)
                    {
                        ManagementObject mgmtObj = GetFirstObject(query);
                        fields = AdapterWmiUtils.GetHwSettings(mgmtObj);
                    }
                }
            }
            catch (Exception ex)
            {
                _trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetHwSettings failed for {0} with ex {1}", _id, ex);
                throw;
            }
            return fields;
        }

        /// <summary>
        /// Returns hardware settings based on the supplied ManagementObject.
        /// </summary>
        /// <param name="ob"></param>
        /// <returns></returns>
        public HwSettings GetHwSettings(ManagementObject ob)
        {
            // Wraps the shared helper only to add adapter-specific tracing before rethrowing.
            try
            {
                // Being extra precautious about WMI object scopes.
                return AdapterWmiUtils.GetHwSettings(ob);
            }
            catch (Exception ex)
            {
                _trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetHwSettings failed for {0} with ex {1}", _id, ex);
                throw;
            }
        }

        /// <summary>
        /// Enables or disables this adapter.
        /// </summary>
        /// <param name="enabled"></param>
        /// <returns></returns>
        public bool SetAdapterEnabled(bool enabled)
        {
            using (WmiQuery query = CreateHardwareQuery())  // Win32_NetworkAdapter
            {
                if (query != null)
                {
                    ManagementObject mgmtObj = GetFirstObject(query);

                    // A null NetEnabled leaves the adapter untouched and the method returns false.
                    object oNetEnabled = mgmtObj.GetPropertyValue("NetEnabled"); // Win32_NetworkAdapter
                    if (oNetEnabled != null)
                    {
                        var curEnablement = (bool)oNetEnabled;
                        // Enable or Disable is invoked only on a state change; asking for the
                        // current state logs a warning and returns false, not true.
                        if (enabled != curEnablement)
                        {
                            // Call Enable or Disable.  
                            ManagementBaseObject outparams = mgmtObj.InvokeMethod(
                                enabled ? @"Enable" : @"Disable",
                                null,
                                null);
                            // returnValue is cast straight to uint; a zero result is the only
                            // success.
                            var ret = (uint) outparams["returnValue"];
                            if (ret == 0)
                            {
                                return true;
                            }
                            _trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SetAdapterEnabled failed for {0} with code {1}", _id,
                                ret);
                            return false;
                        }
                        _trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "SetAdapterEnabled adapter {0} is already in state {1}", _id,
                                enabled);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets adapter to fixed LAN mode using static IP address and subnet mask.
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="netMask"></param>
        /// <returns></returns>
        public bool SetFixedMode(string ipAddress = null, string netMask = null)
        {
            // IP address.
            string[] ipAddresses = string.IsNullOrWhiteSpace(ipAddress) ? new[] { DefaultStaticIpAddress } : new[] { ipAddress };
            string[] netMasks = string.IsNullOrWhiteSpace(netMask) ? new[] { "255.255.255.0" } : new[] { netMask } ;
            
            // Only the address and mask are set here; the gateway and name servers need
            // SetFixedGateway and SetFixedDns.
            return CallEnableStatic(ipAddresses, netMasks);
        }

        /// <summary>
        /// Sets the adapter to DHCP mode.
        /// </summary>
        /// <returns></returns>
        public bool SetDhcpMode()
        {
            using (WmiQuery query = CreateConfigQuery())
            {
                if (query != null)
                {
                    ManagementObject mgmtObj = GetFirstObject(query);
                    // EnableDHCP must succeed before the name servers are reset, so a failure
                    // leaves the existing name server list in place.
                    ManagementBaseObject outparams = mgmtObj.InvokeMethod("EnableDHCP", null, null);
                    var ret = (uint)outparams["returnValue"];
                    if (ret == 0)
                    {
                        // Calling SetDNSServerSearchOrder with no parameters to obtain DNS server address via DHCP.
                        mgmtObj.InvokeMethod("SetDNSServerSearchOrder", null);
                        return true;
                    }
                    _trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SetDhcpMode EnableDHCP failed for {0} with code {1}", this._id, ret);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the fixed gateway address.
        /// </summary>
        /// <param name="gatewayAddr"></param>
        public bool SetFixedGateway(string gatewayAddr)
        {
            using (WmiQuery query = CreateConfigQuery())
            {
                if (query != null)
                {
                    ManagementObject mgmtObj = GetFirstObject(query);
                    using (ManagementBaseObject inParams = mgmtObj.GetMethodParameters("SetGateways"))
                    {
                        // Exactly one gateway is written, replacing any existing list.
                        inParams["DefaultIPGateway"] = new[] { gatewayAddr };

                        // The metric array must match the gateway array in length, one entry per
                        // gateway.
                        int[] gatewayCostMetric = { 1 };
                        inParams["GatewayCostMetric"] = gatewayCostMetric;

                        // Set DefaultGateway for Windows XP and 2003
                        ManagementBaseObject outParams = mgmtObj.InvokeMethod("SetGateways", inParams, null);
                        var ret = (uint)outParams["returnValue"];
                        if (ret == 0)
                        {
                            return true;
                        }
                        _trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SetFixedGateway failed for {0} with code {1}", this._id, ret);
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the fixed DNS settings.
        /// </summary>
        /// <param name="dnsAddrs"></param>
        public bool SetFixedDns(string[] dnsAddrs)
        {
            using (WmiQuery query = CreateConfigQuery())
            {
                if (query != null)
                {
                    ManagementObject mgmtObj = GetFirstObject(query);
                    using (ManagementBaseObject inParams = mgmtObj.GetMethodParameters("SetDNSServerSearchOrder"))
                    {
                        // The array is passed through as given, so its order becomes the resolver
                        // search order.
                        inParams["DNSServerSearchOrder"] = dnsAddrs;

                        // Fix for Windows XP and 2003 machines that don't set new DNS server address.
                        ManagementBaseObject outParams = mgmtObj.InvokeMethod("SetDNSServerSearchOrder", inParams, null);
                        var ret = (uint)outParams["returnValue"];
                        if (ret == 0)
                        {
                            return true;
                        }
                        _trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SetFixedDns failed for {0} with code {1}", this._id, ret);
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns InvalidOrError when the adapter cannot be found; WMI exceptions are logged and
        /// rethrown.
        /// </summary>
        public ConfigManagerErrorCode GetConfigManagerErrorCode()
        {
            var retValue = ConfigManagerErrorCode.InvalidOrError;
            try
            {
                using (WmiQuery query = CreateHardwareQuery())
                {
                    if (query != null)
                    {
                        ManagementObject mgmtObj = GetFirstObject(query);
                        retValue = AdapterWmiUtils.GetConfigManagerErrorCode(mgmtObj);
                    }
                    // else, the value defaults to InvalidOrError.
                }
            }
            catch (Exception ex)
            {
                _trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetConfigManagerErrorCode failed for {0} with ex {1}", this._id, ex);
                throw;
            }
            return retValue;
        }

        /// <summary>
        /// Returns 0xffff when the adapter cannot be found, so callers can tell a missing adapter
        /// from any real status.
        /// </summary>
        public ushort GetNetConnectionStatus()
        {
            using (WmiQuery query = CreateHardwareQuery())
            {
                if (query != null)
                {
                    return AdapterWmiUtils.GetNetConnectionStatus(GetFirstObject(query));
                }
            }
            return 0xffff;
        }

        /// <summary>
        /// Debug helper which retrieves WMI NetworkAdapter MOF information and writes it to the console.
        /// </summary>
        public void WriteWmiHarwareInfoToConsole()
        {
            using (WmiQuery query = CreateHardwareQuery())
            {
                if (query != null)
                {
                    ManagementObject mgmtObj = GetFirstObject(query);
                    string s = mgmtObj != null ? mgmtObj.GetText(TextFormat.Mof) : @"Win32_NetworkAdapter WMI info not available.";
                    // Each newline becomes "\n\r" before the text is written to the console.
                    Console.WriteLine(s.Replace("\n", "\n\r"));
                }
            }
        }

        /// <summary>
        /// Debug helper which retrieves WMI NetworkAdapterConfiguration MOF information and writes it to the console.
        /// </summary>
        public void WriteWmiConfigInfoToConsole()
        {
            using (WmiQuery query = CreateConfigQuery())
            {
                if (query != null)
                {
                    ManagementObject mgmtObj = GetFirstObject(query);
                    string s = mgmtObj != null ? mgmtObj.GetText(TextFormat.Mof) : @"Win32_NetworkAdapterConfiguration WMI info not available.";
                    Console.WriteLine(s.Replace("\n", "\n\r"));
                }
            }
        }

        /// <summary>
        /// Returns the adapter's first valid gateway address.
        /// </summary>
        /// <returns></returns>
        public string GetFirstValidGatewayAddress()
        {
            using (WmiQuery query = CreateConfigQuery())
            {
                if (query != null)
                {
                    ManagementObject mgmtObj = GetFirstObject(query);
                    return AdapterWmiUtils.GetFirstValidGateWay(mgmtObj);
                }
            }
            // An empty string means the adapter could not be found.
            return @"";
        }

        /// <summary>
        /// Returns a clone of this adapter's hardware ManagmentObject.
        /// Callers must dispose the object.
        /// </summary>
        /// <returns></returns>
        public ManagementObject GetHardwareManagementObjectClone()
        {
            // The clone is returned because the query, and the object it holds, is disposed when
            // this block ends.
            using (WmiQuery query = CreateHardwareQuery())
            {
                if (query != null)
                {
                    ManagementObject mgmtObj = GetFirstObject(query);
                    if (mgmtObj != null)
                    {
                        return mgmtObj.Clone() as ManagementObject;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a clone of the configuration object, or null if the adapter cannot be found;
        /// callers must dispose the clone.
        /// </summary>
        public ManagementObject GetConfigManagementObjectClone()
        {
            using (WmiQuery query = CreateConfigQuery())
            {
                if (query != null)
                {
                    ManagementObject mgmtObj = GetFirstObject(query);
                    if (mgmtObj != null)
                    {
                        return mgmtObj.Clone() as ManagementObject;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Restarts the network adapter on a background task.
        /// </summary>
        public void Restart()
        {
            // Returns at once; the work runs on a pool thread and does not block the caller.
            Task.Run(new Action(RunRestart));
        }

        /// <summary>
        /// Disables and enables the network adapter to effect changes.
        /// </summary>
        private void RestartAction()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("Adapter Restart Thread for " + this._id);
                // TryEnter makes an overlapping restart skip with an error trace instead of
                // waiting in a queue.
                if (Monitor.TryEnter(_restartLock))
                {
                    try
                    {
                        // Disable must finish before Enable, because the disable/enable cycle is
                        // what applies the pending changes.
                        IsRestarting = true;
                        SetAdapterEnabled(false);
                        SetAdapterEnabled(true);
                    }
                    catch (Exception ex)
                    {
                        _trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "AsyncRestartAction for {0} threw {1}", this._id, ex);
                    }
                    finally
                    {
                        // The flag is cleared in finally so it cannot stay set after an exception
                        // during the toggle.
                        IsRestarting = false;
                    }
                    // Exceptions from the toggle are caught above, so this exit is reached
                    // whenever the lock was taken.
                    Monitor.Exit(_restartLock);
                }
                else
                {
                    _trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "AsyncRestartAction adapter {0} is already restarting", this._id);
                }
            }
            catch (Exception ex)
            {
                _trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "RestartAction: Exception: {0}", ex);
                // The exception is rethrown only when process policy wants unhandled exceptions to
                // end the process; otherwise it is swallowed after logging.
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

        /// <summary>
        /// Sets the registry addresses for the adapter.
        /// </summary>
        /// <param name="ipAddresses"></param>
        /// <param name="netMasks"></param>
        private void SetFixedModeRegistryAddresses(string[] ipAddresses, string[] netMasks)
        {
            try
            {
                const string wmiRegLookup = @"SYSTEM\CurrentControlSet\services\Tcpip\Parameters\Interfaces\";
                // The key is named by the adapter GUID under the Tcpip Interfaces branch, such as
                // ...\Interfaces\{guid}.
                string keyName = wmiRegLookup + this._adapterGuid;
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(keyName, true))
                {
                    // Zero turns DHCP off for this interface, so the static values below take
                    // effect.
                    regKey.SetValue(@"EnableDHCP", 0); // DWORD
                    // IPAddress and SubnetMask are multi-string values, and their entries pair up
                    // by index.
                    regKey.SetValue(@"IPAddress", ipAddresses, RegistryValueKind.MultiString);
                    regKey.SetValue(@"SubnetMask", netMasks, RegistryValueKind.MultiString);
                    // OK even though the reg key is no longer detectable by WMI until the adapter is recycled.
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so callers cannot see that the write
                // failed.
                _trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SetFixedModeRegistryAddresses failed for {0} with exn {1}", this._id, ex);
            }
        }

        /// <summary>
        /// Invokes the Win32_NetworkAdapterConfiguration.EnableStatic method.
        /// </summary>
        /// <param name="ipAddresses"></param>
        /// <param name="netMasks"></param>
        private bool CallEnableStatic(string[] ipAddresses, string[] netMasks)
        {
            using (WmiQuery query = CreateConfigQuery())
            {
                if (query != null)
                {
                    ManagementObject mgmtObj = GetFirstObject(query);
                    using (ManagementBaseObject inParams = mgmtObj.GetMethodParameters("EnableStatic")) 
                    {
                        // The two arrays are matched by position; one mask is needed for each
                        // address.
                        inParams["SubnetMask"] = netMasks;
                        inParams["IPAddress"] = ipAddresses;

                        // Win32_NetworkAdapterConfiguration
                        ManagementBaseObject outParams = mgmtObj.InvokeMethod("EnableStatic", inParams, null);
                        var ret = (uint)outParams["returnValue"];
                        if (ret == 0)
                        {
                            return true;
                        }
                        _trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "CallEnableStatic failed for {0} with code {1}", this._id, ret);
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Win32_NetworkAdapterConfiguration query.
        /// </summary>
        /// <returns></returns>
        private WmiQuery CreateConfigQuery()
        {
            return CreateAndRunQuery(ConfigQuery);
        }

        /// <summary>
        /// Win32_NetworkAdapter query.
        /// </summary>
        /// <returns></returns>
        private WmiQuery CreateHardwareQuery()
        {
            return CreateAndRunQuery(AdapterQuery);
        }

        /// <summary>
        /// Run the passed query filtered by the adapter guid if any.
        /// Caller must dispose.
        /// </summary>
        /// <param name="queryText"></param>
        /// <returns></returns>
        private WmiQuery CreateAndRunQuery(string queryText)
        {
            // A blank GUID would produce a filter that matches nothing useful, so the query is
            // skipped and null returned.
            if (string.IsNullOrWhiteSpace(_adapterGuid))
            {
                _trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "CreateAndRunQuery: the adapter {0} has no GUID to identify it when running query {1}", _id, queryText);
                return null;
            }

            // The GUID is wrapped in double quotes to finish the WQL string comparison begun in
            // the query constant.
            var wmiQuery = new WmiQuery(queryText + string.Format("\"{0}\"", _adapterGuid), _trace);
            wmiQuery.Run();
            // An empty result returns null, so GetFirstObject is never called on an empty pool.
            if (wmiQuery.NumResults == 0)
            {
                _trace.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "CreateAndRunQuery: cannot find any WMI data for {0} with query {1}", _id, queryText);
                return null;
            }

            // The caller owns and must dispose the returned query.
            return wmiQuery;
        }

        /// <summary>
        /// Returns the first ManagementObject in the query result pool.
        /// Caller need not dispose the result.
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        private ManagementObject GetFirstObject(WmiQuery query)
        {
            // First() throws on an empty pool; every caller relies on CreateAndRunQuery returning
            // null for an empty result.
            return query.Objects.Cast<ManagementObject>().First();
        }

        private void RunRestart()
        {
            RestartAction();
        }
    }
}

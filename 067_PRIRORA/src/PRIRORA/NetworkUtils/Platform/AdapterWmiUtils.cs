using System;
using System.Linq;
using System.Management;
using System.Net;

using NetworkUtils;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform
{
  /// <summary>
  /// helper methods and constants for using management tool classes
  /// </summary>
  public static class AdapterWmiUtils
  {
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AdapterWmiUtils");

    /// <summary>
    /// Creates an IpSettings object 
    /// </summary>
    /// <param name="mob"></param>
    /// <returns></returns>
    public static IpSettings GetIpSettings(ManagementBaseObject mob)
    {
      var result = new IpSettings("0.0.0.0")
      {
        IpEnabled = GetIPEnabled(mob),
        DhcpMode = GetDhcpEnabled(mob)
      };

      if (result.IpEnabled)
      {
        // The same first IPv4 string goes into both the unvalidated and the regular address field,
        // and it is null when the adapter lists none.
        result.UnvalidatedIpAddress = GetFirstIpv4Address(mob);
        result.IpAddr = result.UnvalidatedIpAddress;

        var ipSubnet = GetIPSubnet(mob)?.FirstOrDefault() ?? "0.0.0.0";
        result.NetMask = IpAddressUtils.ValidIpv4String(ipSubnet) ? ipSubnet : "0.0.0.0";

        result.DnsAddrs = GetDnsServersAsString(mob);
        result.Gateway = GetFirstValidGateWay(mob);
      }
      return result;
    }

    /// <summary>
    /// Creates an HW Settings object from WMI properties
    /// </summary>
    /// <param name="mob"></param>
    /// <returns></returns>
    public static HwSettings GetHwSettings(ManagementBaseObject mob)
    {
      // Each getter falls back on its own, so a failed NetConnectionStatus read passes
      // UInt16.MaxValue on to ConnStatusEx.GetConnStatus instead of aborting the build.
      return new HwSettings
      {
        Enabled = GetNetEnabled(mob),
        ConfigManagerErrCode = GetConfigManagerErrorCode(mob),
        LastErrorCode = GetLastErrorCode(mob),
        MediaConnectionStatus = ConnStatusEx.GetConnStatus(GetNetConnectionStatus(mob)),
        MacAddress = GetMacAddress(mob),
        NetConnectionId = GetNetConnectionIDName(mob),
        Description = GetDescription(mob),
        PnpDeviceId = GetPnpDeviceId(mob),
        ErrorDescription = GetErrorDescription(mob),
        Availability = GetAvailability(mob),
        DeviceStatusStr = GetDeviceStatusStr(mob),
      };
    }

    /// <summary>
    /// Helper method to get the MAC address of an adapter
    /// </summary>
    /// <param name="mob">WMI adapter object</param>
    /// <returns>MAC address or else an empty string</returns>
    public static String GetMacAddress(ManagementBaseObject mob)
    {
      // The empty string is returned both when the property is null and when the read throws, so
      // callers test for blank rather than null.
      var macAddress = "";
      try
      {
        var result = mob.GetPropertyValue("MACAddress");
        if (result != null)
        {
          // WMI gives the MAC with colon separators, and stripping them leaves plain hex:
          // 00:1A:2B:3C:4D:5E becomes 001A2B3C4D5E. FindAdapterByMac compares strings in this
          // form.
          macAddress = ((string)result).Replace(":", "");
        }
        return macAddress;
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetMacAddress exception: {0}", e);
        return macAddress;
      }
    }

    /// <summary>
    /// Helper method to get the IPv4 address of an adapter
    /// </summary>
    /// <param name="mob">WMI adapter object</param>
    /// <returns>IPv4 address</returns>
    public static String GetFirstIpv4Address(ManagementBaseObject mob)
    {
      try
      {
        var addrs = (string[])mob.GetPropertyValue("IPAddress");
        return ((addrs != null) ? addrs.FirstOrDefault(addr => addr.Contains('.')) : null);
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetFirstIpv4Address exception: {0}", e);
        return null;
      }
    }

    /// <summary>
    /// Helper method to get the Setting ID
    /// </summary>
    /// <param name="mob">WMI adapter object</param>
    /// <returns>SettingID</returns>
    public static string GetSettingID(ManagementBaseObject mob)
    {
      try
      {
        // Returns the string WMI holds, or null both when the property is null and when the read
        // throws.
        return (string)mob.GetPropertyValue("SettingID");
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetSettingID exception: {0}", e);
        return null;
      }
    }

    /// <summary>
    /// Helper method to get the device description of an adapter.
    /// </summary>
    /// <param name="mob">WMI adapter object</param>
    /// <returns>device description</returns>
    public static string GetDescription(ManagementBaseObject mob)
    {
      try
      {
        return (string)mob.GetPropertyValue("Description");
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetDescription exception: {0}", e);
        return null;
      }
    }

    public static bool GetIPEnabled(ManagementBaseObject mob)
    {
      try
      {
        // A null property value cannot be unboxed to bool and throws, and the catch turns that
        // into false. GetDhcpEnabled and GetNetEnabled behave the same way.
        return (((bool)mob.GetPropertyValue("IPEnabled")));
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetIPEnabled exception: {0}", e);
        return false;
      }
    }

    public static bool GetDhcpEnabled(ManagementBaseObject mob)
    {
      try
      {
        return (((bool)mob.GetPropertyValue("DHCPEnabled")));
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetDhcpEnabled exception: {0}", e);
        return false;
      }
    }

    public static bool GetNetEnabled(ManagementBaseObject mob)
    {
      try
      {
        return ((bool)mob.GetPropertyValue("NetEnabled"));
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetNetEnabled exception: {0}", e);
        return false;
      }
    }

    public static UInt16 GetNetConnectionStatus(ManagementBaseObject mob)
    {
      try
      {
        return ((UInt16)mob.GetPropertyValue("NetConnectionStatus"));
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetNetConnectionStatus exception: {0}", e);
        // UInt16.MaxValue is the failure marker here, and GetHwSettings passes it on unchanged.
        return UInt16.MaxValue;
      }
    }

    public static string[] GetIPSubnet(ManagementBaseObject mob)
    {
      try
      {
        return ((string[])mob.GetPropertyValue("IPSubnet"));
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetIPSubnet exception: {0}", e);
        return null;
      }
    }

    public static string[] GetDNSServerSearchOrder(ManagementBaseObject mob)
    {
      try
      {
        return ((string[])mob.GetPropertyValue("DNSServerSearchOrder"));
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetDNSServerSearchOrder exception: {0}", e);
        return null;
      }
    }

    public static string GetDnsServersAsString(ManagementBaseObject mob)
    {
      try
      {
        var dns = GetDNSServerSearchOrder(mob);
        return (dns != null ? dns.AsString(false, true, " ").Replace("\"", "") : IPAddress.Any.ToString());
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetDnsServersAsString exception: {0}", e);
        return IPAddress.Any.ToString();
      }
    }

    public static string[] GetDefaultIPGateway(ManagementBaseObject mob)
    {
      try
      {
        return ((string[])mob.GetPropertyValue("DefaultIPGateway"));
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetDefaultIPGateway exception: {0}", e);
        return null;
      }
    }

    public static string GetFirstValidGateWay(ManagementBaseObject mob)
    {
      var gwAddresses = GetDefaultIPGateway(mob);

      return (gwAddresses != null) ? gwAddresses.FirstOrDefault(gw => gw != IPAddress.Any.ToString()) ?? IPAddress.Any.ToString() : IPAddress.Any.ToString();
    }

    public static string GetGuidStr(ManagementBaseObject mob)
    {
      try
      {
        return ((string)mob.GetPropertyValue("GUID"));
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetGuidStr exception: {0}", e);
        // Unlike most string getters here, a failure gives string.Empty rather than null.
        return string.Empty;
      }
    }

    public static string GetNetConnectionIDName(ManagementBaseObject mob)
    {
      try
      {
        return (string)mob.GetPropertyValue("NetConnectionID");
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetNetConnectionIDName exception: {0}", e);
        return null;
      }
    }

    public static DeviceAvailablity GetAvailability(ManagementBaseObject mob)
    {
      try
      {
        return DeviceAvailabilityEx.GetDeviceAvailablity((UInt16)(mob.GetPropertyValue("Availability")));
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetAvailability exception: {0}", e);
      }
      // This line is reached only after an exception, since the try returns directly. An
      // unreadable Availability maps to DeviceAvailablity.Error.
      return DeviceAvailablity.Error;
    }

    public static ConfigManagerErrorCode GetConfigManagerErrorCode(ManagementBaseObject mob)
    {
      try
      {
        var result = mob.GetPropertyValue("ConfigManagerErrorCode");
        // A null value gets its own trace message but the same InvalidOrError result as an
        // exception, so the return value cannot tell the two cases apart.
        if (result != null)
        {
          return (ConfigManagerErrorCodeEx.GetConfigManagerErrorCode((uint)result));
        }
        else
        {
          s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetConfigManagerErrorCode: no value available from WMI");
          return ConfigManagerErrorCode.InvalidOrError;
        }
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetConfigManagerErrorCode exception: {0}", e);
      }
      return ConfigManagerErrorCode.InvalidOrError;
    }

    public static uint GetLastErrorCode(ManagementBaseObject mob)
    {
      try
      {
        var result = mob.GetPropertyValue("LastErrorCode");
        // Null means no error is recorded and gives 0, while an exception gives uint.MaxValue, so
        // the two cases stay distinguishable.
        if (result != null)
        {
          return ((uint)result);
        }
        else
        {
          return 0;
        }
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetLastrErrorCode exception: {0}", e);
      }

      return uint.MaxValue;
    }

    public static string GetErrorDescription(ManagementBaseObject mob)
    {
      try
      {
        // Casting null to string succeeds, so a null property comes back as null. Only an
        // exception yields the empty string; GetPnpDeviceId and GetDeviceStatusStr work the same
        // way.
        return (string)mob.GetPropertyValue("ErrorDescription");
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ErrorDescription exception: {0}", e);
      }
      return "";
    }

    public static string GetPnpDeviceId(ManagementBaseObject mob)
    {
      try
      {
        return (string)(mob.GetPropertyValue("PNPDeviceID"));
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetPnpDeviceId exception: {0}", e);
      }
      return "";
    }

    public static string GetDeviceStatusStr(ManagementBaseObject mob)
    {
      try
      {
        return ((string)(mob.GetPropertyValue("Status")));
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetDeviceStatusStr exception: {0}", e);
      }
      return "";
    }

    public static uint GetIPConnectionMetric(ManagementBaseObject mob)
    {
      try
      {
        return ((uint)(mob.GetPropertyValue("IPConnectionMetric")));
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "IPConnectionMetric exception: {0}", e);
        // uint.MaxValue on failure means the adapter can never win the strict less-than test in
        // GetLowestRoutingMetricAdapterMac.
        return UInt32.MaxValue;
      }
    }
  }
}

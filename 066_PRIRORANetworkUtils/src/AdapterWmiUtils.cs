/*
 * Reads network adapter properties from a WMI management object by name and turns them into plain
 * values, IpSettings and HwSettings. Each single-property getter wraps GetPropertyValue and its
 * cast in a try/catch. It writes any exception at Error level to the trace source and returns a
 * fallback instead of throwing, so a missing or mistyped property never stops the caller.
 * GetIpSettings and GetHwSettings call these getters in turn to fill their result objects. The
 * trace source is the only shared state, and the getters can be called in any order.
 */
using System;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Net;

namespace PRIRORA.NetworkUtils
{
    public static class AdapterWmiUtils
    {
        /// <summary>
        /// The single trace source every getter logs its caught exceptions to; it is the class's
        /// only state.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AdapterWmiUtils");

		public static IpSettings GetIpSettings(ManagementBaseObject mob)
		{
			// IpEnabled and DhcpMode are read for every adapter; both become false when the
			// property is absent or not a bool, because the failed unboxing is caught.
			var ipSettings = new IpSettings("0.0.0.0") {IpEnabled = GetIPEnabled(mob), DhcpMode = GetDhcpEnabled(mob)};

			// Address, mask, DNS and gateway are filled only for IP-enabled adapters; otherwise
			// they keep whatever the constructor set.
			if (ipSettings.IpEnabled)
			{
				ipSettings.UnvalidatedIpAddress = GetFirstIpv4Address(mob);
				// IpAddr takes the raw first IPv4 string without validation, and is null when the
				// adapter has no dotted address or the read fails.
				ipSettings.IpAddr = ipSettings.UnvalidatedIpAddress;
				// GetIPSubnet returns null when it fails; that case falls back to 0.0.0.0 here.
				var subnets = GetIPSubnet(mob);
				// An empty subnet array also yields null from FirstOrDefault and so falls back to
				// 0.0.0.0.
				var x = (subnets != null ? subnets.FirstOrDefault() : null) ?? "0.0.0.0";
				ipSettings.NetMask = (IpAddressUtils.ValidIpv4String(x) ? x : "0.0.0.0");
				ipSettings.DnsAddrs = GetDnsServersAsString(mob);
				ipSettings.Gateway = GetFirstValidGateWay(mob);
			}

			return ipSettings;
		}

	    public static HwSettings GetHwSettings(ManagementBaseObject mob)
	    {

		    // Every field comes from its own getter, so a failed read gives that field's fallback
		    // while the others are still filled. A failed status read passes UInt16.MaxValue into
		    // ConnStatusEx.GetConnStatus.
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
				DeviceStatusStr = GetDeviceStatusStr(mob)
		    };
	    }

		public static string GetMacAddress(ManagementBaseObject mob)
		{
			string result = "";

			try
			{
				var mobValue = mob.GetPropertyValue("MACAddress");

				// Colons are removed, so "00:1A:2B:3C:4D:5E" becomes "001A2B3C4D5E"; a null
				// property leaves the empty string.
				if (mobValue != null)
					result = ((string)mobValue).Replace(":", "");

				return result;
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetMacAddress exception: {0}", e);
				return result;
			}
		}

	    public static string GetFirstIpv4Address(ManagementBaseObject mob)
	    {
		    try
		    {
				var y = (string[])mob.GetPropertyValue("IPAddress");
				return y == null ? null : y.FirstOrDefault((x) => x.Contains('.'));
		    }
		    catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetFirstIpv4Address exception: {0}", e);
				return null;
			}
	    }

		public static string GetSettingID(ManagementBaseObject mob)
		{
			try
			{
				return (string) mob.GetPropertyValue("SettingID");
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetSettingID exception: {0}", e);
				return null;
			}
		}

		public static string GetDescription(ManagementBaseObject mob)
		{
			try
			{
				return (string) mob.GetPropertyValue("Description");
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetDescription exception: {0}", e);
				return null;
			}
		}

		public static bool GetIPEnabled(ManagementBaseObject mob)
		{
			try
			{
				// Unboxing a null or non-bool value throws and is caught, so a missing property
				// reads as false.
				return (bool) mob.GetPropertyValue("IPEnabled");
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetIPEnabled exception: {0}", e);
				return false;
			}
		}

		public static bool GetDhcpEnabled(ManagementBaseObject mob)
		{
			try
			{
				return (bool) mob.GetPropertyValue("DHCPEnabled");
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetDhcpEnabled exception: {0}", e);
				return false;
			}
		}

		public static bool GetNetEnabled(ManagementBaseObject mob)
		{
			try
			{
				return (bool) mob.GetPropertyValue("NetEnabled");
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetNetEnabled exception: {0}", e);
				return false;
			}
		}

		public static UInt16 GetNetConnectionStatus(ManagementBaseObject mob)
		{
			try
			{
				return (UInt16) mob.GetPropertyValue("NetConnectionStatus");
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetNetConnectionStatus exception: {0}", e);
				// UInt16.MaxValue is returned as the marker for a failed read.
				return UInt16.MaxValue;
			}
		}

		public static string[] GetIPSubnet(ManagementBaseObject mob)
		{
			try
			{
				return (string[]) mob.GetPropertyValue("IPSubnet");
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetIPSubnet exception: {0}", e);
				return null;
			}
		}

		public static string[] GetDNSServerSearchOrder(ManagementBaseObject mob)
		{
			try
			{
				return (string[]) mob.GetPropertyValue("DNSServerSearchOrder");
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetDNSServerSearchOrder exception: {0}", e);
				return null;
			}
		}

		public static string GetDnsServersAsString(ManagementBaseObject mob)
		{
			try
			{
				var x = GetDNSServerSearchOrder(mob);

				return x != null
					? x.AsString(false, true).Replace("\"", "")
					: IPAddress.Any.ToString();
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetDnsServersAsString exception: {0}", e);
				return IPAddress.Any.ToString();
			}
		}

		public static string[] GetDefaultIPGateway(ManagementBaseObject mob)
		{
			try
			{
				return (string[]) mob.GetPropertyValue("DefaultIPGateway");
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetDefaultIPGateway exception: {0}", e);
				return null;
			}
		}

		public static string GetFirstValidGateWay(ManagementBaseObject mob)
		{
			var x = GetDefaultIPGateway(mob);
			return x != null ? x.FirstOrDefault(a => a != IPAddress.Any.ToString()) ?? IPAddress.Any.ToString() : IPAddress.Any.ToString();
		}

		public static string GetGuidStr(ManagementBaseObject mob)
		{
			try
			{
				return (string) mob.GetPropertyValue("GUID");
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetGuidStr exception: {0}", e);
				// Unlike most string getters here, failure returns String.Empty rather than null.
				return String.Empty;
			}
		}

		public static string GetNetConnectionIDName(ManagementBaseObject mob)
		{
			try
			{
				return (string) mob.GetPropertyValue("NetConnectionID");
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetNetConnectionIDName exception: {0}", e);
				return null;
			}
		}

		public static DeviceAvailablity GetAvailability(ManagementBaseObject mob)
		{
			try
			{
				// A null Availability fails the UInt16 unboxing, is logged, and falls through to
				// DeviceAvailablity.Error below.
				return DeviceAvailabilityEx.GetDeviceAvailablity((UInt16) mob.GetPropertyValue("Availability"));
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetAvailability exception: {0}", e);
			}

			return DeviceAvailablity.Error;
		}

		public static ConfigManagerErrorCode GetConfigManagerErrorCode(ManagementBaseObject mob)
		{
			try
			{
				var x = mob.GetPropertyValue("ConfigManagerErrorCode");
				// A null value is logged and mapped to InvalidOrError, the same result as an
				// exception.
				if (x != null)
				{
					return ConfigManagerErrorCodeEx.GetConfigManagerErrorCode((UInt32) x);
				}

				s_trace.TraceEvent(TraceEventType.Error, 0, "GetConfigManagerErrorCode: no value available from WMI");
				return ConfigManagerErrorCode.InvalidOrError;
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetConfigManagerErrorCode exception: {0}", e);
				return ConfigManagerErrorCode.InvalidOrError;
			}
		}

		public static UInt32 GetLastErrorCode(ManagementBaseObject mob)
		{
			try
			{
				var x = mob.GetPropertyValue("LastErrorCode");
				if (x != null)
				{
					return (UInt32) x;
				}
				// A missing LastErrorCode reads as 0 without logging, while a read or cast failure
				// returns UInt32.MaxValue, so callers can tell the two apart.
				return 0;
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetLastrErrorCode exception: {0}", e);
				return UInt32.MaxValue;
			}
		}

		public static string GetErrorDescription(ManagementBaseObject mob)
		{
			try
			{
				return (string) mob.GetPropertyValue("ErrorDescription");
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "ErrorDescription exception: {0}", e);
				// Failure gives the empty string, but a property that is present and null still
				// returns null; the same holds for the PnP id and status getters below.
				return "";
			}
		}

	    public static string GetPnpDeviceId(ManagementBaseObject mob)
	    {
		    try
		    {
			    return (string) mob.GetPropertyValue("PNPDeviceID");
		    }
			catch (Exception e)
		    {
			    s_trace.TraceEvent(TraceEventType.Error, 0, "GetPnpDeviceId exception: {0}", e);
			    return "";
		    }
	    }

	    public static string GetDeviceStatusStr(ManagementBaseObject mob)
	    {
		    try
		    {
			    return (string) mob.GetPropertyValue("Status");
		    }
		    catch (Exception e)
		    {
			    s_trace.TraceEvent(TraceEventType.Error, 0, "GetDeviceStatusStr exception: {0}", e);
			    return "";
		    }
	    }

		public static UInt32 GetIPConnectionMetric(ManagementBaseObject mob)
		{
			try
			{
				return (UInt32)mob.GetPropertyValue("IPConnectionMetric");
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "IPConnectionMetric exception: {0}", e);
				// UInt32.MaxValue is the failure value for the metric.
				return UInt32.MaxValue;
			}


		}
	}
}

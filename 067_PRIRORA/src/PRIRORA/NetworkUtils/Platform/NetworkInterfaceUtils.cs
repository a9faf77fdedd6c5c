using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform
{
	public class NetworkInterfaceUtils
	{
		/// <summary>
		/// Returned for an unknown interface, after any exception, and for empty DNS or gateway
		/// lists.
		/// </summary>
		private const string IP_V4_ADDRESS_INVALID_VALUE = "0.0.0.0";
		/// <summary>
		/// Serializes GetIpSettings calls on this instance only; separate instances do not share
		/// this lock.
		/// </summary>
		private readonly object lockObj = new object();
		public NetworkInterfaceUtils()
		{
		}

		private static readonly SeverityTraceSource Log = new SeverityTraceSource(nameof(NetworkInterfaceUtils), SourceLevels.Warning);


		// Method to get associated IP settings for a network interface based upon a GUID string
		public IpSettings GetIpSettings(string guidStr)
		{
			var ni = GetInterface(guidStr);
			if (ni == null) return new IpSettings(IP_V4_ADDRESS_INVALID_VALUE);
			return GetIpSettings(ni);
		}

		// Method to get associated IP settings for a network interface 
		public IpSettings GetIpSettings(NetworkInterface iface)
		{
			try
			{
				lock (lockObj)
				{
					var sets = new IpSettings(IP_V4_ADDRESS_INVALID_VALUE) {
						DhcpMode = iface.GetIPProperties().GetIPv4Properties().IsDhcpEnabled,
						DnsAddrs = GetDnsAddrs(iface),
						Gateway = GetGateway(iface),
						HasAutomaticPrivateIpAddr = iface.GetIPProperties().GetIPv4Properties().IsAutomaticPrivateAddressingActive
					};

					// Runs after the initializer, so the address fields it sets override the
					// constructor's values.
					SetIpAddressAndNetMask(sets, iface);
					return sets;
				}
			}
			catch (Exception ex)
			{
				Log.TraceEvent(TraceEventType.Error, 0, "GetIpSettings threw {0}", ex);
			}
			return new IpSettings(IP_V4_ADDRESS_INVALID_VALUE);
		}

		private void SetIpAddressAndNetMask(IpSettings ipSettings, NetworkInterface iface)
		{
			var unicastAddrs = GetIpv4UnicastAddrs(iface).ToList();
			// IpEnabled ends up true only when the interface is Up; for a down interface, the
			// address fields keep the values the constructor gave them.
			var operational = unicastAddrs != null && iface.OperationalStatus == OperationalStatus.Up;
			if (operational)
			{
				// Lists every IPv4 unicast address, including ones in a duplicate or deprecated
				// state, so this can differ from IpAddr.
				ipSettings.UnvalidatedIpAddress = unicastAddrs.Select(ui => ui.Address).AsString(false, false, " ");
				ipSettings.HasMultipleIpAddresses = HasMultipleValidAddrs(unicastAddrs);
				ipSettings.HasIpAddressConflict = HasInvalidOrConflictingIpAddrs(unicastAddrs);

				if (!ipSettings.HasMultipleIpAddresses)
				{
					// Returns null when every address is invalid (for example, all Duplicate), and
					// then IpAddr and NetMask stay unchanged.
					var uia = GetFirstValidAddr(unicastAddrs);
					if (uia != null)
					{
						Log.TraceEvent(TraceEventType.Information, 0,
							"SetIpAddressAndNetMask: got IP Addr={0} Mask={1} DupInfo={2} Transient={3} ValidTime={4}",
							uia.Address, uia.IPv4Mask, uia.DuplicateAddressDetectionState, uia.IsTransient, uia.AddressValidLifetime);
						ipSettings.IpAddr = uia.Address.ToString();
						ipSettings.NetMask = uia.IPv4Mask.ToString();
					}
				}
				else Log.TraceEvent(TraceEventType.Warning, 0, 
					"SetIpAddressAndNetMask interface '{0}' has multiple IP addresses assigned ({1})", 
					iface.Name, ipSettings.UnvalidatedIpAddress);
			}
			ipSettings.IpEnabled = operational;
		}

		private bool HasInvalidOrConflictingIpAddrs(IEnumerable<UnicastIPAddressInformation> addrs)
		{
			var invalid = false;
			foreach (var ui in addrs)
			{
				if (!IsValidAddr(ui))
				{
					Log.TraceEvent(TraceEventType.Error, 0, "HasInvalidOrConflictingIpAddrs Found invalid IP address {0} with state {1}", ui.Address, ui.DuplicateAddressDetectionState);
					// Does not stop at the first match, so every invalid address gets logged.
					invalid = true;
				}
			}

			return invalid;
		}

		private bool HasMultipleValidAddrs(IEnumerable<UnicastIPAddressInformation> addrs)
		{
			return addrs.Count(ui => IsValidAddr(ui)) > 1;
		}

		private UnicastIPAddressInformation GetFirstValidAddr(IEnumerable<UnicastIPAddressInformation> addrs)
		{
			return addrs.FirstOrDefault(IsValidAddr);
		}

		/// <summary>
		/// Duplicate, Deprecated and Invalid states all count as unusable.
		/// </summary>
		private bool IsValidAddr(UnicastIPAddressInformation addr)
		{
			return addr.DuplicateAddressDetectionState == DuplicateAddressDetectionState.Preferred ||
			       addr.DuplicateAddressDetectionState == DuplicateAddressDetectionState.Tentative;
		}

		private NetworkInterface GetInterface(string guidStr)
		{
			try
			{
				// Exact, case-sensitive match on the Id string; the first matching interface wins.
				return NetworkInterface
					.GetAllNetworkInterfaces()
					.FirstOrDefault(ni => ni.Id == guidStr);
			}
			catch (Exception e)
			{
				Log.TraceEvent(TraceEventType.Error, 0, "GetInterface threw {0}", e);
			}
			return null;
		}

		private IEnumerable<UnicastIPAddressInformation> GetIpv4UnicastAddrs(NetworkInterface iface)
		{
			return iface.GetIPProperties().UnicastAddresses.Where(ui => ui.Address.AddressFamily == AddressFamily.InterNetwork);
		}

		private string GetDnsAddrs(NetworkInterface iface)
		{
			var ipColl = iface.GetIPProperties().DnsAddresses.Where(ip => ip.AddressFamily == AddressFamily.InterNetwork);
			var sb = new StringBuilder();
			foreach (IPAddress ip in ipColl)
			{
				sb.AppendFormat("{0} ", ip.ToString());
			}

			return FormatAddrString(sb.ToString());
		}

		private string GetGateway(NetworkInterface iface)
		{
			// Gateway addresses are not filtered by address family, unlike the DNS and unicast
			// lists.
			var gwAddressCollection = iface.GetIPProperties().GatewayAddresses;
			var sb = new StringBuilder();
			foreach (var gwIp in gwAddressCollection)
			{
				sb.AppendFormat("{0} ", gwIp.Address.ToString());
			}

			return FormatAddrString(sb.ToString());
		}

		private string FormatAddrString(string addrs)
		{
			var addrStr = addrs.Trim();
			if (!string.IsNullOrWhiteSpace(addrStr)) return addrStr;
			return IP_V4_ADDRESS_INVALID_VALUE;
		}
	}
}

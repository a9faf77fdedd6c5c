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

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    ///     Network interface query utilities.
    /// </summary>
    public class NetworkInterfaceUtils
    {
        /// <summary>
        /// Taken by GetIpSettings(NetworkInterface), so concurrent calls on one instance build
        /// their results one at a time.
        /// </summary>
        readonly object syncRoot = new object();

        static readonly SeverityTraceSource trace = new SeverityTraceSource("NetworkInterfaceUtils",
                                                                             SourceLevels.Warning);

        /// <summary>
        ///     Gets the current IP settings for the interface uniquely identified by <c>guidStr</c>.
        ///     The string format is <c>{B8C7C6D9-5E8B-437B-A7E2-6E7C69559817}</c>
        /// </summary>
        /// <param name="guidStr">the GUID string uniquely identifying the adapter.</param>
        /// <returns></returns>
        public IpSettings GetIpSettings(string guidStr)
        {
            NetworkInterface netIf = GetInterface(guidStr);

            if (netIf == null)
                return new IpSettings("0.0.0.0");

            IpSettings result = GetIpSettings(netIf);
            return result;
        }

        /// <summary>
        ///     Gets the IP settings for the specified <c>NetworkInterface</c>
        /// </summary>
        /// <param name="iface"></param>
        /// <returns></returns>
        public IpSettings GetIpSettings(NetworkInterface iface)
        {
            try
            {
                lock (syncRoot)
                {
                    // Fields set neither here nor in SetIpAddressAndNetMask keep what the
                    // constructor gives them, for example IpAddr when the adapter has several
                    // valid addresses.
                    var result = new IpSettings("0.0.0.0")
                                 {
                                     DhcpMode = iface.GetIPProperties().GetIPv4Properties().IsDhcpEnabled,
                                     DnsAddrs = GetDnsAddresses(iface),
                                     Gateway = GetGateways(iface),
                                     HasAutomaticPrivateIpAddr =
                                         iface.GetIPProperties().GetIPv4Properties().IsAutomaticPrivateAddressingActive
                                 };

                    // now get the IP address, dupe detect state, and netmask
                    SetIpAddressAndNetMask(result, iface);

                    // return the complete object
                    return result;
                }
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "GetIpSettings threw {0}", ex);
            }

            return new IpSettings("0.0.0.0");
        }

        private void SetIpAddressAndNetMask(IpSettings settings, NetworkInterface iface)
        {
            // ToList takes one snapshot, so the join, count, conflict scan and first-valid search
            // below all see the same addresses; enabled then depends on the interface being Up.
            var unicastAddrs = GetIpv4UnicastAddresses(iface).ToList();

            bool enabled = unicastAddrs != null && iface.OperationalStatus == OperationalStatus.Up;
            if (enabled)
            {
                // legit address
                settings.UnvalidatedIpAddress = unicastAddrs.Select(x => x.Address).AsString(false, false, " ");
                settings.HasMultipleIpAddresses = HasMultipleValidAddresses(unicastAddrs);
                settings.HasIpAddressConflict = HasInvalidOrConflictingIpAddrs(unicastAddrs);

                // With two or more valid addresses none is picked, so IpAddr and NetMask keep
                // their constructor values and only a warning is traced.
                if (!settings.HasMultipleIpAddresses)
                {
                    // Null when the list is empty or every address is in a state other than
                    // Preferred or Tentative, in which case IpAddr and NetMask are left alone.
                    var ip = FirstValidAddress(unicastAddrs);
                    if (ip != null)
                    {
                        trace.TraceEvent(TraceEventType.Information, 0,
                                         "SetIpAddressAndNetMask: got IP Addr={0} Mask={1} DupInfo={2} Transient={3} ValidTime={4}",
                                         ip.Address, ip.IPv4Mask, ip.DuplicateAddressDetectionState, ip.IsTransient,
                                         ip.AddressValidLifetime);
                        settings.IpAddr = ip.Address.ToString();
                        settings.NetMask = ip.IPv4Mask.ToString();
                    }
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Warning, 0,
                                     "SetIpAddressAndNetMask interface '{0}' has multiple IP addresses assigned ({1})",
                                     iface.Name, settings.UnvalidatedIpAddress);
                }
            }

            // Set on every path, so an interface that is not Up reports IpEnabled false with its
            // address fields untouched.
            settings.IpEnabled = enabled;
        }

        /// <summary>
        /// Scans every address instead of stopping at the first bad one so that each is logged;
        /// returns true if any has a state such as Duplicate or Deprecated.
        /// </summary>
        bool HasInvalidOrConflictingIpAddrs(IEnumerable<UnicastIPAddressInformation> addrs)
        {
            bool invalidAddrFound = false;
            foreach (UnicastIPAddressInformation ifprops in addrs)
            {
                if (!IsValidAddress(ifprops))
                {
                    trace.TraceEvent(TraceEventType.Error, 0,
                                     "HasInvalidOrConflictingIpAddrs Found invalid IP address {0} with state {1}",
                                     ifprops.Address, ifprops.DuplicateAddressDetectionState);
                    invalidAddrFound = true;
                }
            }
            return invalidAddrFound;
        }

        /// <summary>
        /// Example: one Preferred and one Duplicate address give a count of 1, so the result is
        /// false.
        /// </summary>
        bool HasMultipleValidAddresses(IEnumerable<UnicastIPAddressInformation> addrs)
        {
            return addrs.Count(IsValidAddress) > 1;
        }


        UnicastIPAddressInformation FirstValidAddress(IEnumerable<UnicastIPAddressInformation> addrs)
        {
            return addrs.FirstOrDefault(IsValidAddress);
        }

        /// <summary>
        /// Tentative counts as valid, so an address still undergoing duplicate detection is
        /// accepted.
        /// </summary>
        bool IsValidAddress(UnicastIPAddressInformation addr)
        {
            return addr.DuplicateAddressDetectionState == DuplicateAddressDetectionState.Preferred ||
                   addr.DuplicateAddressDetectionState == DuplicateAddressDetectionState.Tentative;
        }

        NetworkInterface GetInterface(string guidStr)
        {
            try
            {
                var allIf = NetworkInterface.GetAllNetworkInterfaces();
                // Uses ordinal, case-sensitive string equality, so the GUID string must match the
                // braces and letter case of the Id exactly.
                NetworkInterface expr = allIf.FirstOrDefault(x => x.Id == guidStr);
                return expr;
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "GetInterface threw {0}", ex);
            }

            return null;
        }

        IEnumerable<UnicastIPAddressInformation> GetIpv4UnicastAddresses(NetworkInterface iface)
        {
            // Filtering to InterNetwork drops IPv6 addresses; the Where is lazy, and
            // SetIpAddressAndNetMask fixes it with ToList.
            return iface.GetIPProperties().UnicastAddresses
                        .Where(x => x.Address.AddressFamily == AddressFamily.InterNetwork);
        }

        string GetDnsAddresses(NetworkInterface iface)
        {
            // Only IPv4 DNS servers are kept, while GetGateways below keeps gateways of every
            // address family.
            IEnumerable<IPAddress> dnsAddrs = iface.GetIPProperties().DnsAddresses
                                                   .Where(x => x.AddressFamily == AddressFamily.InterNetwork);
            var dnsBuilder = new StringBuilder();
            foreach (IPAddress dns in dnsAddrs)
            {
                dnsBuilder.AppendFormat("{0} ", dns.ToString());
            }

            return TrimOrAnyAddress(dnsBuilder.ToString());
        }

        string GetGateways(NetworkInterface iface)
        {
            GatewayIPAddressInformationCollection gwAddrs = iface.GetIPProperties().GatewayAddresses;
            var gwBuilder = new StringBuilder();
            foreach (GatewayIPAddressInformation gateway in gwAddrs)
            {
                gwBuilder.AppendFormat("{0} ", gateway.Address.ToString());
            }

            return TrimOrAnyAddress(gwBuilder.ToString());
        }

        string TrimOrAnyAddress(string value)
        {
            string x = value.Trim();
            if (!string.IsNullOrWhiteSpace(x))
                return x;
            return "0.0.0.0";
        }
    }
}

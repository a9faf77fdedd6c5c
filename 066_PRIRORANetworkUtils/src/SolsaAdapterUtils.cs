/*
 * Chooses which LAN adapter to use from lists of WMI adapter objects, and can remember the choice
 * through SavedSolsaAdapter. GetDetectedSolsaLanAdapter drives the flow: it filters the usable
 * adapters and stores their names for AvailableAdapterNames. When saving is enabled, a previously
 * saved connection name is matched first. Otherwise it picks the IP-enabled configuration with the
 * lowest connection metric, falling back to the MAC of the interface that holds the host's first
 * IPv4 address. The chosen adapter's connection name becomes DetectedAdapterName, which
 * SaveInitialDetectedAdapterName can persist afterwards.
 */
namespace PRIRORA.NetworkUtils
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Management;
    using System.Net;
    using System.Net.NetworkInformation;

    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    public class SolsaAdapterUtils
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SolsaAdapterUtils", System.Diagnostics.SourceLevels.Information);
        private readonly SavedSolsaAdapter savedAdapter;
        /// <summary>
        /// When false, the saved name is neither read during detection nor written by the save
        /// methods.
        /// </summary>
        private readonly bool adapterNameSavedToFile;
        private string detectedAdapterName;
        /// <summary>
        /// Starts as an empty array rather than null, so AvailableAdapterNames can be enumerated
        /// before any detection has run.
        /// </summary>
        private string[] availableAdapterNames = new string[0];

        public SolsaAdapterUtils(bool adapterNameSavedToFile)
        {
            this.adapterNameSavedToFile = adapterNameSavedToFile;
            this.savedAdapter = new SavedSolsaAdapter(traceSource);
        }

        public void SaveCurrentSolsaAdapterName(string name)
        {
            if (this.adapterNameSavedToFile)
            {
                this.savedAdapter.SaveConnectionName(name);
            }
        }

        public string[] AvailableAdapterNames
        {
            get
            {
                return this.availableAdapterNames;
            }
        }

        public string CurrentSavedAdapterName
        {
            get
            {
                return this.savedAdapter.SavedAdapterName;
            }
        }

        public string DetectedAdapterName
        {
            get
            {
                return this.detectedAdapterName;
            }

            private set
            {
                this.detectedAdapterName = value;
            }
        }

        /// <summary>
        /// Writes only when nothing is saved yet. It uses DetectedAdapterName, which only
        /// GetDetectedSolsaLanAdapter sets, so calling this before any detection passes null.
        /// </summary>
        public void SaveInitialDetectedAdapterName()
        {
            if (string.IsNullOrWhiteSpace(this.savedAdapter.SavedAdapterName))
            {
                this.SaveCurrentSolsaAdapterName(this.DetectedAdapterName);
            }
        }

        public ManagementObject GetDetectedSolsaLanAdapter(List<ManagementObject> infoObs, List<ManagementObject> configObs)
        {
            ManagementObject result = null;

            try
            {
                // Any exception during detection is traced and yields null; DetectedAdapterName
                // then keeps its value from an earlier successful run.
                result = this.DetectAdapter(infoObs, configObs);
                if (result != null)
                {
                    this.DetectedAdapterName = result.GetNetConnectionIDName();
                    traceSource.TraceEvent(TraceEventType.Information, 0, "Using LAN adapter \"{0}\" for SOLSA LAN interface", this.DetectedAdapterName);
                }
            }
            catch (Exception e)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Problems detecting non-embedded LAN {0}", e);
            }

            return result;
        }

        private ManagementObject DetectAdapter(List<ManagementObject> infoObs, List<ManagementObject> configObs)
        {
            ManagementObject detectedAdapter = null;
            // The usable list feeds the stored names and the saved-name match. The metric fallback
            // searches all of infoObs and configObs, so it can return an adapter that was filtered
            // out here.
            var adapterNames = GetUsableAdapters(infoObs);
            this.StoreAvailableAdapterNames(adapterNames);
            if (this.adapterNameSavedToFile)
            {
                detectedAdapter = this.GetSavedAdapter(adapterNames);
            }

            return detectedAdapter ?? this.GetLowestMetricAdapter(infoObs, configObs);
        }

        private void StoreAvailableAdapterNames(List<ManagementObject> adapters)
        {
            var index = 0;
            // The array is replaced on each detection and follows the order of the usable
            // adapters.
            this.availableAdapterNames = new string[adapters.Count];
            foreach (var currentWmiAdapter in adapters)
            {
                var detectedIDame = currentWmiAdapter.GetNetConnectionIDName();
                traceSource.TraceEvent(TraceEventType.Verbose, 0, "StoreAvailableAdapterNames: adding LAN adapter \"{0}\" ", detectedIDame);
                this.availableAdapterNames[index++] = detectedIDame;
            }
        }

        private List<ManagementObject> GetUsableAdapters(IEnumerable<ManagementObject> adapters)
        {
            // Each WMI property is read once per adapter through the chained projections. An
            // adapter stays only if it is enabled and has both a non-blank MAC and a non-blank
            // connection name, and the input order is kept.
            return adapters.Select(w => new { x = w, macAddress = w.GetMacAddress() }).Select(w => new { x = w, enabled = w.x.GetNetEnabled() }).Select(w => new { x = w, name = w.x.x.GetNetConnectionIDName() }).Where(w => w.x.enabled && !string.IsNullOrWhiteSpace(w.x.x.macAddress) && !string.IsNullOrWhiteSpace(w.name)).Select(w => w.x.x.x).ToList();
        }

        private ManagementObject GetSavedAdapter(List<ManagementObject> adapters)
        {
            ManagementObject result = null;
            // If no name can be loaded, the result is null and the caller falls back to the metric
            // search. Names are compared exactly and case-sensitively, and the first match wins.
            if (this.savedAdapter.LoadConnectionName())
            {
                foreach (ManagementObject adapter in adapters)
                {
                    // have we named this adapter before
                    var savedAdapter = adapter.GetNetConnectionIDName();
                    if (object.Equals(savedAdapter, this.savedAdapter.SavedAdapterName))
                    {
                        result = adapter;
                        break;
                    }
                }
            }

            return result;
        }

        private ManagementObject GetLowestMetricAdapter(List<ManagementObject> infoObs, List<ManagementObject> configObs)
        {
            // A null or blank MAC means no IP-enabled configuration had a MAC, so the host's IPv4
            // address is used instead; the IP out value is discarded here.
            var mac = this.GetLowestRoutingMetricAdapterMac(configObs);
            if (string.IsNullOrWhiteSpace(mac))
            {
                string ipAddress;
                this.GetNonEmbeddedLanAddresses(out mac, out ipAddress);
            }

            return FindAdapterByMac(mac, infoObs);
        }

        private string GetLowestRoutingMetricAdapterMac(List<ManagementObject> configObs)
        {
            string result = null;
            uint minRoutingMetric = uint.MaxValue;
            foreach (ManagementObject adapter in configObs)
            {
                if (adapter.GetIPEnabled())
                {
                    // Wmi returns list sorted by default route metric in numeric sort order
                    var metric = adapter.GetIPConnectionMetric();
                    var macAddr = adapter.GetMacAddress();
                    
                    // Strict less-than keeps the first adapter on ties: metrics 20, 10, 10 select
                    // the MAC of the first 10.
                    if (metric < minRoutingMetric && !string.IsNullOrWhiteSpace(macAddr))
                    {
                        traceSource.TraceEvent(TraceEventType.Verbose, 0, "GetLowestRoutingMetricAdapterMac found metric {0} for {1}", metric, macAddr);
                        minRoutingMetric = metric;
                        result = macAddr;
                    }
                }
            }

            return result;
        }

        private void GetNonEmbeddedLanAddresses(out string macAddress, out string ipAddress)
        {
            // never bind the live adapter
            ipAddress = IPAddress.Loopback.ToString();
            macAddress = "00bad0add000"; // not null or empty, doesn't matter as long as it doesn't match on an adapter
            try
            {
                // With no IPv4 address the loopback address is looked up, which no non-loopback
                // interface holds, so the first hardware MAC is used.
                var ip = this.GetLocalIpv4Addresses().FirstOrDefault() ?? IPAddress.Loopback;
                var mac = this.GetMacForIpAddress(ip);
                if (mac == null)
                {
                    traceSource.TraceEvent(TraceEventType.Verbose, 0, "GetNonEmbeddedLanAddresses did not find a MAC for IP address {0}", ip);
                    macAddress = LocalHost.GetFirstHardwareMacAddress();
                }
                else
                {
                    ipAddress = ip.ToString();
                    macAddress = mac.ToString();
                }
            }
            catch (Exception e)
            {
                // On failure the preset out values remain, so GetLowestMetricAdapter finds no
                // adapter and returns null.
                traceSource.TraceEvent(TraceEventType.Error, 0, "GetNonEmbeddedLanAddresses exception {0}", e);
            }
        }

        private ManagementObject FindAdapterByMac(string macAddress, IEnumerable<ManagementObject> adapters)
        {
            // Find the first WMI adapter that has this MAC address
            ManagementObject result = null;
            foreach (ManagementObject currentWmiAdapter in adapters)
            {
                var currentAdapterMac = currentWmiAdapter.GetMacAddress();
                // Blank adapter MACs are skipped, so a null or blank macAddress never matches and
                // the result is null.
                if (!string.IsNullOrWhiteSpace(currentAdapterMac) && object.Equals(currentAdapterMac, macAddress))
                {
                    result = currentWmiAdapter;
                    break;
                }
            }

            return result;
        }

        private IEnumerable<IPAddress> GetLocalIpv4Addresses()
        {
            // Resolves the machine name through DNS, so the addresses follow the resolver's order,
            // and a failed lookup throws into the caller's catch.
            return Dns.GetHostEntry(ProcessUtil.MachineName).AddressList.Where(a => IsIpv4Address(a)).ToList();
        }

        private bool IsIpv4Address(IPAddress a)
        {
            return a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork;
        }

        private PhysicalAddress GetMacForIpAddress(IPAddress address)
        {
            foreach (NetworkInterface ni in LocalHost.GetAllNonLoopbackInterfaces().ToList())
            {
                // Returns the MAC of the first non-loopback interface that lists this exact
                // address among its unicast addresses, or null if none does.
                if (ni.GetIPProperties().UnicastAddresses.Any((ip) => { return ip.Address.Equals(address); }))
                {
                    return ni.GetPhysicalAddress();
                }
            }

            return null;
        }
    }
}

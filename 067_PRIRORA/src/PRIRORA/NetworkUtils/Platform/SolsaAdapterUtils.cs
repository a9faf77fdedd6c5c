/*
 * Chooses the adapter that serves as the SOLSA LAN interface from WMI adapter objects and their IP
 * configuration objects, and remembers its connection name. GetDetectedSolsaLanAdapter calls
 * FindLanAdapter, which keeps enabled, named adapters that have a MAC and records their names in
 * AvailableAdapterNames. When the Options family flags allow it, the saved connection name is
 * tried first. Failing that, the adapter with the lowest IPConnectionMetric is found by MAC; if no
 * configuration qualifies, the MAC comes from the host's first IPv4 address via its network
 * interface. SaveInitialDetectedAdapterName should run after detection, since it saves
 * DetectedAdapterName.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Collections;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

using NetworkUtils;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform
{
  public class SolsaAdapterUtils
  {
    private readonly SavedSolsaAdapter m_savedSolsaAdapter;
    /// <summary>
    /// Set once from the Options family flags, this gates both saving a name and looking up the
    /// saved one; without it, detection uses the routing metric only.
    /// </summary>
    private readonly bool m_haveDot2Support;
    private string m_detectedSolsaAdapterName;
    /// <summary>
    /// Starts as an empty array so AvailableAdapterNames is never null before the first detection;
    /// each FindLanAdapter call replaces it.
    /// </summary>
    private string[] m_availableAdapterNames = new string[0];
    private static readonly SeverityTraceSource s_trace =
      new SeverityTraceSource(nameof(SolsaAdapterUtils), SourceLevels.Information);

    public SolsaAdapterUtils()
    {
      m_haveDot2Support = (Options.Options.IsLiveFamily || Options.Options.IsBroadcastFamily);

      m_savedSolsaAdapter = new SavedSolsaAdapter(s_trace);
    }

    public void SaveCurrentSolsaAdapterName(string name)
    {
      if (m_haveDot2Support)
      {
        m_savedSolsaAdapter.SaveConnectionName(name);
      }
    }

    public string[] AvailableAdapterNames
    {
      get { return m_availableAdapterNames; }
    }

    public string CurrentSavedAdapterName
    {
      get { return m_savedSolsaAdapter.SavedAdapterName; }
    }

    public string DetectedAdapterName
    {
      get
      {
        return m_detectedSolsaAdapterName;
      }
      private set
      {
        m_detectedSolsaAdapterName = value;
      }
    }

    /// <summary>
    ///  Used in Live software.  Save adapter which was detected if no adapter name has been saved yet.
    ///  This needs to be run after an adapter has been chosen.
    /// </summary>
    public void SaveInitialDetectedAdapterName()
    {
      // Saves only when no name is stored yet, so an existing saved name is kept. Before any
      // detection, DetectedAdapterName is still null, and that null is what gets passed on.
      if (string.IsNullOrWhiteSpace(m_savedSolsaAdapter.SavedAdapterName))
      {
        SaveCurrentSolsaAdapterName(DetectedAdapterName);
      }
    }

    /// <summary>
    /// Find best SOLSA LAN connection name, first check saved name, else look for LAN using lowest routing metric.
    /// </summary>
    /// <param name="infoObs"></param>
    /// <param name="configObs"></param>
    /// <returns></returns>
    public System.Management.ManagementObject GetDetectedSolsaLanAdapter(
      List<ManagementObject> infoObs, List<ManagementObject> configObs)
    {
      System.Management.ManagementObject result = null;

      try
      {
        result = FindLanAdapter(infoObs, configObs);
        if (result != null)
        {
          // DetectedAdapterName changes only when an adapter is found, so a failed detection
          // leaves the previous name in place.
          DetectedAdapterName = AdapterWmiUtils.GetNetConnectionIDName(result);

            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Using LAN adapter \"{0}\" for SOLSA LAN interface", new object[] { DetectedAdapterName });
        }

      }
      catch (Exception e)
      {
        // Any exception in the search is logged, and null is returned, because result is assigned
        // only when FindLanAdapter returns.
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Problems detecting non-embedded LAN {0}", (object)e);
      }

      return result;
    }

    private System.Management.ManagementObject FindLanAdapter(
      List<ManagementObject> infoObs, List<ManagementObject> configObs)
    {
      System.Management.ManagementObject moCandidate = null;

      var objectsMACsNames = GetEnabledNamedAdapters(infoObs);
      // Names come from the filtered list, but the routing-metric path below searches all of
      // infoObs, so the chosen adapter may be missing from AvailableAdapterNames.
      StoreAvailableAdapterNames(objectsMACsNames);

      if (m_haveDot2Support)
      {
        moCandidate = FindSavedAdapter(objectsMACsNames);
      }

      return moCandidate ?? FindAdapterByRoutingMetric(infoObs, configObs);
    }

    private void StoreAvailableAdapterNames(
      List<ManagementObject> adapters)
    {
      int index = 0;
      m_availableAdapterNames = new string[adapters.Count];
      foreach (ManagementObject adapter in adapters)
      {
        var name = AdapterWmiUtils.GetNetConnectionIDName(adapter);
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "StoreAvailableAdapterNames: adding LAN adapter \"{0}\" ", new object[] { name });
        m_availableAdapterNames[index++] = name;
      }
    }

    private List<ManagementObject> GetEnabledNamedAdapters(
      IEnumerable<ManagementObject> adapters)
    {
      // Each adapter's MAC, NetEnabled and NetConnectionID are all read before the Where filter.
      // Failed reads give an empty string, false or null, which drops the adapter.
      return adapters.Select(mo => new { managementObject = mo, macAddress = AdapterWmiUtils.GetMacAddress(mo) }).Select(x => new
      {
        managementObject = x.managementObject,
        macAddress = x.macAddress,
        enabled = AdapterWmiUtils.GetNetEnabled(x.managementObject)
      }).Select(x => new
      {
        managementObject = x.managementObject,
        macAddress = x.macAddress,
        enabled = x.enabled,
        name = AdapterWmiUtils.GetNetConnectionIDName(x.managementObject)
      }).Where(x => x.enabled && !string.IsNullOrWhiteSpace(x.macAddress) && !string.IsNullOrWhiteSpace(x.name))
        .Select(x => x.managementObject).ToList();
    }

    private System.Management.ManagementObject FindSavedAdapter(
      List<ManagementObject> adapters)
    {
      System.Management.ManagementObject moCandidate = null;

      if (m_savedSolsaAdapter.LoadConnectionName())
      {
        // Compares NetConnectionID with the saved name exactly and case-sensitively and takes the
        // first hit. The result is null when nothing was loaded or nothing matches.
        if (null != (moCandidate = adapters.Where(adapter => object.Equals((object)AdapterWmiUtils.GetNetConnectionIDName(adapter), (object)m_savedSolsaAdapter.SavedAdapterName)).FirstOrDefault()))
          return moCandidate;
      }
      return moCandidate;
    }

    private System.Management.ManagementObject FindAdapterByRoutingMetric(
      List<ManagementObject> infoObs, List<ManagementObject> configObs)
    {
      // configObs carry the IP metric while infoObs are returned, so the chosen MAC links the two
      // lists.
      var str1 = GetLowestRoutingMetricAdapterMac(configObs);
      string name;
      if (string.IsNullOrWhiteSpace(str1))
        GetNonEmbeddedLanAddresses(out str1, out name);

      return FindAdapterByMac(str1, (IEnumerable<ManagementObject>)infoObs);
    }

    private string GetLowestRoutingMetricAdapterMac(
      List<ManagementObject> configObs)
    {
      string macAddress = null;
      // Starting at uint.MaxValue with a strict less-than test means ties keep the earlier adapter
      // and a failed metric read never wins. Metrics 25, 10, 10 select the first adapter with 10.
      var currentIpMetric = uint.MaxValue;
      foreach (var adapter in configObs)
      {
        if (AdapterWmiUtils.GetIPEnabled(adapter))
        {
          var ipConnectionMetric = AdapterWmiUtils.GetIPConnectionMetric(adapter);
          var macAddressCandidate = AdapterWmiUtils.GetMacAddress(adapter);
          if ((ipConnectionMetric < currentIpMetric) && !string.IsNullOrWhiteSpace(macAddressCandidate))
          {
             s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "GetLowestRoutingMetricAdapterMac found metric {0} for {1}", ipConnectionMetric, macAddressCandidate);
            currentIpMetric = ipConnectionMetric;
            macAddress = macAddressCandidate;
          }
        }
      }

      return macAddress;
    }

    private void GetNonEmbeddedLanAddresses(out string macAddress, out string ipAddress)
    {
      // The out values get defaults before the try, so both are assigned even when an exception
      // occurs, and the defaults are then the result.
      ipAddress = IPAddress.Loopback.ToString();
      macAddress = "00bad0add000";

      try
      {
        // Takes the first IPv4 address the resolver returns for the machine name, or loopback if
        // there is none. Loopback lies on no non-loopback interface, so that case ends in the
        // GetFirstHardwareMacAddress fallback.
        var editor = GetLocalIpv4Addresses().FirstOrDefault() ?? IPAddress.Loopback;
        var service = FindPhysicalAddress(editor);

        if (service == null)
        {
           s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "GetNonEmbeddedLanAddresses did not find a MAC for IP address {0}", (object)editor);
          macAddress = LocalHost.GetFirstHardwareMacAddress();
        }
        else
        {
          // ipAddress is updated only on this path. PhysicalAddress.ToString gives hex digits with
          // no separators, like the colon-free form from GetMacAddress.
          ipAddress = editor.ToString();
          macAddress = service.ToString();
        }
      }
      catch (Exception e)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetNonEmbeddedLanAddresses exception {0}", e);
      }
    }

    private System.Management.ManagementObject FindAdapterByMac(string macAddressToFind, IEnumerable<ManagementObject> adapters)
    {
      System.Management.ManagementObject result = null;
      foreach (var managementObject in adapters)
      {
        var macAddress = AdapterWmiUtils.GetMacAddress(managementObject);
        if (!string.IsNullOrWhiteSpace(macAddress))
        {
          // Exact string comparison means the target must have the same colon-free form and letter
          // case. The first match wins, and null is returned when none matches.
          if (Equals(macAddress, macAddressToFind))
          {
            result = managementObject;
            break;
          }
        }
      }
      return result;
    }
    
    private IEnumerable<IPAddress> GetLocalIpv4Addresses()
    {
      // Dns.GetHostEntry can throw when resolution fails; its only caller wraps the call in a try.
      return (from addressList in Dns.GetHostEntry((ProcessUtil.MachineName)).AddressList
        where addressList.AddressFamily == AddressFamily.InterNetwork
        select addressList).ToList<IPAddress>();
    }

    private PhysicalAddress FindPhysicalAddress(IPAddress ipAddress)
    {
      foreach (var x in LocalHost.GetAllNonLoopbackInterfaces().ToList())
      {
        IPInterfaceProperties ipProperties = x.GetIPProperties();
        Func<UnicastIPAddressInformation, bool> func;
        // An interface matches when any of its unicast addresses equals the given IP. The first
        // matching interface's MAC is returned, else null.
        func = info => info.Address.Equals(ipAddress);

        if (ipProperties.UnicastAddresses.Any(func))
          return x.GetPhysicalAddress();

      }
      return null;
    }
  }
}

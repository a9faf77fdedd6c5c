/*
 * Selects LAN adapters by comparing each WMI adapter's Description exactly against a fixed list of
 * known descriptions. Each match is registered under NetAdapterId.Lan through the base class's
 * AddAdapter.
 */
using System.Linq;
using System.Collections.Generic;
using System.Management;

using PRIRORA.NetworkUtils.Platform;

namespace NetworkUtils.Platform
{
  internal class SoloAdapterDetection : AdapterDetection
  {
    private static readonly List<string> s_lanAdapterDescriptions = new List<string>() { "Intel(R) Ethernet Connection I217-LM" };
    public SoloAdapterDetection()
    {
      DetectionActions = new Dictionary<NetAdapterId, System.Action<List<ManagementObject>>>()
      {
        {NetAdapterId.Lan, DetectLan}
      };
    }

    private void DetectLan(List<ManagementObject> adapters)
    {
      foreach (var adapter in adapters)
      {
        var description = (string)adapter.GetPropertyValue("Description");
        if (!string.IsNullOrWhiteSpace(description))
        {
          // List.Contains uses exact, case-sensitive string equality, so a description that
          // differs only in case or spacing does not match.
          if (s_lanAdapterDescriptions.Contains(description))
          {
            AddAdapter(NetAdapterId.Lan, adapter);
          }
        }
      }
    }
  }
}

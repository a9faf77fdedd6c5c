/*
 * Registers a LAN action with the AdapterDetection base. When called, the action adds no adapter
 * and only writes a warning trace.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;

namespace PRIRORA.NetworkUtils.Platform
{
  public class SolsaAdapterDetection : AdapterDetection
  {
    public SolsaAdapterDetection()
    {
      DetectionActions = new Dictionary<NetAdapterId, System.Action<List<ManagementObject>>>()
      {
        {NetAdapterId.Lan, DetectLan}
      };
    }

    private void DetectLan(List<ManagementObject> adapters)
    {
      s_trace.TraceEvent(TraceEventType.Warning, 0, "DetectLan called for SolsaAdapterDetection");
    }
  }
}

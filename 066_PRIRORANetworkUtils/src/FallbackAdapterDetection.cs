/*
 * Registers only the LAN role, and its handler just traces an error and adds nothing, so this
 * detector never raises NetAdapterFound.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Net.NetworkInformation;
using System.Diagnostics;

namespace PRIRORA.NetworkUtils
{
    public class FallbackAdapterDetection : AdapterDetection
    {
        public FallbackAdapterDetection()
        {
            DetectionActions = new Dictionary<NetAdapterId, Action<List<ManagementObject>>>() { { NetAdapterId.Lan,DetectLan } };
        }

        private void DetectLan(List<ManagementObject> foundRelevants)
        {
            s_trace.TraceEvent(TraceEventType.Error, 0, "DetectLan called for FallbackAdapterDetection");
        }
    }
}

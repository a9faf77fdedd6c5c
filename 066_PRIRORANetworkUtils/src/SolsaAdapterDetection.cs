/*
 * Maps the Lan id to a handler that only logs a warning and adds no adapter, so detection records
 * nothing for Lan.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;

namespace PRIRORA.NetworkUtils
{
	public class SolsaAdapterDetection : AdapterDetection
	{
		public SolsaAdapterDetection()
		{
			DetectionActions = new Dictionary<NetAdapterId, Action<List<ManagementObject>>>
			{
				{ NetAdapterId.Lan, DetectLan}
			};
		}

		private void DetectLan(List<ManagementObject> adapters)
		{
			s_trace.TraceEvent(TraceEventType.Warning, 0, "DetectLan called for SolsaAdapterDetection");
		}
	}
}

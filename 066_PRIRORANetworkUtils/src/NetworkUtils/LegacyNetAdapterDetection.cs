/*
 * Gives the legacy detector one detection action, for the Lan id. DetectLan scans every adapter's
 * Description and skips blank ones. It hands each exact match against the caption list to
 * AddAdapter, so several matching adapters are each added.
 */
using System.Collections.Generic;
using System.Management;

namespace NetworkUtils
{
	/// <summary>
	/// Implements LegacyNetAdapterDetection
	/// </summary>
	internal class LegacyNetAdapterDetection : PRIRORA.NetworkUtils.AdapterDetection
	{
		public LegacyNetAdapterDetection()
		{
			DetectionActions = new Dictionary<PRIRORA.NetworkUtils.NetAdapterId, System.Action<List<ManagementObject>>>
			{
				{ PRIRORA.NetworkUtils.NetAdapterId.Lan, DetectLan},
			};
		}

		private static readonly List<string> lanAdapterCaptions = new List<string>
		{
			"Intel(R) Ethernet Connection I217-LM"
		};

		private void DetectLan(List<ManagementObject> adapters)
		{
			foreach (ManagementObject mob in adapters)
			{
				var caption = (string)mob.GetPropertyValue("Description");
				if (string.IsNullOrWhiteSpace(caption)) continue;

				if (lanAdapterCaptions.Contains(caption))
				{
					AddAdapter(PRIRORA.NetworkUtils.NetAdapterId.Lan, mob);
				}
			}
		}
	}
}

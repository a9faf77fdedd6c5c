/*
 * Registers one detection handler, for the LAN role, that picks adapters by exact match of their
 * WMI Description; the base class reaches it through DetectionActions with the candidate
 * ManagementObject list.
 */
using System;
using System.Collections.Generic;
using System.Management;
using PRIRORA.NetworkUtils.Platform;


namespace NetworkUtils.Platform
{
	internal class ConditionFactory : AdapterDetection
	{
		public ConditionFactory()
		{
			DetectionActions = new Dictionary<NetAdapterId, Action<List<ManagementObject>>> {
				{
					NetAdapterId.Lan,
					DeletePlugin
				}
			};
		}

		private static readonly List<string> pathDisposed = new List<string> {
			"Intel(R) Ethernet Connection I217-LM"
		};

		/// <summary>
		/// Every adapter whose Description is listed in pathDisposed is added, so several can
		/// match; null or blank descriptions are skipped, and no match assigns nothing.
		/// </summary>
		private void DeletePlugin(List<ManagementObject> nameAvailable)
		{
			foreach (ManagementObject current in nameAvailable)
			{
				string text = (string)current.GetPropertyValue("Description");
				bool flag = !string.IsNullOrWhiteSpace(text);
				if (flag)
				{
					bool flag2 = pathDisposed.Contains(text);
					if (flag2)
					{
						AddAdapter(NetAdapterId.Lan, current);
					}
				}
			}
		}
	}
}

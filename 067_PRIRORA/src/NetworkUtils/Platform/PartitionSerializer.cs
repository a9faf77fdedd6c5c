/*
 * Assigns six adapter roles by mapping each NetAdapterId to a handler in DetectionActions. OCP
 * primary and secondary are chosen by exact Description match. Dante primary, Dante secondary and
 * StudioIntegration take positions 1, 2 and 3 of a group of four adapters sharing one PnP ID
 * string. LAN takes position 0 of that group unless a Description match comes first. The REV_0C
 * string is preferred over the REV_06 one, and a role stays unassigned when neither gives exactly
 * four adapters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using PRIRORA.NetworkUtils.Platform;


namespace NetworkUtils.Platform
{
	internal class PartitionSerializer : AdapterDetection
	{
		private const string lastMessage = "VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_06";

		private const string syncObjectCollection = "VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_0C";

		public PartitionSerializer()
		{
			// Each handler gets the same candidate list and runs independently, so the positional
			// roles split one group only because all four repeat the same group choice.
			DetectionActions = new Dictionary<NetAdapterId, Action<List<ManagementObject>>> {
				{
					NetAdapterId.OcpPrimary,
					QuoteMenu
				},
				{
					NetAdapterId.OcpSecondary,
					ClearCommand
				},
				{
					NetAdapterId.DantePrimary,
					UncheckNode
				},
				{
					NetAdapterId.DanteSecondary,
					QuoteStore
				},
				{
					NetAdapterId.Lan,
					DeletePlugin
				},
				{
					NetAdapterId.StudioIntegration,
					SortSelection
				}
			};
		}

		/// <summary>
		/// uriCache feeds OcpPrimary, rootFilter feeds LAN and nodeMap feeds OcpSecondary;
		/// List.Contains compares the whole string exactly and case-sensitively.
		/// </summary>
		private static readonly List<string> uriCache = new List<string> {
			"Intel(R) Ethernet Connection I217-LM"
		};

		private static readonly List<string> rootFilter = new List<string> {
			"Intel(R) Ethernet Connection (7) I219-LM"
		};

		private static readonly List<string> nodeMap = new List<string> {
			"Intel(R) I210 Gigabit Network Connection"
		};

		/// <summary>
		/// Stops at the first Description hit, so at most one adapter is assigned that way, and
		/// only falls back to the group when none matches. Example: four REV_0C adapters and no
		/// listed description give element 0 to LAN, while elements 1 to 3 go to the Dante and
		/// studio roles.
		/// </summary>
		private void DeletePlugin(List<ManagementObject> nameAvailable)
		{
			foreach (ManagementObject current in nameAvailable)
			{
				string text = (string)current.GetPropertyValue("Description");
				bool flag = !string.IsNullOrWhiteSpace(text);
				if (flag)
				{
					bool flag2 = rootFilter.Contains(text);
					if (flag2)
					{
						AddAdapter(NetAdapterId.Lan, current);
						return;
					}
				}
			}
			ManagementObject[] indexedAdaptersWithPnpId = GetIndexedAdaptersWithPnpId(
				nameAvailable.ToList<ManagementObject>(),
				"VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_06"
			);
			ManagementObject[] indexedAdaptersWithPnpId2 = GetIndexedAdaptersWithPnpId(
				nameAvailable.ToList<ManagementObject>(),
				"VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_0C"
			);
			// The REV_0C group wins whenever it has exactly four members, even if the REV_06 group
			// also has four; three or five matches make that group count as absent.
			bool flag3 = indexedAdaptersWithPnpId2.Length == 4;
			if (flag3)
			{
				AddAdapter(NetAdapterId.Lan, indexedAdaptersWithPnpId2[0]);
			}
			else
			{
				bool flag4 = indexedAdaptersWithPnpId.Length == 4;
				if (flag4)
				{
					AddAdapter(NetAdapterId.Lan, indexedAdaptersWithPnpId[0]);
				}
			}
		}

		/// <summary>
		/// Unlike DeletePlugin this keeps looping after a match, so every matching adapter is
		/// passed to AddAdapter for OcpPrimary.
		/// </summary>
		private void QuoteMenu(List<ManagementObject> nameAvailable)
		{
			foreach (ManagementObject current in nameAvailable)
			{
				string text = (string)current.GetPropertyValue("Description");
				bool flag = !string.IsNullOrWhiteSpace(text);
				if (flag)
				{
					bool flag2 = uriCache.Contains(text);
					if (flag2)
					{
						AddAdapter(NetAdapterId.OcpPrimary, current);
					}
				}
			}
		}

		private void ClearCommand(List<ManagementObject> nameAvailable)
		{
			foreach (ManagementObject current in nameAvailable)
			{
				string text = (string)current.GetPropertyValue("Description");
				bool flag = !string.IsNullOrWhiteSpace(text);
				if (flag)
				{
					bool flag2 = nodeMap.Contains(text);
					if (flag2)
					{
						AddAdapter(NetAdapterId.OcpSecondary, current);
					}
				}
			}
		}

		/// <summary>
		/// Takes position 1; the group choice must stay identical to DeletePlugin, QuoteStore and
		/// SortSelection, or the indexes would point into different groups.
		/// </summary>
		private void UncheckNode(List<ManagementObject> nameAvailable)
		{
			ManagementObject[] indexedAdaptersWithPnpId = GetIndexedAdaptersWithPnpId(
				nameAvailable.ToList<ManagementObject>(),
				"VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_06"
			);
			ManagementObject[] indexedAdaptersWithPnpId2 = GetIndexedAdaptersWithPnpId(
				nameAvailable.ToList<ManagementObject>(),
				"VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_0C"
			);
			bool flag = indexedAdaptersWithPnpId2.Length == 4;
			if (flag)
			{
				AddAdapter(NetAdapterId.DantePrimary, indexedAdaptersWithPnpId2[1]);
			}
			else
			{
				bool flag2 = indexedAdaptersWithPnpId.Length == 4;
				if (flag2)
				{
					AddAdapter(NetAdapterId.DantePrimary, indexedAdaptersWithPnpId[1]);
				}
			}
		}

		private void QuoteStore(List<ManagementObject> nameAvailable)
		{
			ManagementObject[] indexedAdaptersWithPnpId = GetIndexedAdaptersWithPnpId(
				nameAvailable.ToList<ManagementObject>(),
				"VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_06"
			);
			ManagementObject[] indexedAdaptersWithPnpId2 = GetIndexedAdaptersWithPnpId(
				nameAvailable.ToList<ManagementObject>(),
				"VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_0C"
			);
			bool flag = indexedAdaptersWithPnpId2.Length == 4;
			if (flag)
			{
				AddAdapter(NetAdapterId.DanteSecondary, indexedAdaptersWithPnpId2[2]);
			}
			else
			{
				bool flag2 = indexedAdaptersWithPnpId.Length == 4;
				if (flag2)
				{
					AddAdapter(NetAdapterId.DanteSecondary, indexedAdaptersWithPnpId[2]);
				}
			}
		}

		/// <summary>
		/// Position 3 is the last of the four; a group of any other size leaves StudioIntegration
		/// unassigned.
		/// </summary>
		private void SortSelection(List<ManagementObject> nameAvailable)
		{
			ManagementObject[] indexedAdaptersWithPnpId = GetIndexedAdaptersWithPnpId(
				nameAvailable.ToList<ManagementObject>(),
				"VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_06"
			);
			ManagementObject[] indexedAdaptersWithPnpId2 = GetIndexedAdaptersWithPnpId(
				nameAvailable.ToList<ManagementObject>(),
				"VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_0C"
			);
			bool flag = indexedAdaptersWithPnpId2.Length == 4;
			if (flag)
			{
				AddAdapter(NetAdapterId.StudioIntegration, indexedAdaptersWithPnpId2[3]);
			}
			else
			{
				bool flag2 = indexedAdaptersWithPnpId.Length == 4;
				if (flag2)
				{
					AddAdapter(NetAdapterId.StudioIntegration, indexedAdaptersWithPnpId[3]);
				}
			}
		}
	}
}

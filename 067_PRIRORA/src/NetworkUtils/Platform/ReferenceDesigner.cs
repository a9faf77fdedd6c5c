/*
 * Assigns four adapter roles. OCP primary and LAN are chosen by exact Description match against
 * two-entry lists, adding every match. Each Dante handler first calls LoadFile to find exactly two
 * PCI adapters under the REV_06 PnP string, then the REV_15 one. Only when that fails does it call
 * LoadMenuItem to find exactly two USB adapters by VID/PID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using PRIRORA.NetworkUtils.Platform;


namespace NetworkUtils.Platform
{
	internal class ReferenceDesigner : AdapterDetection
	{
		private const string idAvailable = "VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_06";

		private const string syncObject = "VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_15";

		private const string container = "VID_0B95&PID_1790";

		public ReferenceDesigner()
		{
			DetectionActions = new Dictionary<NetAdapterId, Action<List<ManagementObject>>> {
				{
					NetAdapterId.OcpPrimary,
					QuoteMenu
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
				}
			};
		}

		private static readonly List<string> filterDisposed = new List<string> {
			"Intel(R) 82579LM Gigabit Network Connection",
			"Intel(R) Ethernet Connection (2) I219-LM"
		};

		private static readonly List<string> reasonLength = new List<string> {
			"Intel(R) 82574L Gigabit Network Connection",
			"Intel(R) I210 Gigabit Network Connection"
		};

		private void QuoteMenu(List<ManagementObject> nameAvailable)
		{
			foreach (ManagementObject current in nameAvailable)
			{
				string text = (string)current.GetPropertyValue("Description");
				bool flag = !string.IsNullOrWhiteSpace(text);
				if (flag)
				{
					bool flag2 = filterDisposed.Contains(text);
					if (flag2)
					{
						AddAdapter(NetAdapterId.OcpPrimary, current);
					}
				}
			}
		}

		/// <summary>
		/// Both Dante handlers run the same PCI-then-USB search over the same list, so they land on
		/// one pair and split it between them.
		/// </summary>
		private void UncheckNode(List<ManagementObject> nameAvailable)
		{
			bool flag = !LoadFile(nameAvailable, NetAdapterId.DantePrimary);
			if (flag)
			{
				LoadMenuItem(nameAvailable, NetAdapterId.DantePrimary);
			}
		}

		private void QuoteStore(List<ManagementObject> nameAvailable)
		{
			bool flag = !LoadFile(nameAvailable, NetAdapterId.DanteSecondary);
			if (flag)
			{
				LoadMenuItem(nameAvailable, NetAdapterId.DanteSecondary);
			}
		}

		private void DeletePlugin(List<ManagementObject> nameAvailable)
		{
			foreach (ManagementObject current in nameAvailable)
			{
				string text = (string)current.GetPropertyValue("Description");
				bool flag = !string.IsNullOrWhiteSpace(text);
				if (flag)
				{
					bool flag2 = reasonLength.Contains(text);
					if (flag2)
					{
						AddAdapter(NetAdapterId.Lan, current);
					}
				}
			}
		}

		/// <summary>
		/// Returns true once a pair is found and assigned. The REV_06 pair is used whenever it has
		/// exactly two members, and REV_15 is tried only otherwise; a count other than two under
		/// both returns false.
		/// </summary>
		private bool LoadFile(List<ManagementObject> nameAvailable, NetAdapterId versionList)
		{
			ManagementObject[] indexedAdaptersWithPnpId = GetIndexedAdaptersWithPnpId(
				nameAvailable,
				"VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_06"
			);
			bool flag = indexedAdaptersWithPnpId.Length != 2;
			if (flag)
			{
				indexedAdaptersWithPnpId = GetIndexedAdaptersWithPnpId(
					nameAvailable,
					"VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_15"
				);
			}
			bool flag2 = indexedAdaptersWithPnpId.Length == 2;
			bool result;
			if (flag2)
			{
				// The PCI pair gives index 1 to DantePrimary and index 0 to DanteSecondary, the
				// reverse of the USB order in LoadMenuItem.
				bool flag3 = versionList == NetAdapterId.DantePrimary;
				if (flag3)
				{
					AddAdapter(versionList, indexedAdaptersWithPnpId[1]);
				}
				bool flag4 = versionList == NetAdapterId.DanteSecondary;
				if (flag4)
				{
					AddAdapter(versionList, indexedAdaptersWithPnpId[0]);
				}
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Returns whether exactly two USB adapters matched; index 0 becomes DantePrimary and index
		/// 1 DanteSecondary, and any other count assigns neither.
		/// </summary>
		private bool LoadMenuItem(List<ManagementObject> nameAvailable, NetAdapterId versionList)
		{
			ManagementObject[] indexedAdaptersWithUsbPnpId = GetIndexedAdaptersWithUsbPnpId(
				nameAvailable,
				"VID_0B95&PID_1790"
			);
			bool flag = indexedAdaptersWithUsbPnpId.Length == 2;
			if (flag)
			{
				bool flag2 = versionList == NetAdapterId.DantePrimary;
				if (flag2)
				{
					AddAdapter(versionList, indexedAdaptersWithUsbPnpId[0]);
				}
				bool flag3 = versionList == NetAdapterId.DanteSecondary;
				if (flag3)
				{
					AddAdapter(versionList, indexedAdaptersWithUsbPnpId[1]);
				}
			}
			return flag;
		}
	}
}

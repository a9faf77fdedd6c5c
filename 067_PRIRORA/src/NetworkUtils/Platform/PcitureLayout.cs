/*
 * Assigns network adapter roles for another device layout. OcpPrimary and Lan are matched by exact
 * adapter description, while DantePrimary and DanteSecondary come from a pair of ports. The Dante
 * handlers first look for exactly two PCI adapters carrying one of two PnP ID revisions. Only when
 * that fails do they fall back to exactly two USB adapters matching parentColor. The position each
 * Dante role takes is reversed between the PCI pair and the USB pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using PRIRORA.NetworkUtils.Platform;

namespace NetworkUtils.Platform
{
    /// <summary>
    ///     A device-specific combination of network adapters to use.
    /// </summary>
    internal class PcitureLayout : AdapterDetection
    {
        /// <summary>
        /// PnP ID fragments of the built-in port pair, differing only in their revision;
        /// previousPath is tried first.
        /// </summary>
        private const string previousPath = "VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_06";
        private const string generatorID = "VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_15";
        /// <summary>
        /// USB ID fragment of the fallback pair, used only by NavigateMenu.
        /// </summary>
        private const string parentColor = "VID_0B95&PID_1790";

        /// <summary>
        ///     Instantiates a new instance of the PcitureLayout class.
        /// </summary>
        public PcitureLayout()
        {
            // Four roles are registered; roles missing from this map, such as OcpSecondary and
            // StudioIntegration, have no handler in this layout.
            DetectionActions =
                new Dictionary<NetAdapterId, Action<List<ManagementObject>>>
                {
                    {NetAdapterId.OcpPrimary, BatchBuildQueue},
                    {NetAdapterId.DantePrimary, CloseDomain},
                    {NetAdapterId.DanteSecondary, ProcessTextFile},
                    {NetAdapterId.Lan, ToggleServer},
                };
        }

        /// <summary>
        /// Descriptions marking OcpPrimary, matched with exact, case-sensitive string equality.
        /// </summary>
        private static readonly List<string> managerInitialized = new List<string>
        {
            "Intel(R) 82579LM Gigabit Network Connection",
            "Intel(R) Ethernet Connection (2) I219-LM"
        };


        /// <summary>
        /// Descriptions marking Lan; any adapter with either description is offered by
        /// ToggleServer.
        /// </summary>
        private static readonly List<string> namesAvailable = new List<string>
        {
            "Intel(R) 82574L Gigabit Network Connection",
            "Intel(R) I210 Gigabit Network Connection"
        };

        /// <summary>
        ///     Processes a list of ManagementObjects from WMI.
        /// </summary>
        /// <param name="currentKeywords">The adapters to process.</param>
        private void BatchBuildQueue(List<ManagementObject> currentKeywords)
        {
            foreach (ManagementObject deviceObj in currentKeywords)
            {
                var description = (string)deviceObj.GetPropertyValue("Description");
                if (!string.IsNullOrWhiteSpace(description) && managerInitialized.Contains(description))
                {
                    AddAdapter(NetAdapterId.OcpPrimary, deviceObj);
                }
            }
        }

        /// <summary>
        ///     Processes a list of ManagementObjects from WMI.
        /// </summary>
        /// <param name="currentKeywords">The adapters to process.</param>
        private void CloseDomain(List<ManagementObject> currentKeywords)
        {
            // The USB pair is consulted only when no PCI pair of exactly two ports was found.
            if (!HideReference(currentKeywords, NetAdapterId.DantePrimary))
            {
                NavigateMenu(currentKeywords, NetAdapterId.DantePrimary);
            }
        }

        /// <summary>
        ///     Processes a list of ManagementObjects from WMI.
        /// </summary>
        /// <param name="currentKeywords">The adapters to process.</param>
        private void ProcessTextFile(List<ManagementObject> currentKeywords)
        {
            if (!HideReference(currentKeywords, NetAdapterId.DanteSecondary))
            {
                NavigateMenu(currentKeywords, NetAdapterId.DanteSecondary);
            }
        }

        /// <summary>
        ///     Processes a list of ManagementObjects from WMI.
        /// </summary>
        /// <param name="currentKeywords">The adapters to process.</param>
        private void ToggleServer(List<ManagementObject> currentKeywords)
        {
            // Every adapter whose description is in namesAvailable is passed to AddAdapter as Lan,
            // so more than one can match.
            foreach (ManagementObject deviceObj in currentKeywords)
            {
                var description = (string)deviceObj.GetPropertyValue("Description");
                if (!string.IsNullOrWhiteSpace(description) && namesAvailable.Contains(description))
                {
                    AddAdapter(NetAdapterId.Lan, deviceObj);
                }
            }
        }

        /// <summary>
        /// Returns true only when one revision yields exactly two adapters. In that case the role
        /// gets its port and the caller skips the USB fallback.
        /// </summary>
        private bool HideReference(List<ManagementObject> currentKeywords, NetAdapterId activeUserData)
        {
            ManagementObject[] macAddress = GetIndexedAdaptersWithPnpId(currentKeywords, previousPath);

            // Example: one port with the first revision gives length 1, so the second revision is
            // tried; two ports with that revision give length 2 and end the search.
            if (macAddress.Length != 2)
            {
                macAddress = GetIndexedAdaptersWithPnpId(currentKeywords, generatorID);
            }

            if (macAddress.Length == 2)
            {
                // In the PCI pair, DantePrimary takes element 1 and DanteSecondary takes element
                // 0, so both depend on the order the lookup returns.
                if (activeUserData == NetAdapterId.DantePrimary)
                {
                    AddAdapter(activeUserData, macAddress[1]);
                }

                if (activeUserData == NetAdapterId.DanteSecondary)
                {
                    AddAdapter(activeUserData, macAddress[0]);
                }

                // True is returned for any role once a pair is found, though only these two roles
                // receive an adapter.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fallback lookup over USB IDs. With exactly two matches, DantePrimary takes element 0 and
        /// DanteSecondary takes element 1, the reverse of the PCI case.
        /// </summary>
        private bool NavigateMenu(List<ManagementObject> currentKeywords, NetAdapterId activeUserData)
        {
            ManagementObject[] macAddress = GetIndexedAdaptersWithUsbPnpId(currentKeywords, parentColor);
            bool jobDefinition = macAddress.Length == 2;
            if (jobDefinition)
            {
                if (activeUserData == NetAdapterId.DantePrimary)
                {
                    AddAdapter(activeUserData, macAddress[0]);
                }

                if (activeUserData == NetAdapterId.DanteSecondary)
                {
                    AddAdapter(activeUserData, macAddress[1]);
                }
            }

            // Callers ignore this result; if no USB pair exists either, the role stays unassigned.
            return jobDefinition;
        }
    }
}

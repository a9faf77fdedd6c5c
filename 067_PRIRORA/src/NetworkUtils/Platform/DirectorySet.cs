/*
 * Assigns network adapter roles for one device layout by registering a handler per role in
 * DetectionActions. Each handler receives the list of WMI adapter objects and calls AddAdapter for
 * its role. Two roles are matched by exact adapter description. The other four share one group of
 * four ports identified by a PnP ID fragment, and each of those roles takes a fixed position in
 * that group. Two revisions of that PnP ID are accepted, and the one in handlerMap is checked
 * first.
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
    internal class DirectorySet : AdapterDetection
    {
        /// <summary>
        /// PnP ID fragments of the four-port group; the two differ only in their final revision
        /// segment. The handlers look for exactly four adapters carrying one of them.
        /// </summary>
        private const string previousUri = "VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_06";
        /// <summary>
        /// Checked before previousUri, so when both revisions show four adapters, this revision
        /// wins.
        /// </summary>
        private const string handlerMap = "VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_0C";

        /// <summary>
        ///     Instantiates a new instance of the DirectorySet class.
        /// </summary>
        public DirectorySet()
        {
            // Maps each role to the handler that fills it; the key set decides which roles this
            // layout can detect at all, and six roles are registered here.
            DetectionActions =
                new Dictionary<NetAdapterId, Action<List<ManagementObject>>>
                {
                    {NetAdapterId.OcpPrimary, BatchBuildQueue},
                    {NetAdapterId.OcpSecondary, ConnectCommand},
                    {NetAdapterId.DantePrimary, CloseDomain},
                    {NetAdapterId.DanteSecondary, ProcessTextFile},
                    {NetAdapterId.Lan, ToggleServer},
                    {NetAdapterId.StudioIntegration, UncheckRegistry}
                };
        }

        /// <summary>
        /// Descriptions that mark the OcpPrimary adapter. Matching uses the list's default string
        /// equality, so a description must match exactly, including case and spacing.
        /// </summary>
        private static readonly List<string> currentSyncObject = new List<string>
        {
            "Intel(R) Ethernet Connection I217-LM",
            "Intel(R) Ethernet Connection (7) I219-LM"
        };

        /// <summary>
        /// Description that marks the OcpSecondary adapter, matched exactly in the same way.
        /// </summary>
        private static readonly List<string> filterHeader = new List<string>
        {
            "Intel(R) I210 Gigabit Network Connection"
        };


        /// <summary>
        ///     Processes a list of ManagementObjects from WMI related to network adapters.
        /// </summary>
        /// <param name="currentKeywords">The adapters to process.</param>
        private void ToggleServer(List<ManagementObject> currentKeywords)
        {
            // Both revisions are collected up front; ToList hands each lookup its own new list.
            ManagementObject[] macAddress = GetIndexedAdaptersWithPnpId(currentKeywords.ToList(), previousUri);
            ManagementObject[] encodingSchemes = GetIndexedAdaptersWithPnpId(currentKeywords.ToList(), handlerMap);

            // The group counts only when exactly four ports carry the ID, so three or five matches
            // leave the role unassigned. Position 0 is the LAN port and positions 1, 2 and 3 go to
            // the sibling handlers, so all four roles depend on the order the lookup returns.
            if (encodingSchemes.Length == 4)
            {
                AddAdapter(NetAdapterId.Lan, encodingSchemes[0]);
                // Returning here stops the older revision from also being tried.
                return;
            }

            // Fallback to the older revision; if neither revision yields exactly four ports, no
            // adapter is added for Lan.
            if (macAddress.Length == 4)
            {
                AddAdapter(NetAdapterId.Lan, macAddress[0]);
            }
        }




        /// <summary>
        ///     Processes a list of ManagementObjects from WMI.
        /// </summary>
        /// <param name="currentKeywords">The adapters to process.</param>
        private void BatchBuildQueue(List<ManagementObject> currentKeywords)
        {
            // Every adapter with a listed description is passed to AddAdapter, so two matching
            // adapters give two calls for OcpPrimary.
            foreach (ManagementObject deviceObj in currentKeywords)
            {
                // A null Description passes the cast and is then skipped by the whitespace test; a
                // non-string value would make the cast throw.
                var description = (string)deviceObj.GetPropertyValue("Description");
                if (!string.IsNullOrWhiteSpace(description) && currentSyncObject.Contains(description))
                {
                    AddAdapter(NetAdapterId.OcpPrimary, deviceObj);
                }
            }
        }

        /// <summary>
        ///     Processes a list of ManagementObjects from WMI.
        /// </summary>
        /// <param name="currentKeywords">The adapters to process.</param>
        private void ConnectCommand(List<ManagementObject> currentKeywords)
        {
            // Same exact-description scan as BatchBuildQueue, but against filterHeader and for
            // OcpSecondary.
            foreach (ManagementObject deviceObj in currentKeywords)
            {
                var description = (string)deviceObj.GetPropertyValue("Description");
                if (!string.IsNullOrWhiteSpace(description) && filterHeader.Contains(description))
                {
                    AddAdapter(NetAdapterId.OcpSecondary, deviceObj);
                }
            }
        }



        /// <summary>
        ///     Processes a list of ManagementObjects from WMI.
        /// </summary>
        /// <param name="currentKeywords">The adapters to process.</param>
        private void CloseDomain(List<ManagementObject> currentKeywords)
        {
            ManagementObject[] macAddress = GetIndexedAdaptersWithPnpId(currentKeywords.ToList(), previousUri);
            ManagementObject[] encodingSchemes = GetIndexedAdaptersWithPnpId(currentKeywords.ToList(), handlerMap);

            // Example: with four ports of the newer revision, DantePrimary takes element 1, the
            // port right after the one ToggleServer takes for Lan.
            if (encodingSchemes.Length == 4)
            {
                AddAdapter(NetAdapterId.DantePrimary, encodingSchemes[1]);
                return;
            }

            // Fallback to the older revision's group at the same position.
            if (macAddress.Length == 4)
            {
                AddAdapter(NetAdapterId.DantePrimary, macAddress[1]);
            }
        }

        /// <summary>
        ///     Processes a list of ManagementObjects from WMI.
        /// </summary>
        /// <param name="currentKeywords">The adapters to process.</param>
        private void ProcessTextFile(List<ManagementObject> currentKeywords)
        {
            ManagementObject[] macAddress = GetIndexedAdaptersWithPnpId(currentKeywords.ToList(), previousUri);
            ManagementObject[] encodingSchemes = GetIndexedAdaptersWithPnpId(currentKeywords.ToList(), handlerMap);

            // The third position in the group, element 2, goes to DanteSecondary, with the same
            // revision preference.
            if (encodingSchemes.Length == 4)
            {
                AddAdapter(NetAdapterId.DanteSecondary, encodingSchemes[2]);
                return;
            }

            if (macAddress.Length == 4)
            {
                AddAdapter(NetAdapterId.DanteSecondary, macAddress[2]);
            }
        }


        /// <summary>
        ///     Processes a list of ManagementObjects from WMI.
        /// </summary>
        /// <param name="currentKeywords">The adapters to process.</param>
        private void UncheckRegistry(List<ManagementObject> currentKeywords)
        {
            ManagementObject[] macAddress = GetIndexedAdaptersWithPnpId(currentKeywords.ToList(), previousUri);
            ManagementObject[] encodingSchemes = GetIndexedAdaptersWithPnpId(currentKeywords.ToList(), handlerMap);

            // The last position, element 3, goes to StudioIntegration, completing the four-way
            // split of the group.
            if (encodingSchemes.Length == 4)
            {
                AddAdapter(NetAdapterId.StudioIntegration, encodingSchemes[3]);
                return;
            }

            if (macAddress.Length == 4)
            {
                AddAdapter(NetAdapterId.StudioIntegration, macAddress[3]);
            }
        }

    }
}

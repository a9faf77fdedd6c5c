/*
 * Registers handlers for six adapter roles. The two OCP roles are matched by the exact adapter
 * Description, and every matching adapter is added. The other four roles take one fixed position
 * from a set of four adapters that share a PnP ID substring, ordered by PCI bus number: Lan takes
 * index 0, DantePrimary 1, DanteSecondary 2 and StudioIntegration 3. The Eclipse set is preferred,
 * and the Nova set is used only when Eclipse does not have exactly four.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using PRIRORA.NetworkUtils;

namespace NetworkUtils
{
    class ActionStream:AdapterDetection
    {

        public ActionStream()
        {
            DetectionActions = new Dictionary<NetAdapterId, Action<List<ManagementObject>>>()
            {
                {NetAdapterId.OcpPrimary,DetectOcpPrimary},
                {NetAdapterId.OcpSecondary, DetectOcpSecondary},
                {NetAdapterId.DantePrimary, DetectDantePrimary},
                {NetAdapterId.DanteSecondary, DetectDanteSecondary},
                {NetAdapterId.Lan, DetectLan},
                {NetAdapterId.StudioIntegration, DetectStudioIntegration}
            };
        }

        /// <summary>
        /// These two substrings differ only in their REV part. Each positional handler searches for
        /// both of them.
        /// </summary>
        const string NovaPnpIdRoot = @"VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_06";
        const string EclipsePnpIdRoot = @"VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_0C";
        static readonly List<string> OcpPrimaryDescriptions = new List<string> { "Intel(R) Ethernet Connection I217-LM" };
        static readonly List<string> OcpSecondaryDescriptions = new List<string>() { "Intel(R) I210 Gigabit Network Connection"};

        /// <summary>
        /// Each positional handler repeats the filtering and the Win32_DeviceBus query, so running
        /// all four handlers queries WMI eight times.
        /// </summary>
        private void DetectLan(List<ManagementObject> foundRelevants)
        {
            ManagementObject[] Nova = GetIndexedAdaptersWithPnpId(foundRelevants.ToList(), NovaPnpIdRoot);
            ManagementObject[] Eclipse = GetIndexedAdaptersWithPnpId(foundRelevants.ToList(), EclipsePnpIdRoot);
            // Exactly four adapters are required. A set of three or five adds nothing for this
            // role. When both sets have four, Eclipse[0] is used.
            if (Eclipse.Length == 4)
            {
                AddAdapter(NetAdapterId.Lan, Eclipse[0]);
            }
            else if (Nova.Length == 4)
            {
                AddAdapter(NetAdapterId.Lan, Nova[0]);
            }
        }

        /// <summary>
        /// Every adapter whose Description is in the list is added, so two matching adapters raise
        /// two events.
        /// </summary>
        private void DetectOcpPrimary(List<ManagementObject> foundRelevants)
        {
            foreach(ManagementObject na in foundRelevants)
            {
                string description = (string)na.GetPropertyValue("Description");
                if ((!string.IsNullOrWhiteSpace(description)) && OcpPrimaryDescriptions.Contains(description))
                {
                    AddAdapter(NetAdapterId.OcpPrimary, na);
                }
            }
        }

        private void DetectOcpSecondary(List<ManagementObject> foundRelevants)
        {
            foreach (ManagementObject na in foundRelevants)
            {
                string description = (string)na.GetPropertyValue("Description");
                if ((!string.IsNullOrWhiteSpace(description)) && OcpSecondaryDescriptions.Contains(description))
                {
                    AddAdapter(NetAdapterId.OcpSecondary, na);
                }
            }
        }

        private void DetectDantePrimary(List<ManagementObject> foundRelevants)
        {
            ManagementObject[] Nova = GetIndexedAdaptersWithPnpId(foundRelevants.ToList(), NovaPnpIdRoot);
            ManagementObject[] Eclipse = GetIndexedAdaptersWithPnpId(foundRelevants.ToList(), EclipsePnpIdRoot);
            if (Eclipse.Length == 4)
            {
                // Index 1 in ascending PCI bus order.
                AddAdapter(NetAdapterId.DantePrimary, Eclipse[1]);
            }
            else if (Nova.Length == 4)
            {
                AddAdapter(NetAdapterId.DantePrimary, Nova[1]);
            }
        }

        private void DetectDanteSecondary(List<ManagementObject> foundRelevants)
        {
            ManagementObject[] Nova = GetIndexedAdaptersWithPnpId(foundRelevants.ToList(), NovaPnpIdRoot);
            ManagementObject[] Eclipse = GetIndexedAdaptersWithPnpId(foundRelevants.ToList(), EclipsePnpIdRoot);
            if (Eclipse.Length == 4)
            {
                // Index 2 in ascending PCI bus order.
                AddAdapter(NetAdapterId.DanteSecondary, Eclipse[2]);
            }
            else if (Nova.Length == 4)
            {
                AddAdapter(NetAdapterId.DanteSecondary, Nova[2]);
            }
        }

        private void DetectStudioIntegration(List<ManagementObject> foundRelevants)
        {
            ManagementObject[] Nova = GetIndexedAdaptersWithPnpId(foundRelevants.ToList(), NovaPnpIdRoot);
            ManagementObject[] Eclipse = GetIndexedAdaptersWithPnpId(foundRelevants.ToList(), EclipsePnpIdRoot);
            if (Eclipse.Length == 4)
            {
                // Index 3, the highest PCI bus of the four.
                AddAdapter(NetAdapterId.StudioIntegration, Eclipse[3]);
            }
            else if (Nova.Length == 4)
            {
                AddAdapter(NetAdapterId.StudioIntegration, Nova[3]);
            }
        }


    }
}

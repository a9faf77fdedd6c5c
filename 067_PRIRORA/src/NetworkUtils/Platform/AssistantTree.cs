/*
 * Registers detectors for four adapter roles. OcpPrimary and Lan are found by exact Description
 * text. DantePrimary and DanteSecondary are found as a pair of adapters that share a PnP id. Each
 * Dante detector first looks for exactly two PCI adapters with RealtekPnpIdRev06, then with
 * RealtekPnpIdRev15, and falls back to exactly two USB adapters with UsbAdapterPnpId only when
 * neither PCI pair exists. The two Dante roles are resolved separately, each repeating the same
 * search, and which member of the pair a role gets depends on whether the pair came from PCI or
 * USB.
 */
namespace NetworkUtils.Platform
{
    using System;
    using System.Collections.Generic;
    using System.Management;

    internal class AssistantTree : PRIRORA.NetworkUtils.Platform.AdapterDetection
    {
        public AssistantTree()
        {
            // Each lambda wraps an instance method, keyed by the role that its detector fills.
            this.DetectionActions = new Dictionary<PRIRORA.NetworkUtils.Platform.NetAdapterId, Action<List<ManagementObject>>>
                {
                    { PRIRORA.NetworkUtils.Platform.NetAdapterId.OcpPrimary, adapters => DetectOcpPrimary(adapters) },
                    { PRIRORA.NetworkUtils.Platform.NetAdapterId.DantePrimary, adapters => DetectDantePrimary(adapters) },
                    { PRIRORA.NetworkUtils.Platform.NetAdapterId.DanteSecondary, adapters => DetectDanteSecondary(adapters) },
                    { PRIRORA.NetworkUtils.Platform.NetAdapterId.Lan, adapters => DetectLan(adapters) }
                };
        }

        private const string RealtekPnpIdRev06 = "VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_06";
        private const string RealtekPnpIdRev15 = "VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_15";
        private const string UsbAdapterPnpId = "VID_0B95&PID_1790";

        private static readonly List<string> OcpPrimaryDescriptions = new List<string>
                                                         {
                                                             "Intel(R) 82579LM Gigabit Network Connection",
                                                             "Intel(R) Ethernet Connection (2) I219-LM"
                                                         };

        private static readonly List<string> LanDescriptions = new List<string>
                                                             {
                                                                 "Intel(R) 82574L Gigabit Network Connection",
                                                                 "Intel(R) I210 Gigabit Network Connection"
                                                             };

        /// <summary>
        /// AddAdapter is called once per adapter whose Description exactly matches either entry, so
        /// a machine with both models yields two OcpPrimary calls.
        /// </summary>
        private void DetectOcpPrimary(List<ManagementObject> adapters)
        {
            foreach (ManagementObject adapter in adapters)
            {
                var description = (string)adapter.GetPropertyValue("Description");
                if (!string.IsNullOrWhiteSpace(description) && OcpPrimaryDescriptions.Contains(description))
                {
                    AddAdapter(PRIRORA.NetworkUtils.Platform.NetAdapterId.OcpPrimary, adapter);
                }
            }
        }

        /// <summary>
        /// The USB search runs only when TryAddPciDanteAdapter returns false. If neither search
        /// finds exactly two adapters, nothing is added for DantePrimary.
        /// </summary>
        private void DetectDantePrimary(List<ManagementObject> adapters)
        {
            if (!TryAddPciDanteAdapter(adapters, PRIRORA.NetworkUtils.Platform.NetAdapterId.DantePrimary))
            {
                TryAddUsbDanteAdapter(adapters, PRIRORA.NetworkUtils.Platform.NetAdapterId.DantePrimary);
            }
        }

        private void DetectDanteSecondary(List<ManagementObject> adapters)
        {
            if (!TryAddPciDanteAdapter(adapters, PRIRORA.NetworkUtils.Platform.NetAdapterId.DanteSecondary))
            {
                TryAddUsbDanteAdapter(adapters, PRIRORA.NetworkUtils.Platform.NetAdapterId.DanteSecondary);
            }
        }

        /// <summary>
        /// Uses the same exact-match rule as DetectOcpPrimary, checked against LanDescriptions.
        /// </summary>
        private void DetectLan(List<ManagementObject> adapters)
        {
            foreach (ManagementObject adapter in adapters)
            {
                var description = (string)adapter.GetPropertyValue("Description");
                if (!string.IsNullOrWhiteSpace(description) && LanDescriptions.Contains(description))
                {
                    AddAdapter(PRIRORA.NetworkUtils.Platform.NetAdapterId.Lan, adapter);
                }
            }
        }

        /// <summary>
        /// Returns true only when exactly two adapters share one revision's PnP id. For example,
        /// three Rev06 adapters fail the count, so Rev15 is searched next, and zero Rev15 adapters
        /// then give false. In a PCI pair, DantePrimary takes index 1 and DanteSecondary takes
        /// index 0. Any other adapterId returns true without adding anything.
        /// </summary>
        private bool TryAddPciDanteAdapter(List<ManagementObject> adapters, PRIRORA.NetworkUtils.Platform.NetAdapterId adapterId)
        {
            ManagementObject[] matches = GetIndexedAdaptersWithPnpId(adapters, RealtekPnpIdRev06);
            if (matches.Length != 2)
            {
                matches = GetIndexedAdaptersWithPnpId(adapters, RealtekPnpIdRev15);
            }

            if (matches.Length == 2)
            {
                if (adapterId == PRIRORA.NetworkUtils.Platform.NetAdapterId.DantePrimary)
                {
                    AddAdapter(adapterId, matches[1]);
                }

                if (adapterId == PRIRORA.NetworkUtils.Platform.NetAdapterId.DanteSecondary)
                {
                    AddAdapter(adapterId, matches[0]);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Works like the PCI case but with the index order reversed: DantePrimary takes index 0
        /// and DanteSecondary takes index 1. The match count must again be exactly two, and found
        /// is returned whether or not an add happened.
        /// </summary>
        private bool TryAddUsbDanteAdapter(List<ManagementObject> adapters, PRIRORA.NetworkUtils.Platform.NetAdapterId adapterId)
        {
            ManagementObject[] matches = GetIndexedAdaptersWithUsbPnpId(adapters, UsbAdapterPnpId);
            bool found = matches.Length == 2;
            if (found)
            {
                if (adapterId == PRIRORA.NetworkUtils.Platform.NetAdapterId.DantePrimary)
                {
                    AddAdapter(adapterId, matches[0]);
                }

                if (adapterId == PRIRORA.NetworkUtils.Platform.NetAdapterId.DanteSecondary)
                {
                    AddAdapter(adapterId, matches[1]);
                }
            }

            return found;
        }
    }
}

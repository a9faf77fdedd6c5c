/*
 * Registers detectors for six adapter roles on a layout built around four PCI adapters that share
 * one PnP id. OcpPrimary and OcpSecondary come from exact Description matches. DantePrimary,
 * DanteSecondary and StudioIntegration each take a fixed position (1, 2 or 3) in a group of
 * exactly four adapters with RealtekPnpIdRev0C, or with RealtekPnpIdRev06 when the Rev0C group
 * does not have four. Lan prefers a Description match and falls back to position 0 of that group
 * only when there is none. Each detector repeats its own group search on a copy of the adapter
 * list.
 */
namespace NetworkUtils.Platform
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management;

    internal class ConditionLayout : PRIRORA.NetworkUtils.Platform.AdapterDetection
    {
        /// <summary>
        /// These are the two revisions accepted for the four-adapter group; Rev0C takes precedence
        /// whenever it has exactly four members.
        /// </summary>
        private const string RealtekPnpIdRev06 = "VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_06";
        private const string RealtekPnpIdRev0C = "VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_0C";
        public ConditionLayout()
        {
            DetectionActions = new Dictionary<PRIRORA.NetworkUtils.Platform.NetAdapterId, Action<List<ManagementObject>>>
                {
                    { PRIRORA.NetworkUtils.Platform.NetAdapterId.OcpPrimary, DetectOcpPrimary },
                    { PRIRORA.NetworkUtils.Platform.NetAdapterId.OcpSecondary, DetectOcpSecondary },
                    { PRIRORA.NetworkUtils.Platform.NetAdapterId.DantePrimary, DetectDantePrimary },
                    { PRIRORA.NetworkUtils.Platform.NetAdapterId.DanteSecondary, DetectDanteSecondary },
                    { PRIRORA.NetworkUtils.Platform.NetAdapterId.Lan, DetectLan },
                    { PRIRORA.NetworkUtils.Platform.NetAdapterId.StudioIntegration, DetectStudioIntegration }
                };
        }

        private static readonly List<string> OcpPrimaryDescriptions = new List<string>
                                                         {
                                                             "Intel(R) Ethernet Connection I217-LM"
                                                         };

        /// <summary>
        /// When this text matches, Lan is taken from here, and position 0 of the PnP group goes to
        /// no role.
        /// </summary>
        private static readonly List<string> LanDescriptions = new List<string>
                                                             {
                                                                  "Intel(R) Ethernet Connection (7) I219-LM"
                                                             };

        private static readonly List<string> OcpSecondaryDescriptions = new List<string>
                                                        {
                                                            "Intel(R) I210 Gigabit Network Connection"
                                                        };

        /// <summary>
        /// Unlike the OCP detectors, this stops at the first Description match. At most one adapter
        /// is added from the text path, and the PnP fallback is then skipped entirely.
        /// </summary>
        private void DetectLan(List<ManagementObject> adapters)
        {
            foreach (ManagementObject adapter in adapters)
            {
                var description = (string)adapter.GetPropertyValue("Description");
                if (!string.IsNullOrWhiteSpace(description) && LanDescriptions.Contains(description))
                {
                    AddAdapter(PRIRORA.NetworkUtils.Platform.NetAdapterId.Lan, adapter);
                    return;
                }
            }

            // ToList passes a new list holding the same adapters. Both groups are fetched before
            // the check, and a group counts only with exactly four members. For example, four
            // Rev0C and four Rev06 adapters give rev0CAdapters[0]. Three Rev0C and four Rev06 give
            // rev06Adapters[0]. Any other combination adds nothing.
            ManagementObject[] rev06Adapters = GetIndexedAdaptersWithPnpId(adapters.ToList(), RealtekPnpIdRev06);
            ManagementObject[] rev0CAdapters = GetIndexedAdaptersWithPnpId(adapters.ToList(), RealtekPnpIdRev0C);
            if (rev0CAdapters.Length == 4)
            {
                AddAdapter(PRIRORA.NetworkUtils.Platform.NetAdapterId.Lan, rev0CAdapters[0]);
            }
            else if (rev06Adapters.Length == 4)
            {
                AddAdapter(PRIRORA.NetworkUtils.Platform.NetAdapterId.Lan, rev06Adapters[0]);
            }
        }

        /// <summary>
        /// AddAdapter is called for every matching adapter, not only the first.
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
        /// Uses the same exact-match rule as DetectOcpPrimary, checked against
        /// OcpSecondaryDescriptions.
        /// </summary>
        private void DetectOcpSecondary(List<ManagementObject> adapters)
        {
            foreach (ManagementObject adapter in adapters)
            {
                var description = (string)adapter.GetPropertyValue("Description");
                if (!string.IsNullOrWhiteSpace(description) && OcpSecondaryDescriptions.Contains(description))
                {
                    AddAdapter(PRIRORA.NetworkUtils.Platform.NetAdapterId.OcpSecondary, adapter);
                }
            }
        }

        /// <summary>
        /// Takes position 1 of the four-member group. The Rev0C-then-Rev06 precedence is the same
        /// as in DetectLan, so all positional roles are drawn from the same group.
        /// </summary>
        private void DetectDantePrimary(List<ManagementObject> adapters)
        {
            ManagementObject[] rev06Adapters = GetIndexedAdaptersWithPnpId(adapters.ToList(), RealtekPnpIdRev06);
            ManagementObject[] rev0CAdapters = GetIndexedAdaptersWithPnpId(adapters.ToList(), RealtekPnpIdRev0C);
            if (rev0CAdapters.Length == 4)
            {
                AddAdapter(PRIRORA.NetworkUtils.Platform.NetAdapterId.DantePrimary, rev0CAdapters[1]);
            }
            else if (rev06Adapters.Length == 4)
            {
                AddAdapter(PRIRORA.NetworkUtils.Platform.NetAdapterId.DantePrimary, rev06Adapters[1]);
            }
        }

        /// <summary>
        /// Takes position 2 of the group chosen by the same precedence.
        /// </summary>
        private void DetectDanteSecondary(List<ManagementObject> adapters)
        {
            ManagementObject[] rev06Adapters = GetIndexedAdaptersWithPnpId(adapters.ToList(), RealtekPnpIdRev06);
            ManagementObject[] rev0CAdapters = GetIndexedAdaptersWithPnpId(adapters.ToList(), RealtekPnpIdRev0C);
            if (rev0CAdapters.Length == 4)
            {
                AddAdapter(PRIRORA.NetworkUtils.Platform.NetAdapterId.DanteSecondary, rev0CAdapters[2]);
            }
            else if (rev06Adapters.Length == 4)
            {
                AddAdapter(PRIRORA.NetworkUtils.Platform.NetAdapterId.DanteSecondary, rev06Adapters[2]);
            }
        }

        /// <summary>
        /// Takes position 3, the last slot of the four-member group. If neither revision has
        /// exactly four adapters, this role is left unassigned.
        /// </summary>
        private void DetectStudioIntegration(List<ManagementObject> adapters)
        {
            ManagementObject[] rev06Adapters = GetIndexedAdaptersWithPnpId(adapters.ToList(), RealtekPnpIdRev06);
            ManagementObject[] rev0CAdapters = GetIndexedAdaptersWithPnpId(adapters.ToList(), RealtekPnpIdRev0C);
            if (rev0CAdapters.Length == 4)
            {
                AddAdapter(PRIRORA.NetworkUtils.Platform.NetAdapterId.StudioIntegration, rev0CAdapters[3]);
            }
            else if (rev06Adapters.Length == 4)
            {
                AddAdapter(PRIRORA.NetworkUtils.Platform.NetAdapterId.StudioIntegration, rev06Adapters[3]);
            }
        }
    }
}

/*
 * Assigns physical network adapters, given as WMI ManagementObject instances, to logical roles for
 * three hardware layouts. Each class fills the inherited DetectionActions dictionary in its
 * constructor with one detection method per role. Each method receives the full adapter list and
 * calls the inherited AddAdapter for every adapter it picks. An adapter is picked either by an
 * exact Description match or by its position among the adapters that the inherited helpers return
 * for a PnP id string. Roles that share one PnP id group each repeat the same lookup and then take
 * a different position from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using PRIRORA.NetworkUtils.Platform;

namespace NetworkUtils.Platform
{
    class QuadPortAdapterDetection : AdapterDetection
    {
        /// <summary>
        /// The two id strings differ only in the revision suffix; DetectLan and the Dante and
        /// StudioIntegration methods prefer the REV_0C group and fall back to REV_06.
        /// </summary>
        private const string RealtekPnpIdRev06 = "VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_06";
        private const string RealtekPnpIdRev0C = "VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_0C";

        public QuadPortAdapterDetection()
        {
            // Each role key is bound to the method that fills it. A layout handles only the roles
            // listed in its own dictionary, so adding a role here also needs a matching Detect
            // method.
            DetectionActions = new Dictionary<NetAdapterId, Action<List<ManagementObject>>>
            {
                { NetAdapterId.OcpPrimary, DetectOcpPrimary },
                { NetAdapterId.OcpSecondary, DetectOcpSecondary },
                { NetAdapterId.DantePrimary, DetectDantePrimary },
                { NetAdapterId.DanteSecondary, DetectDanteSecondary },
                { NetAdapterId.Lan, DetectLan }, 
                { NetAdapterId.StudioIntegration, DetectStudioIntegration },
            };
        }

        /// <summary>
        /// List.Contains compares ordinally and case-sensitively, so a driver Description must
        /// equal one of these strings exactly, spacing included.
        /// </summary>
        static readonly List<string> ocpPrimaryDescriptions = new List<string> { "Intel(R) Ethernet Connection I217-LM", "Intel(R) Ethernet Connection (7) I219-LM" };

        void DetectLan(List<ManagementObject> allAdapters)
        {
            // ToList passes each helper its own copy of the list, so the caller's list itself is
            // never handed to the helper.
            var rev06Adapters = GetIndexedAdaptersWithPnpId(allAdapters.ToList(), RealtekPnpIdRev06);
            var rev0CAdapters = GetIndexedAdaptersWithPnpId(allAdapters.ToList(), RealtekPnpIdRev0C);

            // A group is used only with exactly four matches. For example, three REV_0C and four
            // REV_06 adapters select the REV_06 group, while three of each assign nothing.
            if (rev0CAdapters.Length == 4)
            {
                AddAdapter(NetAdapterId.Lan, rev0CAdapters[0]);
            }
            else if (rev06Adapters.Length == 4)
            {
                AddAdapter(NetAdapterId.Lan, rev06Adapters[0]);
            }
        }

        static readonly List<string> ocpSecondaryDescriptions = new List<string> { "Intel(R) I210 Gigabit Network Connection" };

        void DetectOcpPrimary(List<ManagementObject> allAdapters)
        {
            foreach (var adapter in allAdapters)
            {
                // The result of the cast is null when the property is null; the IsNullOrWhiteSpace
                // check below skips such adapters before the list lookup.
                var description = (string)adapter.GetPropertyValue("Description");

                // The loop does not stop at the first match, so AddAdapter is called once for
                // every adapter whose Description is listed.
                if (!string.IsNullOrWhiteSpace(description) && ocpPrimaryDescriptions.Contains(description))
                {
                    AddAdapter(NetAdapterId.OcpPrimary, adapter);
                }
            }
        }

        void DetectOcpSecondary(List<ManagementObject> allAdapters)
        {
            foreach (var adapter in allAdapters)
            {
                var description = (string)adapter.GetPropertyValue("Description");

                if (!string.IsNullOrWhiteSpace(description) && ocpSecondaryDescriptions.Contains(description))
                {
                    AddAdapter(NetAdapterId.OcpSecondary, adapter);
                }
            }
        }

        void DetectDantePrimary(List<ManagementObject> allAdapters)
        {
            var rev06Adapters = GetIndexedAdaptersWithPnpId(allAdapters.ToList(), RealtekPnpIdRev06);
            var rev0CAdapters = GetIndexedAdaptersWithPnpId(allAdapters.ToList(), RealtekPnpIdRev0C);

            // Across the four methods the four-adapter group is split by position: index 0 is Lan,
            // 1 DantePrimary, 2 DanteSecondary and 3 StudioIntegration. All four use the same
            // precedence, so they pick from the same group.
            if (rev0CAdapters.Length == 4)
            {
                AddAdapter(NetAdapterId.DantePrimary, rev0CAdapters[1]);
            }
            else if (rev06Adapters.Length == 4)
            {
                AddAdapter(NetAdapterId.DantePrimary, rev06Adapters[1]);
            }
        }

        void DetectDanteSecondary(List<ManagementObject> allAdapters)
        {
            var rev06Adapters = GetIndexedAdaptersWithPnpId(allAdapters.ToList(), RealtekPnpIdRev06);
            var rev0CAdapters = GetIndexedAdaptersWithPnpId(allAdapters.ToList(), RealtekPnpIdRev0C);

            if (rev0CAdapters.Length == 4)
            {
                AddAdapter(NetAdapterId.DanteSecondary, rev0CAdapters[2]);
            }
            else if (rev06Adapters.Length == 4)
            {
                AddAdapter(NetAdapterId.DanteSecondary, rev06Adapters[2]);
            }
        }

        void DetectStudioIntegration(List<ManagementObject> allAdapters)
        {
            var rev06Adapters = GetIndexedAdaptersWithPnpId(allAdapters.ToList(), RealtekPnpIdRev06);
            var rev0CAdapters = GetIndexedAdaptersWithPnpId(allAdapters.ToList(), RealtekPnpIdRev0C);

            if (rev0CAdapters.Length == 4)
            {
                // Index 3 exists here because the Length check above requires exactly four
                // elements.
                AddAdapter(NetAdapterId.StudioIntegration, rev0CAdapters[3]);
            }
            else if (rev06Adapters.Length == 4)
            {
                AddAdapter(NetAdapterId.StudioIntegration, rev06Adapters[3]);
            }
        }
    }

    class DualPortAdapterDetection : AdapterDetection
    {
        private const string RealtekPnpIdRev06 = "VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_06";
        private const string RealtekPnpIdRev15 = "VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_15";
        /// <summary>
        /// This id string is passed to the USB helper rather than to GetIndexedAdaptersWithPnpId.
        /// It is tried only when neither PCI id string yields exactly two adapters.
        /// </summary>
        private const string UsbAdapterPnpId   = "VID_0B95&PID_1790";

        public DualPortAdapterDetection()
        {
            // There is no StudioIntegration or OcpSecondary entry in this layout, so those roles
            // are never assigned by it.
            DetectionActions = new Dictionary<NetAdapterId, Action<List<ManagementObject>>>
            {
                { NetAdapterId.OcpPrimary, DetectOcpPrimary },
                { NetAdapterId.DantePrimary, DetectDantePrimary },
                { NetAdapterId.DanteSecondary, DetectDanteSecondary },
                { NetAdapterId.Lan, DetectLan },
            };
        }

        static readonly List<string> ocpPrimaryDescriptions = new List<string> { "Intel(R) 82579LM Gigabit Network Connection" , "Intel(R) Ethernet Connection (2) I219-LM" };
        static readonly List<string> lanDescriptions = new List<string> { "Intel(R) 82574L Gigabit Network Connection", "Intel(R) I210 Gigabit Network Connection" };

        void DetectOcpPrimary(List<ManagementObject> allAdapters)
        {
            foreach (var adapter in allAdapters)
            {
                var description = (string)adapter.GetPropertyValue("Description");

                if (!string.IsNullOrWhiteSpace(description) && ocpPrimaryDescriptions.Contains(description))
                {
                    AddAdapter(NetAdapterId.OcpPrimary, adapter);
                }
            }
        }

        void DetectDantePrimary(List<ManagementObject> allAdapters)
        {
            // The USB lookup runs only when the PCI lookup finds no pair of adapters; its return
            // value is not used, so a failed USB lookup leaves the role unassigned.
            if (!TryDetectDanteOnPciAdapters(allAdapters, NetAdapterId.DantePrimary)) { TryDetectDanteOnUsbAdapters(allAdapters, NetAdapterId.DantePrimary); }
        }

        void DetectDanteSecondary(List<ManagementObject> allAdapters)
        {
            if (!TryDetectDanteOnPciAdapters(allAdapters, NetAdapterId.DanteSecondary)) { TryDetectDanteOnUsbAdapters(allAdapters, NetAdapterId.DanteSecondary); }
        }

        void DetectLan(List<ManagementObject> allAdapters)
        {
            foreach (var adapter in allAdapters)
            {
                var description = (string)adapter.GetPropertyValue("Description");

                if (!string.IsNullOrWhiteSpace(description) && lanDescriptions.Contains(description))
                {
                    AddAdapter(NetAdapterId.Lan, adapter);
                }
            }
        }

        bool TryDetectDanteOnPciAdapters(List<ManagementObject> allAdapters, NetAdapterId adapterId)
        {
            var adapters = GetIndexedAdaptersWithPnpId(allAdapters, RealtekPnpIdRev06);
            // The REV_15 lookup replaces the REV_06 result only when REV_06 did not give exactly
            // two. For example, one REV_06 and two REV_15 adapters select the REV_15 pair.
            if (adapters.Length != 2) adapters = GetIndexedAdaptersWithPnpId(allAdapters, RealtekPnpIdRev15);

            if (adapters.Length == 2)
            {
                // On the PCI pair the positions are reversed compared with the USB pair:
                // DantePrimary takes index 1 and DanteSecondary index 0.
                if (adapterId == NetAdapterId.DantePrimary)
                {
                    AddAdapter(adapterId, adapters[1]);
                }

                if (adapterId == NetAdapterId.DanteSecondary)
                {
                    AddAdapter(adapterId, adapters[0]);
                }

                // This returns true for any role id once a pair is found, even one that is neither
                // Dante role and so adds nothing.
                return true;
            }

            return false;
        }

        bool TryDetectDanteOnUsbAdapters(List<ManagementObject> allAdapters, NetAdapterId adapterId)
        {
            // Exactly two USB matches are required; with one or three, neither Dante role gets a
            // USB adapter.
            var adapters = GetIndexedAdaptersWithUsbPnpId(allAdapters, UsbAdapterPnpId);
            var success = adapters.Length == 2;

            if (success) 
            {
                // On the USB pair DantePrimary takes index 0 and DanteSecondary index 1, the
                // opposite of the PCI order.
                if (adapterId == NetAdapterId.DantePrimary)
                {
                    AddAdapter(adapterId, adapters[0]);
                }

                if (adapterId == NetAdapterId.DanteSecondary)
                {
                    AddAdapter(adapterId, adapters[1]);
                }
            }

            // A true result only means two USB adapters were found; nothing is added for a role id
            // other than the two Dante roles.
            return success;
        }
    }

    class LanOnlyAdapterDetection : AdapterDetection
    {
        public LanOnlyAdapterDetection()
        {
            // Lan is the only role in this layout, so every other NetAdapterId stays unassigned.
            DetectionActions = new Dictionary<NetAdapterId, Action<List<ManagementObject>>>
            {
                { NetAdapterId.Lan, DetectLan },
            };
        }

        static readonly List<string> lanDescriptions = new List<string> { "Intel(R) Ethernet Connection I217-LM" };
        void DetectLan(List<ManagementObject> allAdapters)
        {
            foreach (var adapter in allAdapters)
            {
                var description = (string)adapter.GetPropertyValue("Description");

                // As in the other layouts, every adapter whose Description matches is added, not
                // just the first.
                if (!string.IsNullOrWhiteSpace(description) && lanDescriptions.Contains(description))
                {
                    AddAdapter(NetAdapterId.Lan, adapter);
                }
            }
        }
    }
}

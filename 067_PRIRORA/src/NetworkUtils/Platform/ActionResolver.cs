/*
 * Sets up Lan adapter detection by exact Description text, using a one-entry list. The constructor
 * fills the inherited DetectionActions table with a single entry. A caller going through that
 * table reaches DetectLan with a list of ManagementObject adapters, and DetectLan hands each hit
 * to AddAdapter under NetAdapterId.Lan.
 */
namespace NetworkUtils.Platform
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management;

    internal class ActionResolver : PRIRORA.NetworkUtils.Platform.AdapterDetection
    {
        public ActionResolver()
        {
            DetectionActions = new Dictionary<PRIRORA.NetworkUtils.Platform.NetAdapterId, Action<List<ManagementObject>>>
                {
                    { PRIRORA.NetworkUtils.Platform.NetAdapterId.Lan, DetectLan }
                };
        }

        private static readonly List<string> LanDescriptions = new List<string>
                                                                      {
                                                                          "Intel(R) Ethernet Connection I217-LM"
                                                                      };

        /// <summary>
        /// The match is exact and case-sensitive through List.Contains. Null or blank descriptions
        /// are skipped. AddAdapter is called for every matching adapter, not only the first.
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
    }
}

using System;
using System.Collections.Generic;
using System.Management;
using PRIRORA.NetworkUtils.Platform;

namespace NetworkUtils.Platform
{
    /// <summary>
    ///     A device-specific combination of network adapters to use.
    /// </summary>
    internal class ReferenceTree : AdapterDetection
    {
        /// <summary>
        ///     Instantiates a new instance of the ReferenceTree class. 
        /// </summary>
        public ReferenceTree()
        {
            // Only the Lan role is detected on this model; all other roles stay unassigned.
            DetectionActions =
                new Dictionary<NetAdapterId, Action<List<ManagementObject>>>
                {
                    {NetAdapterId.Lan, ToggleServer}
                };
        }

        private static readonly List<string> colorHeader = new List<string>
        {
            "Intel(R) Ethernet Connection I217-LM"
        };

        /// <summary>
        ///     Processes a list of ManagementObjects from WMI.
        /// </summary>
        /// <param name="currentKeywords">The adapters to process.</param>
        private void ToggleServer(List<ManagementObject> currentKeywords)
        {
            foreach (ManagementObject deviceObj in currentKeywords)
            {
                var description = (string)deviceObj.GetPropertyValue("Description");
                // Exact, case-sensitive description match; every matching adapter is added as Lan,
                // so two identical controllers would both be added.
                if (!string.IsNullOrWhiteSpace(description) && colorHeader.Contains(description))
                {
                    AddAdapter(NetAdapterId.Lan, deviceObj);
                }
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace NetworkUtils
{
	/// <summary>
	/// Implements DjLiveNetAdapterDetection.
	/// </summary>
	class DjLiveNetAdapterDetection : PRIRORA.NetworkUtils.AdapterDetection
	{
		/// <summary>
		/// Network adapter identifier maps combined with handlers.
		/// </summary>
		public DjLiveNetAdapterDetection()
		{
			// Each entry maps a port to the handler that finds it; an id without an entry is never
			// detected by this platform.
			DetectionActions = new Dictionary<PRIRORA.NetworkUtils.NetAdapterId, Action<List<ManagementObject>>>
			{
				{ PRIRORA.NetworkUtils.NetAdapterId.OcpPrimary, DetectOcpPrimary },
				{ PRIRORA.NetworkUtils.NetAdapterId.DantePrimary, DetectDantePrimary },
				{ PRIRORA.NetworkUtils.NetAdapterId.DanteSecondary, DetectDanteSecondary},
				{ PRIRORA.NetworkUtils.NetAdapterId.Lan, DetectLan },
			};
		}

		/// <summary>
		/// OCP adapter captions.
		/// </summary>
		private static readonly List<string> ocpAdapterCaptions = new List<string>
		{
			"Intel(R) 82579LM Gigabit Network Connection"
		};

		/// <summary>
		/// Find the OCP primary port which is the 82579lm.
		/// </summary>
		/// <param name="adapters">List of internal network adapters.</param>
		private void DetectOcpPrimary(List<ManagementObject> adapters)
		{
			// Every adapter whose description matches is added, so duplicates of the same model
			// each produce an AddAdapter call.
			foreach (ManagementObject mob in adapters)
			{
				var caption = (string)mob.GetPropertyValue("Description");
				// A null or blank description cannot match any caption, so it is skipped before
				// the lookup.
				if (string.IsNullOrWhiteSpace(caption)) continue;

				if (ocpAdapterCaptions.Contains(caption))
				{
					AddAdapter(PRIRORA.NetworkUtils.NetAdapterId.OcpPrimary, mob);
				}
			}
		}
		
		/// <summary>
		/// Find Dante primary port. Try the PNP device ID first, then the USB device ID.
		/// </summary>
		/// <param name="adapters">List of internal network adapters.</param>
		private void DetectDantePrimary(List<ManagementObject> adapters)
		{
		    // The USB search runs only when the PCI search does not find exactly two adapters.
		    if (!TryDetectByPnpId(adapters, PRIRORA.NetworkUtils.NetAdapterId.DantePrimary))
		    {
		        TryDetectByUsbPnpId(adapters, PRIRORA.NetworkUtils.NetAdapterId.DantePrimary);
		    }
		}

		/// <summary>
		/// Find Dante secondary port.
		/// </summary>
		/// <param name="adapters">List of internal network adapters.</param>
		private void DetectDanteSecondary(List<ManagementObject> adapters)
		{
		    if (!TryDetectByPnpId(adapters, PRIRORA.NetworkUtils.NetAdapterId.DanteSecondary))
		    {
		        TryDetectByUsbPnpId(adapters, PRIRORA.NetworkUtils.NetAdapterId.DanteSecondary);
		    }
		}

		/// <summary>
		/// Find the Lan adapter. Use the description for this.
		/// </summary>
		/// <param name="adapters">List of internal network adapters.</param>
		private void DetectLan(List<ManagementObject> adapters)
		{
			foreach (ManagementObject mob in adapters)
			{
				var caption = (string)mob.GetPropertyValue("Description");
				if (string.IsNullOrWhiteSpace(caption)) continue;
                // Exact, case-sensitive match; a description differing only in case or spacing is
                // not treated as the LAN port.
                if (caption.Equals(lanAdapterCaption))
			    {
			        AddAdapter(PRIRORA.NetworkUtils.NetAdapterId.Lan, mob);
			    }
			}
		}

	    /// <summary>
	    /// Description of the LAN adapter on this platform, matched by DetectLan.
	    /// </summary>
	    private const string lanAdapterCaption = "Intel(R) 82574L Gigabit Network Connection";
        /// <summary>
        /// PNP device ID of the Dante adapters.
        /// </summary>
        private const string dantePnpId = @"VEN_10EC&DEV_8168&SUBSYS_012310EC&REV_06";

	    /// <summary>
	    /// Succeeds only when exactly two adapters match the PCI id; zero, one or three or more
	    /// adds nothing and returns false.
	    /// </summary>
	    private bool TryDetectByPnpId(List<ManagementObject> adapters, PRIRORA.NetworkUtils.NetAdapterId adapterId)
	    {
	        var found = GetIndexedAdaptersWithPnpId(adapters, dantePnpId);
	        var success = found.Length == 2;
	        if (success)
            {
                if (adapterId == PRIRORA.NetworkUtils.NetAdapterId.DantePrimary)
                {
                    // Primary takes the second match and secondary the first, the reverse of the
                    // USB order below.
                    AddAdapter(adapterId, found[1]);
                }
                if (adapterId == PRIRORA.NetworkUtils.NetAdapterId.DanteSecondary)
                {
                    AddAdapter(adapterId, found[0]);
                }
            }

	        return success;
	    }

        /// <summary>
        /// PNP device ID for USB Ethernet devices.
        /// </summary>
        private const string usbDantePnpId = @"VID_0B95&PID_1790";
	    /// <summary>
	    /// Same two-adapter rule as TryDetectByPnpId, but here primary takes the first match and
	    /// secondary the second.
	    /// </summary>
	    private bool TryDetectByUsbPnpId(List<ManagementObject> adapters, PRIRORA.NetworkUtils.NetAdapterId adapterId)
	    {
	        var found = GetIndexedAdaptersWithUsbPnpId(adapters, usbDantePnpId);
	        var success = found.Length == 2;
	        if (success)
	        {
	            if (adapterId == PRIRORA.NetworkUtils.NetAdapterId.DantePrimary)
	            {
	                AddAdapter(adapterId, found[0]);
	            }
	            if (adapterId == PRIRORA.NetworkUtils.NetAdapterId.DanteSecondary)
	            {
	                AddAdapter(adapterId, found[1]);
	            }
	        }

	        return success;
	    }
	}
}

using System;

using PRIRORA.UtilsLib;
using PRIRORA.NetworkUtils;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Event args for a change in an adapter's HW settings
    /// </summary>
    public class HwSettingsChangeEventArgs : EventArgs
    {
        /// <summary>
        /// The new hardware settings after the change.
        /// </summary>
        public HwSettings NewHwSettings { get; set; }
    }

    /// <summary>
    /// Event args for a change in an adapter's IP settings
    /// </summary>
    public class IpSettingsChangeEventArgs : EventArgs
    {
        /// <summary>
        /// The new IP settings after the change.
        /// </summary>
        public IpSettings NewIpSettings { get; set; }
    }
}

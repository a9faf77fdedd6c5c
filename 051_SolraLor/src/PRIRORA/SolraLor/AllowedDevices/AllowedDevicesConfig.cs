namespace PRIRORA.SolraLor.AllowedDevices
{
    using System.Collections.Generic;
    using System.Linq;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Loaded from the allowed devices config file, this is the mapping of device to
    /// restricted device channels which will determine which channels are not allowed to be view
    /// by hosts other than Cicada.
    /// </summary>
    public class AllowedDevicesConfig
    {
        private readonly Dictionary<string, AllowedDeviceRestrictedChannels> allowedDeviceNameMap
            = new Dictionary<string, AllowedDeviceRestrictedChannels>();

        /// <summary>
        /// Does the current allowed devices config contain an allowed device of the give name?
        /// </summary>
        /// <param name="name">The name of the allowed device.</param>
        /// <returns>True if it contains, false otherwise.</returns>
        public bool ContainsAllowedDevice(string name)
        {
            // A device name that is not listed counts as fully restricted in IsChannelRestricted.
            return this.allowedDeviceNameMap.Keys.Contains(name);
        }

        /// <summary>
        /// Is the channel restricted on the given device?
        /// </summary>
        /// <param name="deviceName">The device name.</param>
        /// <param name="restrictedChannelId">
        /// The restricted channel to investigate based on type and physical channel number.
        /// </param>
        /// <returns>True if the restricted channel is restricted, false otherwise.</returns>
        public bool IsChannelRestricted(string deviceName, RestrictedChannelId restrictedChannelId)
        {
            // a device that is not in the allowed list has all of its channels restricted
            if (!this.ContainsAllowedDevice(deviceName))
            {
                return true;
            }

            AllowedDeviceRestrictedChannels restrictedChannels;
            if (!this.allowedDeviceNameMap.TryGetValue(deviceName, out restrictedChannels))
            {
                // Only reached if the device vanished between the two lookups, which nothing here
                // does.
                return false;
            }

            // Restrictions are looked up by channel type and number on the listed device.
            return restrictedChannels.IsChannelRestricted(restrictedChannelId);
        }

        /// <summary>
        /// Does this config have allowed devices on it?
        /// </summary>
        /// <returns>True if it does, false otherwise.</returns>
        public bool AnyAllowedDevices()
        {
            return this.allowedDeviceNameMap.Keys.Count > 0;
        }

        /// <summary>
        /// Add a device to the config.
        /// </summary>
        /// <param name="name">The name of the device.</param>
        /// <param name="restrictedChannels">The restricted channels to be associated with the device.</param>
        public void AddDevice(string name, AllowedDeviceRestrictedChannels restrictedChannels)
        {
            // Dictionary.Add throws on a duplicate or null name, so each device can be added only
            // once.
            this.allowedDeviceNameMap.Add(name, restrictedChannels);
        }
    }
}

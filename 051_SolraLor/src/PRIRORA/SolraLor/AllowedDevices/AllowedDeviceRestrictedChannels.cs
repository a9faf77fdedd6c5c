namespace PRIRORA.SolraLor.AllowedDevices
{
    using System.Collections.Generic;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Represents one device loaded from the AllowedDevices config file.
    /// </summary>
    public class AllowedDeviceRestrictedChannels
    {
        // Holds the name of the device stored as its parent dictionary key. This is stored for
        // debugging purposes only so that people can see which device caused an encoding
        // operation to throw an exception (just a string concatenation).
        private string deviceName;

        // This holds all the restricted channels associated with a restricted channel type.
        private readonly Dictionary<RestrictedChannelType, HashSet<int>> id2RestrictedChannelById;

        /// <summary>
        /// The constructor for an allowed device restricted channels.
        /// </summary>
        /// <param name="deviceName">The name of the device.</param>
        /// <param name="restrictedChannelsByType">
        /// The restricted channels on the device ordered by their type.
        /// </param>
        public AllowedDeviceRestrictedChannels(string deviceName, Dictionary<RestrictedChannelType, HashSet<int>> restrictedChannelsByType)
        {
            PriroraAssert.Assert(!string.IsNullOrEmpty(deviceName), "deviceName is null or empty.");
            PriroraAssert.Assert(restrictedChannelsByType != null, "restrictedChannelsByType is null, should just be empty if there no restrictions.");

            // Kept only to name the device in diagnostics; lookups never read it.
            this.deviceName = deviceName;
            // Kept by reference, so later changes to the caller's dictionary change the answers
            // given here.
            this.id2RestrictedChannelById = restrictedChannelsByType;
        }

        /// <summary>
        /// Does the device have restricted channels created?
        /// </summary>
        /// <param name="restrictedChannelId">
        /// The restricted channel to investigate based on type and physical channel number.
        /// </param>
        /// <returns>True if the restricted channel is restricted, false otherwise.</returns>
        public bool IsChannelRestricted(RestrictedChannelId restrictedChannelId)
        {
            HashSet<int> restrictedChannelsForType;

            // if the type isn't in there, the restricted channel can't be restricted
            if (!this.id2RestrictedChannelById.TryGetValue(restrictedChannelId.Type, out restrictedChannelsForType))
            {
                return false;
            }

            return restrictedChannelsForType.Contains(restrictedChannelId.Number);
        }
    }
}

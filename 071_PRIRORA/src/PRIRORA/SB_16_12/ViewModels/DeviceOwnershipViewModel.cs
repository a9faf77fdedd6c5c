#region

using System.Xml.Serialization;

using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.WelveZo.Ownership;
using SB_16_12.ViewModels;

#endregion


namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// Device Ownership view
    /// </summary>
    public sealed class DeviceOwnershipViewModel : ContainerViewModel,
        IOwnership, IHasOwnershipChannels
    {
        #region IOwnership

        /// <summary>
        /// Name of the device that owns a sub-set of channels in the parent device
        /// </summary>
        [DeviceControl("OwnerName", DeviceParameterId.OwnerAttribute)]
        public LabelDisplayViewModel OwnerName { get; private set; }

        /// <summary>
        /// Requests change of channel ownership. Setting true/false may result in some or
        /// all subset of this devices channels being taken/freed or refused.
        /// </summary>
        [DeviceControl("LocalOwnership", DeviceParameterId.LocalOwnershipAttribute)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

        # endregion

        /// <summary>
        /// Requests change of channel ownership.
        /// Reads a pair of state IDs on the Assigner
        /// </summary>
        [AssignableControl("LocalOwnershipSwitch", DeviceParameterId.LocalOwnershipAttribute, ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }


        #region IHasOwnershipChannels

        /// <summary>
        /// changes OwnershipState for all Unowned channels by setting Boolean { true -> Take, false -> Free }
        /// </summary>
        [DeviceControl("OwnAllUnownedChannels", DeviceParameterId.OwnAllUnownedDomains)]
        public LedSwitchAssignerControlViewModel OwnAllUnownedChannels { get; private set; }

        /// <summary>
        /// if any channels are unowned, all channels are taken; otherwise they are all freed.
        /// This is not a mechanical switch (see UI implementation) but it is mapped as though it were.
        /// </summary>
        [DeviceControl("OwnOrTakeAllChannels", DeviceParameterId.OwnOrTakeAllDomains)]
        public LedSwitchAssignerControlViewModel OwnOrTakeAllChannels { get; private set; }

        /// <summary>
        /// releases all the current user's channels.
        /// </summary>
        [DeviceControl("ReleaseAllOwnedChannels", DeviceParameterId.ReleaseAllOwnedDomains)]
        public LedSwitchAssignerControlViewModel ReleaseAllOwnedChannels { get; private set; }

        #endregion


        /// <summary>
        /// The switch and the enum both map to LocalOwnership, so they present one parameter two
        /// ways; every control is a child so disposal reaches it.
        /// </summary>
        public DeviceOwnershipViewModel()
        {
            this.AddChildren(
                OwnerName = new LabelDisplayViewModel(),
                LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel(),

                OwnAllUnownedChannels = new LedSwitchAssignerControlViewModel(),
                OwnOrTakeAllChannels = new LedSwitchAssignerControlViewModel(),
                ReleaseAllOwnedChannels = new LedSwitchAssignerControlViewModel());
        }
    }
}

using Common.UIFramework.Assigner.Misc;
using MixedFormatStageBox.Communication;
using MixedFormatStageBox.ViewModels;
using MixedFormatStageBox.ViewModels.Owner;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.WelveZo.Ownership;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{

    /// <summary>
    /// Ownership view model for devices that offer bulk channel ownership but no output ownership.
    /// </summary>
    public sealed class DeviceOwnershipWithChannelsViewModel : ContainerViewModel, IOwnership, IHasOwnershipChannels
    {
        [DeviceParameterControl("OwnerName", DeviceParameterId.OwnerName)]
        public LabelDisplayViewModel OwnerName { get; private set; }

        [DeviceParameterControl("LocalOwnership", DeviceParameterId.LocalOwnership)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

        [AssignableControl("LocalOwnershipSwitch", DeviceParameterId.LocalOwnership, ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }

        /// <summary>
        /// Claims all channels only when every one is unowned, going by the parameter name, whereas
        /// OwnOrTakeAllChannels uses the unconditional parameter.
        /// </summary>
        [DeviceParameterControl("OwnAllUnownedChannels", DeviceParameterId.OwnAllChannelsIfAllUnowned)]
        public LedSwitchAssignerControlViewModel OwnAllUnownedChannels { get; private set; }

        [DeviceParameterControl("OwnOrTakeAllChannels", DeviceParameterId.OwnAllChannelsUnconditionally)]
        public LedSwitchAssignerControlViewModel OwnOrTakeAllChannels { get; private set; }

        [DeviceParameterControl("ReleaseAllOwnedChannels", DeviceParameterId.ReleaseAllOwnedChannels)]
        public LedSwitchAssignerControlViewModel ReleaseAllOwnedChannels { get; private set; }

        public DeviceOwnershipWithChannelsViewModel()
        {
            // Inline assignment keeps each property and its registered child the same instance.
            AddChildren(OwnerName = new LabelDisplayViewModel(),
                        LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
            LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel(),
                        OwnAllUnownedChannels = new LedSwitchAssignerControlViewModel(),
                        OwnOrTakeAllChannels = new LedSwitchAssignerControlViewModel(),
                        ReleaseAllOwnedChannels = new LedSwitchAssignerControlViewModel()
            );
        }
    }
}

/*
 * Builds an ownership container that adds channel-wide actions to the basic owner name and local
 * ownership controls: switches to own all unowned channels, own or take all channels, and release
 * owned channels. The constructor creates each control once, stores it in its property and
 * registers it as a child.
 */
using MixedFormatStageBox.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.WelveZo.Ownership;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{

    public sealed class DeviceOwnershipWithChannelsViewModel : ContainerViewModel, IOwnership, IHasOwnershipChannels
    {
        [AssignableDeviceControl("OwnerName", DeviceParameterId.OwnerName)]
        public LabelDisplayViewModel OwnerName { get; private set; }

        [AssignableDeviceControl("LocalOwnership", DeviceParameterId.LocalOwnershipState)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

        /// <summary>
        /// Shares the LocalOwnershipState parameter with LocalOwnership, but uses AssignableControl
        /// with a ".Switch" suffix instead of AssignableDeviceControl.
        /// </summary>
        [AssignableControl("LocalOwnershipSwitch", DeviceParameterId.LocalOwnershipState, ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }

        [AssignableDeviceControl("OwnAllUnownedChannels", DeviceParameterId.OwnAllUnownedChannels)]
        public LedSwitchAssignerControlViewModel OwnAllUnownedChannels { get; private set; }

        [AssignableDeviceControl("OwnOrTakeAllChannels", DeviceParameterId.OwnOrTakeAllChannels)]
        public LedSwitchAssignerControlViewModel OwnOrTakeAllChannels { get; private set; }

        /// <summary>
        /// Bound to the ReleaseAllOwnedDomains parameter id, the same id used for this control in
        /// the container that also has GPOs.
        /// </summary>
        [AssignableDeviceControl("ReleaseAllOwnedChannels", DeviceParameterId.ReleaseAllOwnedDomains)]
        public LedSwitchAssignerControlViewModel ReleaseAllOwnedChannels { get; private set; }

        public DeviceOwnershipWithChannelsViewModel()
        {
            // Each property is set inside the AddChildren call, so the stored control and the
            // registered child are one object.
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

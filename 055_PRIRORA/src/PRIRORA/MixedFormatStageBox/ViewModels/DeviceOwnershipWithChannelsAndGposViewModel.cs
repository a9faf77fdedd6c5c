/*
 * Builds the widest of the ownership containers in these files: the owner name and local ownership
 * controls, plus LED switches to own all unowned channels, own or take all channels, and release
 * owned channels, with the same three actions for GPOs. Each control property carries an attribute
 * naming it and the device parameter it is tied to. The constructor creates every control once and
 * registers them as children in declaration order.
 */
using MixedFormatStageBox.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.WelveZo.Ownership;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    public sealed class DeviceOwnershipWithChannelsAndGposViewModel : ContainerViewModel, IOwnership, IHasOwnershipChannels, IHasOwnershipGpos
    {
        [AssignableDeviceControl("OwnerName", DeviceParameterId.OwnerName)]
        public LabelDisplayViewModel OwnerName { get; private set; }

        [AssignableDeviceControl("LocalOwnership", DeviceParameterId.LocalOwnershipState)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

        /// <summary>
        /// Tied to the same LocalOwnershipState parameter as LocalOwnership, but declared through
        /// AssignableControl with a ".Switch" suffix rather than AssignableDeviceControl.
        /// </summary>
        [AssignableControl("LocalOwnershipSwitch", DeviceParameterId.LocalOwnershipState, ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }

        [AssignableDeviceControl("OwnAllUnownedChannels", DeviceParameterId.OwnAllUnownedChannels)]
        public LedSwitchAssignerControlViewModel OwnAllUnownedChannels { get; private set; }

        [AssignableDeviceControl("OwnOrTakeAllChannels", DeviceParameterId.OwnOrTakeAllChannels)]
        public LedSwitchAssignerControlViewModel OwnOrTakeAllChannels { get; private set; }

        /// <summary>
        /// This control is named for channels but is tied to ReleaseAllOwnedDomains, while the GPO
        /// controls below use the parameter ids ending in Controls.
        /// </summary>
        [AssignableDeviceControl("ReleaseAllOwnedChannels", DeviceParameterId.ReleaseAllOwnedDomains)]
        public LedSwitchAssignerControlViewModel ReleaseAllOwnedChannels { get; private set; }

        [AssignableDeviceControl("OwnAllUnownedGpos", DeviceParameterId.OwnAllUnownedControls)]
        public LedSwitchAssignerControlViewModel OwnAllUnownedGpos { get; private set; }

        [AssignableDeviceControl("OwnOrTakeAllGpos", DeviceParameterId.OwnOrTakeAllControls)]
        public LedSwitchAssignerControlViewModel OwnOrTakeAllGpos { get; private set; }

        [AssignableDeviceControl("ReleaseAllOwnedGpos", DeviceParameterId.ReleaseAllOwnedControls)]
        public LedSwitchAssignerControlViewModel ReleaseAllOwnedGpos { get; private set; }

        public DeviceOwnershipWithChannelsAndGposViewModel()
        {
            // Assignments inside the argument list set each private-setter property and hand the
            // same object to AddChildren, so properties and children cannot drift apart.
            AddChildren(OwnerName = new LabelDisplayViewModel(),
                        LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                        LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel(),
                        OwnAllUnownedChannels = new LedSwitchAssignerControlViewModel(),
                        OwnOrTakeAllChannels = new LedSwitchAssignerControlViewModel(),
                        ReleaseAllOwnedChannels = new LedSwitchAssignerControlViewModel(),
                        OwnAllUnownedGpos = new LedSwitchAssignerControlViewModel(),
                        OwnOrTakeAllGpos = new LedSwitchAssignerControlViewModel(),
                        ReleaseAllOwnedGpos = new LedSwitchAssignerControlViewModel()
            );
        }

    }
}

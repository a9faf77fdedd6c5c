/*
 * Builds an ownership container that adds GPO-wide actions to the owner name and local ownership
 * controls: switches to own all unowned GPOs, own or take all GPOs, and release owned GPOs.
 * Controls are created once in the constructor, kept in private-setter properties and registered
 * as children.
 */
using MixedFormatStageBox.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.WelveZo.Ownership;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    public sealed class DeviceOwnershipWithGposViewModel : ContainerViewModel, IOwnership, IHasOwnershipGpos
    {
        [AssignableDeviceControl("OwnerName", DeviceParameterId.OwnerName)]
        public LabelDisplayViewModel OwnerName { get; private set; }

        [AssignableDeviceControl("LocalOwnership", DeviceParameterId.LocalOwnershipState)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

        /// <summary>
        /// Bound to the same LocalOwnershipState parameter as LocalOwnership, through
        /// AssignableControl and a ".Switch" suffix.
        /// </summary>
        [AssignableControl("LocalOwnershipSwitch", DeviceParameterId.LocalOwnershipState, ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }

        /// <summary>
        /// The GPO switches are tied to the device parameter ids ending in Controls, so the
        /// property names and the parameter names differ.
        /// </summary>
        [AssignableDeviceControl("OwnAllUnownedGpos", DeviceParameterId.OwnAllUnownedControls)]
        public LedSwitchAssignerControlViewModel OwnAllUnownedGpos { get; private set; }

        [AssignableDeviceControl("OwnOrTakeAllGpos", DeviceParameterId.OwnOrTakeAllControls)]
        public LedSwitchAssignerControlViewModel OwnOrTakeAllGpos { get; private set; }

        [AssignableDeviceControl("ReleaseAllOwnedGpos", DeviceParameterId.ReleaseAllOwnedControls)]
        public LedSwitchAssignerControlViewModel ReleaseAllOwnedGpos { get; private set; }

        public DeviceOwnershipWithGposViewModel()
        {
            // Setting each property inside the AddChildren call keeps the stored control and the
            // registered child the same object.
            AddChildren(OwnerName = new LabelDisplayViewModel(),
                        LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                        LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel(),
                        OwnAllUnownedGpos = new LedSwitchAssignerControlViewModel(),
                        OwnOrTakeAllGpos = new LedSwitchAssignerControlViewModel(),
                        ReleaseAllOwnedGpos = new LedSwitchAssignerControlViewModel()
            );
        }
    }
}

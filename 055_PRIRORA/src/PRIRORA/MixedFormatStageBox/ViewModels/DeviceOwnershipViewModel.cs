/*
 * Groups a device's ownership controls into one container view model: an owner name label, an enum
 * control for the local ownership state, and an LED switch bound to that same state.
 */
using MixedFormatStageBox.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.WelveZo.Ownership;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    public sealed class DeviceOwnershipViewModel : ContainerViewModel, IOwnership
    {
        [AssignableDeviceControl("OwnerName", DeviceParameterId.OwnerName)]
        public LabelDisplayViewModel OwnerName { get; private set; }

        [AssignableDeviceControl("LocalOwnership", DeviceParameterId.LocalOwnershipState)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

        [AssignableControl("LocalOwnershipSwitch", DeviceParameterId.LocalOwnershipState, ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }

        public DeviceOwnershipViewModel()
        {
            // Each assignment inside the call both sets the property and passes the new object to
            // AddChildren, so the private setters are filled only here.
            AddChildren(OwnerName = new LabelDisplayViewModel(),
                        LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                        LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
        }
    }
}

/*
 * Holds the device-wide ownership controls: the owner's name, the local ownership state and its
 * switch form, and three switches that act on all channels at once. The constructor creates all
 * six children and registers them in one call, assigning each private-set property along the way.
 * The state control and the switch share the OwnerState parameter id, and the switch's attribute
 * adds a ".Switch" suffix. The three bulk switches are published under channel names but bound to
 * the matching domain-level parameter ids. The class implements IHasOwnershipChannels alongside
 * IOwnership.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.WelveZo.Ownership;
using SB_32_24.ViewModels;

namespace PRIRORA.SB_32_24.ViewModels
{
    /// <summary>
    ///     View Model for device ownership
    /// </summary>
    public sealed class DeviceOwnershipViewModel : ContainerViewModel, IOwnership, System.ComponentModel.INotifyPropertyChanged, IHasOwnershipChannels
    {
        private LabelDisplayViewModel ownerName;
        private EnumAssignerControlViewModel<OwnershipState> localOwnership;
        private LedSwitchAssignerControlViewModel localOwnershipSwitch;
        private LedSwitchAssignerControlViewModel ownAllUnownedChannels;
        private LedSwitchAssignerControlViewModel ownOrTakeAllChannels;
        private LedSwitchAssignerControlViewModel releaseAllOwnedChannels;

        public DeviceOwnershipViewModel()
        {
            AddChildren(
                OwnerName = new LabelDisplayViewModel(),
                LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel(),
                OwnAllUnownedChannels = new LedSwitchAssignerControlViewModel(),
                OwnOrTakeAllChannels = new LedSwitchAssignerControlViewModel(),
                ReleaseAllOwnedChannels = new LedSwitchAssignerControlViewModel());
        }

        [DeviceControl("OwnerName", DeviceParameterId.OwnerName)]
        public LabelDisplayViewModel OwnerName { get => ownerName; private set => ownerName = value; }
        [DeviceControl("LocalOwnership", DeviceParameterId.OwnerState)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get => localOwnership; private set => localOwnership = value; }
        /// <summary>
        /// This uses the same parameter as LocalOwnership; the ".Switch" argument marks it as the
        /// switch form of that one value.
        /// </summary>
        [AssignableControl("LocalOwnershipSwitch", DeviceParameterId.OwnerState, ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get => localOwnershipSwitch; private set => localOwnershipSwitch = value; }
        /// <summary>
        /// Each of the three bulk switches maps a channel-named control to its domain parameter id:
        /// own the unowned, own or take all, and release all owned.
        /// </summary>
        [DeviceControl("OwnAllUnownedChannels", DeviceParameterId.OwnAllUnownedDomains)]
        public LedSwitchAssignerControlViewModel OwnAllUnownedChannels { get => ownAllUnownedChannels; private set => ownAllUnownedChannels = value; }
        [DeviceControl("OwnOrTakeAllChannels", DeviceParameterId.OwnOrTakeAllDomains)]
        public LedSwitchAssignerControlViewModel OwnOrTakeAllChannels { get => ownOrTakeAllChannels; private set => ownOrTakeAllChannels = value; }
        [DeviceControl("ReleaseAllOwnedChannels", DeviceParameterId.ReleaseAllOwnedDomains)]
        public LedSwitchAssignerControlViewModel ReleaseAllOwnedChannels { get => releaseAllOwnedChannels; private set => releaseAllOwnedChannels = value; }
    }
}

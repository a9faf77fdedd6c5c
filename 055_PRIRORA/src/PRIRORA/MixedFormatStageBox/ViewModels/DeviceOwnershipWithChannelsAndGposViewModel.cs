using Common.UIFramework.Assigner.Misc;
using MixedFormatStageBox.Communication;
using MixedFormatStageBox.ViewModels;
using MixedFormatStageBox.ViewModels.Owner;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.WelveZo.Ownership;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    /// <summary>
    /// Ownership view model for devices that also expose bulk claim and release of channels and
    /// general-purpose outputs.
    /// </summary>
    public sealed class DeviceOwnershipWithChannelsAndGposViewModel : ContainerViewModel, IOwnership, IHasOwnershipChannels, IHasOwnershipGpos
    {
        [DeviceParameterControl("OwnerName", DeviceParameterId.OwnerName)]
        public LabelDisplayViewModel OwnerName { get; private set; }

        [DeviceParameterControl("LocalOwnership", DeviceParameterId.LocalOwnership)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

        /// <summary>
        /// Shares the LocalOwnership parameter; the ".Switch" suffix gives it a separate assignable
        /// control over the same value.
        /// </summary>
        [AssignableControl("LocalOwnershipSwitch", DeviceParameterId.LocalOwnership, ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }

        /// <summary>
        /// Bound to the conditional claim parameter: the name says it owns all channels only if all
        /// are unowned, unlike OwnOrTakeAllChannels.
        /// </summary>
        [DeviceParameterControl("OwnAllUnownedChannels", DeviceParameterId.OwnAllChannelsIfAllUnowned)]
        public LedSwitchAssignerControlViewModel OwnAllUnownedChannels { get; private set; }

        /// <summary>
        /// Bound to the unconditional claim parameter, so it applies whoever currently owns the
        /// channels.
        /// </summary>
        [DeviceParameterControl("OwnOrTakeAllChannels", DeviceParameterId.OwnAllChannelsUnconditionally)]
        public LedSwitchAssignerControlViewModel OwnOrTakeAllChannels { get; private set; }

        [DeviceParameterControl("ReleaseAllOwnedChannels", DeviceParameterId.ReleaseAllOwnedChannels)]
        public LedSwitchAssignerControlViewModel ReleaseAllOwnedChannels { get; private set; }

        /// <summary>
        /// The three output controls mirror the channel controls one for one, each bound to its own
        /// output parameter.
        /// </summary>
        [DeviceParameterControl("OwnAllUnownedGpos", DeviceParameterId.OwnAllGposIfAllUnowned)]
        public LedSwitchAssignerControlViewModel OwnAllUnownedGpos { get; private set; }

        [DeviceParameterControl("OwnOrTakeAllGpos", DeviceParameterId.OwnAllGposUnconditionally)]
        public LedSwitchAssignerControlViewModel OwnOrTakeAllGpos { get; private set; }

        [DeviceParameterControl("ReleaseAllOwnedGpos", DeviceParameterId.ReleaseAllOwnedGpos)]
        public LedSwitchAssignerControlViewModel ReleaseAllOwnedGpos { get; private set; }

        public DeviceOwnershipWithChannelsAndGposViewModel()
        {
            // Properties are assigned inline so every exposed control is also a registered child;
            // a control created outside this call would not be registered as a child.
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

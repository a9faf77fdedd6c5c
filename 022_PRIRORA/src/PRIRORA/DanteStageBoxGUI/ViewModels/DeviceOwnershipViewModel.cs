/*
 * Groups the ownership controls of a stage box device. These are an owner-name display, the local
 * ownership state shown both as an enum control and as an LED switch, and switches that act on all
 * channels or all GPOs at once. The constructor creates every control and registers all nine as
 * children in a single AddChildren call. Each property carries an attribute naming the
 * DeviceParameterId it binds. Every setter is private, so the set of children is fixed after
 * construction.
 */
namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    using System.Diagnostics.CodeAnalysis;
    using Annotations;
    using DanteStageBox;
    using TempestDante.IODevice.ViewModels;
    using TempestDante.IODevice.ViewModels.Interfaces;
    using WelveZo.Ownership;
    using UIFramework.Assigner;
    using UIFramework.Assigner.Annotations;
    using global::DanteStageBoxGUI.ViewModels;

    /// <summary>
    /// The device ownership view model.
    /// </summary>
    public sealed class DeviceOwnershipViewModel : ContainerViewModel, IOwnership, IHasOwnershipChannels, IHasOwnershipGpos
    {
        /// <summary>
        /// A label display of the OwnerName parameter, so unlike the other members it is not a
        /// switch.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Wrapped in backticks")]
        private LabelDisplayViewModel ownerName;

        /// <summary>
        /// LocalOwnership and LocalOwnershipSwitch are bound to the same parameter,
        /// LocalOwnership. The switch is told apart only by the ".Switch" suffix on its
        /// AssignableControl attribute.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Wrapped in backticks")]
        private EnumAssignerControlViewModel<OwnershipState> localOwnership;

        /// <summary>
        /// This is the LED switch form of the parameter that localOwnership holds as an
        /// OwnershipState value. Without the .Switch suffix, the two bindings would be identical.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Wrapped in backticks")]
        private LedSwitchAssignerControlViewModel localOwnershipSwitch;

        /// <summary>
        /// The three channel-wide actions that follow are each an LED switch bound to its own
        /// DeviceParameterId, so no two of them share a binding.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Wrapped in backticks")]
        private LedSwitchAssignerControlViewModel ownAllUnownedChannels;

        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Wrapped in backticks")]
        private LedSwitchAssignerControlViewModel ownOrTakeAllChannels;

        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Wrapped in backticks")]
        private LedSwitchAssignerControlViewModel releaseAllOwnedChannels;

        #region CompensatedAdds

        /// <summary>
        /// These are the GPO counterparts of the three channel switches above. Each binds a
        /// GPO-specific DeviceParameterId.
        /// </summary>
        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Wrapped in backticks")]
        private LedSwitchAssignerControlViewModel ownAllUnownedGpos;

        [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Wrapped in backticks")]
        private LedSwitchAssignerControlViewModel ownOrTakeAllGpos;

        [SuppressMessage(
            "ReSharper",
            "InconsistentNaming",
            Justification = "Wrapped in backticks")]
        private LedSwitchAssignerControlViewModel releaseAllOwnedGpos;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceOwnershipViewModel"/> class.
        /// </summary>
        public DeviceOwnershipViewModel()
        {
            // All nine controls are created and assigned inline, so every property is set before
            // AddChildren receives it. Each assignment already has its concrete type, so no casts
            // are needed here. The argument order follows the field order.
            this.AddChildren(
                this.OwnerName = new LabelDisplayViewModel(),
                this.LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                this.LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel(),
                this.OwnAllUnownedChannels = new LedSwitchAssignerControlViewModel(),
                this.OwnOrTakeAllChannels = new LedSwitchAssignerControlViewModel(),
                this.ReleaseAllOwnedChannels = new LedSwitchAssignerControlViewModel(),
                this.OwnAllUnownedGpos = new LedSwitchAssignerControlViewModel(),
                this.OwnOrTakeAllGpos = new LedSwitchAssignerControlViewModel(),
                this.ReleaseAllOwnedGpos = new LedSwitchAssignerControlViewModel()
            );
        }

        /// <summary>
        /// Gets the owner name.
        /// </summary>
        [AssignableDeviceControl(nameof(OwnerName), DeviceParameterId.OwnerName)]
        public LabelDisplayViewModel OwnerName
        {
            // Private setters in this class are called only from the constructor.
            get => this.ownerName;
            private set => this.ownerName = value;
        }

        /// <summary>
        /// Gets the local ownership.
        /// </summary>
        [AssignableDeviceControl(nameof(LocalOwnership), DeviceParameterId.LocalOwnership)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership
        {
            // Exposes the ownership state as an OwnershipState enum control bound to
            // DeviceParameterId.LocalOwnership.
            get => this.localOwnership;
            private set => this.localOwnership = value;
        }

        /// <summary>
        /// Gets the local ownership switch.
        /// </summary>
        [AssignableControl(nameof(LocalOwnershipSwitch), DeviceParameterId.LocalOwnership, ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch
        {
            // The attribute here is plain AssignableControl with the .Switch suffix as a third
            // argument, rather than AssignableDeviceControl. Both properties therefore bind
            // LocalOwnership.
            get => this.localOwnershipSwitch;
            private set => this.localOwnershipSwitch = value;
        }

        /// <summary>
        /// Gets the own all unowned channels.
        /// </summary>
        [AssignableDeviceControl(nameof(OwnAllUnownedChannels), DeviceParameterId.OwnAllUnownedChannels)]
        public LedSwitchAssignerControlViewModel OwnAllUnownedChannels
        {
            // Bound to OwnAllUnownedChannels.
            get => this.ownAllUnownedChannels;
            private set => this.ownAllUnownedChannels = value;
        }

        /// <summary>
        /// Gets the own or take unowned channels.
        /// </summary>
        [AssignableDeviceControl(nameof(OwnOrTakeAllChannels), DeviceParameterId.OwnOrTakeAllChannels)]
        public LedSwitchAssignerControlViewModel OwnOrTakeAllChannels
        {
            // Bound to OwnOrTakeAllChannels.
            get => this.ownOrTakeAllChannels;
            private set => this.ownOrTakeAllChannels = value;
        }

        /// <summary>
        /// Gets the release all owned channels.
        /// </summary>
        [AssignableDeviceControl(nameof(ReleaseAllOwnedChannels), DeviceParameterId.ReleaseAllOwnedChannels)]
        public LedSwitchAssignerControlViewModel ReleaseAllOwnedChannels
        {
            // Bound to ReleaseAllOwnedChannels.
            get => this.releaseAllOwnedChannels;
            private set => this.releaseAllOwnedChannels = value;
        }

        #region CompensatedAdds

        /// <summary>
        /// Gets the own all unowned GPO.
        /// </summary>
        [AssignableDeviceControl(nameof(OwnAllUnownedGpos), DeviceParameterId.OwnAllUnownedGpos)]
        public LedSwitchAssignerControlViewModel OwnAllUnownedGpos
        {
            // Bound to OwnAllUnownedGpos, mirroring the channel switch of the same form.
            get => this.ownAllUnownedGpos;
            private set => this.ownAllUnownedGpos = value;
        }

        /// <summary>
        /// Gets the own or take unowned GPO.
        /// </summary>
        [AssignableDeviceControl(nameof(OwnOrTakeAllGpos), DeviceParameterId.OwnOrTakeAllGpos)]
        public LedSwitchAssignerControlViewModel OwnOrTakeAllGpos
        {
            // Bound to OwnOrTakeAllGpos.
            get => this.ownOrTakeAllGpos;
            private set => this.ownOrTakeAllGpos = value;
        }

        /// <summary>
        /// Gets the release all owned GPO.
        /// </summary>
        [AssignableDeviceControl(nameof(ReleaseAllOwnedGpos), DeviceParameterId.ReleaseAllOwnedGpos)]
        public LedSwitchAssignerControlViewModel ReleaseAllOwnedGpos
        {
            // Bound to ReleaseAllOwnedGpos, the last of the nine children added by the
            // constructor.
            get => this.releaseAllOwnedGpos;
            private set => this.releaseAllOwnedGpos = value;
        }

        #endregion
    }
}

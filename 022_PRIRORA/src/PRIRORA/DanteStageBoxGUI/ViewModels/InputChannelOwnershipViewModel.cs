namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    using Annotations;
    using DanteStageBox;
    using TempestDante.IODevice.ViewModels;
    using WelveZo.Ownership;
    using UIFramework.Assigner;
    using UIFramework.Assigner.Annotations;
    using global::DanteStageBoxGUI.ViewModels;

    /// <summary>
    /// The input channel ownership vm.
    /// </summary>
    public sealed class InputChannelOwnershipViewModel : ContainerViewModel, IOwnership
    {
        /// <summary>
        /// Unlike the other ownership view models, these fields carry no naming-suppression
        /// attribute.
        /// </summary>
        private LabelDisplayViewModel ownerName;

        private EnumAssignerControlViewModel<OwnershipState> localOwnership;

        private LedSwitchAssignerControlViewModel localOwnershipSwitch;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputChannelOwnershipViewModel"/> class.
        /// </summary>
        public InputChannelOwnershipViewModel()
        {
            // The three ownership controls are created and registered together, so none of them is
            // null after construction.
            this.AddChildren(
                this.OwnerName = new LabelDisplayViewModel(),
                this.LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                this.LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
        }

        /// <summary>
        /// Gets the owner name.
        /// </summary>
        [AssignableAnalogueInputControl(nameof(OwnerName), AnalogueInputParameterId.OwnerName)]
        public LabelDisplayViewModel OwnerName
        {
            get => this.ownerName;
            private set => this.ownerName = value;
        }

        /// <summary>
        /// Gets the local ownership.
        /// </summary>
        [AssignableAnalogueInputControl(nameof(LocalOwnership), AnalogueInputParameterId.LocalOwnership)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership
        {
            // Both this control and LocalOwnershipSwitch bind
            // AnalogueInputParameterId.LocalOwnership. The ".Switch" suffix is what tells
            // the switch binding apart.
            get => this.localOwnership;
            private set => this.localOwnership = value;
        }

        /// <summary>
        /// Gets the local ownership switch.
        /// </summary>
        [AssignableControl(nameof(LocalOwnershipSwitch), AnalogueInputParameterId.LocalOwnership, ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch
        {
            // The switch offers a toggle view of the same per-channel ownership value that
            // LocalOwnership exposes as an enum.
            get => this.localOwnershipSwitch;
            private set => this.localOwnershipSwitch = value;
        }
    }
}

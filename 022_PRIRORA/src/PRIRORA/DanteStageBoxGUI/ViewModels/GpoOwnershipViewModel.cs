namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    using System.Diagnostics.CodeAnalysis;
    using Annotations;
    using DanteStageBox;
    using TempestDante.IODevice.ViewModels;
    using WelveZo.Ownership;
    using UIFramework.Assigner;
    using UIFramework.Assigner.Annotations;

    /// <summary>
    /// The GPO ownership view model.
    /// </summary>
    public sealed class GpoOwnershipViewModel : ContainerViewModel, IOwnership
    {
        /// <summary>
        /// This class mirrors InputChannelOwnershipViewModel, but binds to GPI output parameter ids
        /// instead of analogue input ones.
        /// </summary>
        [SuppressMessage(
            "ReSharper",
            "InconsistentNaming",
            Justification = "Wrapped in backticks")]
        private LabelDisplayViewModel ownerName;

        [SuppressMessage(
            "ReSharper",
            "InconsistentNaming",
            Justification = "Wrapped in backticks")]
        private EnumAssignerControlViewModel<OwnershipState> localOwnership;

        [SuppressMessage(
            "ReSharper",
            "InconsistentNaming",
            Justification = "Wrapped in backticks")]
        private LedSwitchAssignerControlViewModel localOwnershipSwitch;

        /// <summary>
        /// Initializes a new instance of the <see cref="GpoOwnershipViewModel"/> class.
        /// </summary>
        public GpoOwnershipViewModel()
        {
            // The owner name, the ownership enum and the ownership switch are created and
            // registered together.
            this.AddChildren(
                this.OwnerName = new LabelDisplayViewModel(),
                this.LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                this.LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
        }

        /// <summary>
        /// Gets the owner name.
        /// </summary>
        [AssignableGpiOutputControl(nameof(OwnerName), GpiOutputParameterId.OwnerName)]
        public LabelDisplayViewModel OwnerName
        {
            get => this.ownerName;
            private set => this.ownerName = value;
        }

        /// <summary>
        /// Gets the local ownership.
        /// </summary>
        [AssignableGpiOutputControl(nameof(LocalOwnership), GpiOutputParameterId.LocalOwnership)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership
        {
            // Both LocalOwnership and LocalOwnershipSwitch bind
            // GpiOutputParameterId.LocalOwnership. The switch differs only by the
            // ".Switch" suffix.
            get => this.localOwnership;
            private set => this.localOwnership = value;
        }

        /// <summary>
        /// Gets the local ownership switch.
        /// </summary>
        [AssignableControl(nameof(LocalOwnershipSwitch), GpiOutputParameterId.LocalOwnership, ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch
        {
            // Changing this parameter id apart from the one on LocalOwnership would split one
            // device value across two parameters.
            get => this.localOwnershipSwitch;
            private set => this.localOwnershipSwitch = value;
        }
    }
}

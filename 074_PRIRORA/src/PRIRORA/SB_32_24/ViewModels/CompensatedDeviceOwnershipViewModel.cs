/*
 * Groups three ownership controls for the device and registers all of them as children in the
 * constructor; LocalOwnership and LocalOwnershipSwitch are tagged with the same OwnershipState
 * parameter id, one as an enum control and one as an LED switch.
 */
namespace PRIRORA.SB_32_24.ViewModels
{
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using global::SB_32_24.ViewModels;
    using PRIRORA.WelveZo.Ownership;
    using PRIRORA.UIFramework;
    using PRIRORA.UIFramework.Assigner;
    using PRIRORA.UIFramework.Assigner.Annotations;
    using PRIRORA.UtilsLib;
    using Controls = PRIRORA.TempestDante.IODevice.ViewModels;

    public sealed class CompensatedDeviceOwnershipViewModel: ContainerViewModel, Controls.IOwnership
    {
        private LabelDisplayViewModel ownerName;
        private EnumAssignerControlViewModel<OwnershipState> localOwnership;
        private LedSwitchAssignerControlViewModel localOwnershipSwitch;

        public CompensatedDeviceOwnershipViewModel()
        {
            this.AddChildren(
                this.OwnerName = new LabelDisplayViewModel(),
                this.LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                this.LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
        }

        /// <summary>
        /// Setters are private and used only by the constructor, so each property keeps the
        /// instance registered with AddChildren.
        /// </summary>
        [CompensatedDeviceControl("OwnerName", CompensatedDeviceParameterId.OwnerName)]
        public LabelDisplayViewModel OwnerName
        {
            get => this.ownerName;
            private set => this.ownerName = value;
        }

        [CompensatedDeviceControl("LocalOwnership", CompensatedDeviceParameterId.OwnershipState)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership
        {
            get => this.localOwnership;
            private set => this.localOwnership = value;
        }

        /// <summary>
        /// The third attribute argument ".Switch" is what sets this tag apart from
        /// LocalOwnership's, which uses the same parameter id.
        /// </summary>
        [AssignableControl("LocalOwnershipSwitch", CompensatedDeviceParameterId.OwnershipState, ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch
        {
            get => this.localOwnershipSwitch;
            private set => this.localOwnershipSwitch = value;
        }
    }
}

/*
 * Holds the ownership controls of one analogue input channel: the owner's name label, the local
 * ownership state as an enum control, and a switch control. The constructor creates the three
 * children and registers them together. The state control and the switch are both tied to the
 * OwnershipState parameter id, and the switch's attribute adds a ".Switch" suffix, so both point
 * at the same parameter in two forms.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.WelveZo.Ownership;
using SB_32_24.ViewModels;

namespace PRIRORA.SB_32_24.ViewModels
{
    /// <summary>
    ///     View Model for analogue input channel ownership
    /// </summary>
    public sealed class AnalogueInputChannelOwnershipViewModel : ContainerViewModel, IOwnership, System.ComponentModel.INotifyPropertyChanged
    {
        private LabelDisplayViewModel ownerName;
        private EnumAssignerControlViewModel<OwnershipState> localOwnership;
        private LedSwitchAssignerControlViewModel localOwnershipSwitch;

        public AnalogueInputChannelOwnershipViewModel()
        {
            AddChildren(
                OwnerName = new LabelDisplayViewModel(),
                LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
        }

        [AnalogueInputControl("OwnerName", AnalogueInputParameterId.OwnerName)]
        public LabelDisplayViewModel OwnerName { get => ownerName; private set => ownerName = value; }
        [AnalogueInputControl("LocalOwnership", AnalogueInputParameterId.OwnershipState)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get => localOwnership; private set => localOwnership = value; }
        /// <summary>
        /// This shares OwnershipState with LocalOwnership; the extra ".Switch" argument is what
        /// sets this binding apart from that one.
        /// </summary>
        [AssignableControl("LocalOwnershipSwitch", AnalogueInputParameterId.OwnershipState, ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get => localOwnershipSwitch; private set => localOwnershipSwitch = value; }
    }
}

/*
 * Holds the ownership controls of one digital input channel: the owner's name, the ownership state
 * as an OwnershipState enum control, and an LED switch. The constructor creates the three children
 * and passes them to AddChildren.
 */
using SB_32_24.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    public sealed class DigitalInputChannelOwnershipViewModel : ContainerViewModel, IOwnership
    {
        public DigitalInputChannelOwnershipViewModel()
        {
            AddChildren(
                OwnerName = new LabelDisplayViewModel(),
                LocalOwnership =
                    new EnumAssignerControlViewModel<OwnershipState>(),
                LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel()
            );
        }

        [DigitalInputControl(nameof(OwnerName), DigitalInputParameterId.OwnerName)]
        public LabelDisplayViewModel OwnerName { get; private set; }

        [DigitalInputControl(nameof(LocalOwnership), DigitalInputParameterId.OwnerState)]
        public EnumAssignerControlViewModel<OwnershipState>
            LocalOwnership
        {
            get;
            private set;
        }

        /// <summary>
        /// This switch is tagged with the same OwnerState parameter id as LocalOwnership, told
        /// apart by the ".Switch" suffix argument.
        /// </summary>
        [AssignableControl(nameof(LocalOwnershipSwitch), DigitalInputParameterId.OwnerState, ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }
    }
}

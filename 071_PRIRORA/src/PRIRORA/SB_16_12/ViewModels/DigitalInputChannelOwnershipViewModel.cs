/*
 * Groups the ownership controls of one digital input channel: an owner name label, an
 * OwnershipState enum control and an LED switch. The constructor creates all three and registers
 * them as children in one call, and the private setters leave it the only place they are assigned.
 * The enum control and the switch are bound to the same LocalOwnershipAttribute parameter, the
 * switch through AssignableControl with a ".Switch" suffix.
 */
using SB_16_12.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_16_12.ViewModels
{
    public sealed class DigitalInputChannelOwnershipViewModel : ContainerViewModel, IOwnership
    {
        private LabelDisplayViewModel ownerName;
        private EnumAssignerControlViewModel<OwnershipState> localOwnership;
        private LedSwitchAssignerControlViewModel localOwnershipSwitch;

        public DigitalInputChannelOwnershipViewModel()
        {
            // Each assignment expression yields the new instance, so the property and the
            // registered child are the same object.
            base.AddChildren(
                this.OwnerName = new LabelDisplayViewModel(),
                this.LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                this.LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
        }

        [DigitalInputControl(nameof(OwnerName), DigitalInputParameterId.OwnerAttribute)]
        public LabelDisplayViewModel OwnerName
        {
            get
            {
                return this.ownerName;
            }
            private set
            {
                this.ownerName = value;
            }
        }

        [DigitalInputControl(nameof(LocalOwnership), DigitalInputParameterId.LocalOwnershipAttribute)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership
        {
            get
            {
                return this.localOwnership;
            }
            private set
            {
                this.localOwnership = value;
            }
        }

        [AssignableControl("LocalOwnershipSwitch", DigitalInputParameterId.LocalOwnershipAttribute, ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch
        {
            get
            {
                return this.localOwnershipSwitch;
            }
            private set
            {
                this.localOwnershipSwitch = value;
            }
        }
    }
}

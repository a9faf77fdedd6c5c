/*
 * Ownership section of a compensated analogue input channel. It shows the owner's name, holds the
 * local ownership state as an OwnershipState choice, and provides a switch control. The three
 * children are created once in the constructor and registered with AddChildren. The class is
 * sealed, so no subclass can add to them or replace them.
 */
using SB_16_12.ViewModels;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_16_12.ViewModels
{
    public sealed class CompensatedAnalogueInputChannelOwnershipViewModel : ContainerViewModel, IOwnership
    {
        #region Fields

        LabelDisplayViewModel _ownerChannelName;
        EnumAssignerControlViewModel<OwnershipState> _localOwnership;
        LedSwitchAssignerControlViewModel _localOwnwershipCancel;
       
        #endregion //Fields

        #region Constructors

        public CompensatedAnalogueInputChannelOwnershipViewModel()
        {
            AddChildren(OwnerName = new LabelDisplayViewModel(),
                        LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                        LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
        }
        #endregion //Constructors

        #region Components

        [CompensatedAnalogueInputControl(nameof(OwnerName), CompensatedAnalogueInputParameterId.OwnerAttribute)]
        public LabelDisplayViewModel OwnerName
        {
            get { return _ownerChannelName; }
            private set { _ownerChannelName = value; }
        }

        [CompensatedAnalogueInputControl(nameof(LocalOwnership), CompensatedAnalogueInputParameterId.LocalOwnershipAttribute)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership
        {
            get { return _localOwnership; }
            private set { _localOwnership = value; }
        }

        /// <summary>
        /// This switch is bound to the same parameter id as LocalOwnership, but through
        /// AssignableControl and with an extra ".Switch" suffix argument that the enum control does
        /// not have.
        /// </summary>
        [AssignableControl(nameof(LocalOwnershipSwitch), CompensatedAnalogueInputParameterId.LocalOwnershipAttribute, ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch
        {
            get { return _localOwnwershipCancel; }
            private set { _localOwnwershipCancel = value; }
        }
        #endregion //Components
    }
}

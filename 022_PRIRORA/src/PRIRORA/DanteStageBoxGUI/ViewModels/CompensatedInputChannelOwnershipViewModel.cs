/*
 * Per-input-channel counterpart of the device ownership view model. The constructor creates an
 * owner-name label, an enum control for the local ownership state and an LED switch, then adds
 * them as children. The label and the enum control bind to the channel parameters OwnerName and
 * LocalOwnership. The switch binds through the generic AssignableControl attribute to the same
 * LocalOwnership id with a ".Switch" suffix.
 */
using System.ComponentModel;
using DanteStageBoxGUI.ViewModels;
using
                                        PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DanteStageBox;
using
                                        PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.WelveZo.Ownership;
using
                                        PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using
                                        PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    public sealed class CompensatedInputChannelOwnershipViewModel : ContainerViewModel, IOwnership, INotifyPropertyChanged
    {
        public CompensatedInputChannelOwnershipViewModel()
        {
            AddChildren(
                OwnerName = new LabelDisplayViewModel(),
                LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
        }

        /// <summary>
        /// These names are string literals rather than nameof, so renaming a property will not
        /// update them.
        /// </summary>
        [AssignableCompensatedAudioInputChannelControl("OwnerName", PRIRORA.DanteStageBox.CompensatedAudioInputChannelParameterId.OwnerName)]
        public LabelDisplayViewModel OwnerName { get; private set; }

        [AssignableCompensatedAudioInputChannelControl("LocalOwnership", PRIRORA.DanteStageBox.CompensatedAudioInputChannelParameterId.LocalOwnership)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

        [AssignableControl(nameof(LocalOwnershipSwitch), CompensatedAudioInputChannelParameterId.LocalOwnership, ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }
    }
}

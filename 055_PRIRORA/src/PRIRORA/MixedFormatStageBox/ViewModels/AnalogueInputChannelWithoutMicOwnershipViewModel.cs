using System.Diagnostics;
using MixedFormatStageBox;
using MixedFormatStageBox.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;
namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    /// <summary>
    ///     Represents the ownership assigner engine while input channel without mic.
    /// </summary>
    public sealed class AnalogueInputChannelWithoutMicOwnershipViewModel : ContainerViewModel, IOwnership
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="AnalogueInputChannelWithoutMicOwnershipViewModel" /> class.
        /// </summary>
        public AnalogueInputChannelWithoutMicOwnershipViewModel()
        {
            // These three controls make up the ownership state of an input without mic. The switch
            // shares the LocalOwnership parameter rather than having its own.
            AddChildren(OwnerName = new LabelDisplayViewModel(),
                        LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                        LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
        }

        /// <summary>
        ///     Gets or sets the owner name <see cref="LabelDisplayViewModel" />.
        /// </summary>
        [AssignableAnalogueInputControl("OwnerName", AnalogueInputParameterId.OwnerName)]
        public LabelDisplayViewModel OwnerName { get; private set; }

        /// <summary>
        ///     Gets or sets the <see cref="EnumAssignerControlViewModel{T}" /> representing the local ownership.
        /// </summary>
        [AssignableAnalogueInputControl("LocalOwnership", AnalogueInputParameterId.LocalOwnershipState)]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

        /// <summary>
        ///     Gets or sets the <see cref="LedSwitchAssignerControlViewModel" /> representing the take ownership local switch.
        /// </summary>
        [AssignableControl("LocalOwnershipSwitch",
            actionDelegate: AnalogueInputParameterId.LocalOwnershipState, suffix: ".Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }           
    }
}

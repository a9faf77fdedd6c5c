/*
 * Pairs a select switch with a gain value control in one container and exposes them through
 * ISelectableRealValue, with the value bound to the line-gain Gain parameter.
 */
using MixedFormatStageBox;
using MixedFormatStageBox.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    public class AnalogueInputChannelWithLineGainLineGainViewModel : ContainerViewModel,ISelectableRealValue
    {
        public AnalogueInputChannelWithLineGainLineGainViewModel()
        {
            // Assigning within the call makes each property and its registered child the same
            // instance.
            AddChildren(
                SelectViewModel = new LedSwitchAssignerControlViewModel(),
                RealValueViewModel = new RealAssignerControlViewModel());
        }
        [AssignableControl("Select", (string)null)]
        public LedSwitchAssignerControlViewModel SelectViewModel { get; private set; }
        /// <summary>
        /// Always null, because this container has no second value control.
        /// </summary>
        public RealAssignerControlViewModel SecondaryRealValueViewModel { get { return null; } }
        [AssignableAnalogueInputWithLineGainControl("Value", AnalogueInputWithLineGainParameterId.Gain)]
        public RealAssignerControlViewModel RealValueViewModel { get; private set; }
    }
}

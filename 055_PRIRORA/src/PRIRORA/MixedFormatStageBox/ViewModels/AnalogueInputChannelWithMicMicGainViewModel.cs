/*
 * Represents a mic input's gain as a selectable real value: an LED select switch plus a
 * real-valued control bound to the mic Gain parameter. Both are created in the constructor and
 * registered as children.
 */
using System.ComponentModel;
using MixedFormatStageBox.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    public class AnalogueInputChannelWithMicMicGainViewModel : ContainerViewModel, ISelectableRealValue,
                                                               INotifyPropertyChanged
    {
        [AssignableControl("Select", (string)null)]
        public LedSwitchAssignerControlViewModel SelectViewModel { get; private set; }
		
		/// <summary>
		/// Returns null on every read, so callers of ISelectableRealValue receive no secondary
		/// value for mic gain.
		/// </summary>
		public RealAssignerControlViewModel SecondaryRealValueViewModel => null;

		[AssignableAnalogueInputWithMicControl("Value", AnalogueInputWithMicParameterId.Gain)]
        public RealAssignerControlViewModel RealValueViewModel { get; private set; }

        public AnalogueInputChannelWithMicMicGainViewModel()
        {
            AddChildren(SelectViewModel = new LedSwitchAssignerControlViewModel(),
                RealValueViewModel = new RealAssignerControlViewModel());
        }
    }
}

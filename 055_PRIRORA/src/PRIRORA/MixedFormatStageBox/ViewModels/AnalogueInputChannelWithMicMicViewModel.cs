/*
 * Groups a mic input's gain, gain label and phantom-power switch under the "Mic." scope prefix.
 * All three are created once in the constructor and registered as children. GainLabel binds to the
 * same mic Gain parameter as the gain's real value, so the label and the value track one device
 * parameter.
 */
using MixedFormatStageBox.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	[ScopeNamePrefix("Mic.")]
	public class AnalogueInputChannelWithMicMicViewModel : ContainerViewModel, IChannelGainVm, IHasPhantomPower
	{
		[AssignableComponent(nameof(Gain))]
		public ISelectableRealValue Gain { get; private set; }

		[AssignableAnalogueInputWithMicControl(nameof(GainLabel), AnalogueInputWithMicParameterId.Gain)]
		public ValueDisplayStringViewModel GainLabel { get; private set; }

		[AssignableAnalogueInputWithMicControl(nameof(PhantomPower), AnalogueInputWithMicParameterId.Phantom)]
		public LedSwitchAssignerControlViewModel PhantomPower { get; private set; }

		public AnalogueInputChannelWithMicMicViewModel()
		{
			// Only the concrete gain type is registered, through the cast. Gain itself stays typed
			// as the interface.
			AddChildren(PhantomPower = new LedSwitchAssignerControlViewModel(),
				GainLabel = new ValueDisplayStringViewModel(),
				(Gain = new AnalogueInputChannelWithMicMicGainViewModel()) as AnalogueInputChannelWithMicMicGainViewModel);
		}
	}
}

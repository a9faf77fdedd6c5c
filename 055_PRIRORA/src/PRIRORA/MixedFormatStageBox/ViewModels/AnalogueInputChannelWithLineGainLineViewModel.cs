/*
 * Groups a line input's gain value and its display label under the "Line." scope prefix. Both are
 * created once in the constructor and registered as children. Gain is exposed only through
 * ISelectableRealValue, so consumers such as the parent channel reach the concrete gain model
 * through that interface.
 */
using MixedFormatStageBox.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	[ScopeNamePrefix("Line.")]
	public class AnalogueInputChannelWithLineGainLineViewModel : ContainerViewModel, IChannelGainVm
	{
		public AnalogueInputChannelWithLineGainLineViewModel()
		{
			AddChildren(GainLabel = new ValueDisplayStringViewModel(),
				(Gain = new AnalogueInputChannelWithLineGainLineGainViewModel()) as AnalogueInputChannelWithLineGainLineGainViewModel);
		}

		[AssignableAnalogueInputWithLineGainControl(nameof(GainLabel), AnalogueInputWithLineGainParameterId.Gain)]
		public ValueDisplayStringViewModel GainLabel { get; private set; }
		
		[AssignableComponent(nameof(Gain))]
		public ISelectableRealValue Gain { get; private set; }
	}
}

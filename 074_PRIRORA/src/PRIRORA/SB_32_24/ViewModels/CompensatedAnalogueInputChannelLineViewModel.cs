/*
 * Groups the line-level gain controls of a compensated analogue input: a gain label and a gain
 * value. The gain value is built from the clip flags that the constructor receives.
 */
using SB_32_24.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    [ScopeNamePrefix("Line.")]
    public class CompensatedAnalogueInputChannelLineViewModel : ContainerViewModel, IChannelGainVm
		{
			private ValueDisplayStringViewModel _gainLabel;
			private ISelectableRealValue _gain;

			public CompensatedAnalogueInputChannelLineViewModel(IHasCompensationSignalClipFlags signalClipFlags)
		    {
		        // The assignment has the property's interface type, so the `as` cast turns it back
		        // into the concrete type for AddChildren. It cannot give null, because the
		        // instance was just created as that type.
		        AddChildren(
					GainLabel = new ValueDisplayStringViewModel(),
					(Gain = new CompensatedLineGainValueViewModel(signalClipFlags)) as CompensatedLineGainValueViewModel
				);
		    }

			[CompensatedAnalogueInputControl("GainLabel", CompensatedAnalogueInputParameterId.LineGainLabel)]
			public ValueDisplayStringViewModel GainLabel
			{
				get => _gainLabel;
				private set => _gainLabel = value;
			}

			/// <summary>
			/// Exposed as an interface so that callers see only ISelectableRealValue and not the
			/// concrete compensated gain type.
			/// </summary>
			[AssignableComponent("Gain")]
			public  ISelectableRealValue Gain
			{
				get => _gain;
				private set => _gain = value;
			}
		}
}

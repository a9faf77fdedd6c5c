/*
 * Groups the mic-level controls of a compensated analogue input: a phantom-power LED switch, a
 * gain label and a gain value. The constructor passes the clip flags it receives to the gain
 * value, then registers the three controls as children in that order.
 */
using SB_32_24.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels;
using PRIRORA.TempestDante.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    [ScopeNamePrefix("Mic.")]
	public class CompensatedAnalogueInputChannelMicViewModel : ContainerViewModel, IChannelGainVm, IHasPhantomPower
	{
		private ISelectableRealValue _gain;
		private ValueDisplayStringViewModel _gainLabel;
		private LedSwitchAssignerControlViewModel _phantomPower;

		public CompensatedAnalogueInputChannelMicViewModel(IHasCompensationSignalClipFlags signalClipFlags)
		{
			// PhantomPower and GainLabel are assigned inside the call, and Gain is cast from its
			// interface type back to its concrete type. The cast cannot yield null, because the
			// object was just built as that type.
			AddChildren(
				PhantomPower = new LedSwitchAssignerControlViewModel(),
				GainLabel = new ValueDisplayStringViewModel(),
				(Gain = new CompensatedMicGainValueViewModel(signalClipFlags)) as CompensatedMicGainValueViewModel
			);
		}

		[AssignableComponent("Gain")]
		public ISelectableRealValue Gain
		{
			get => _gain;
			private set => _gain = value;
		}

		[CompensatedAnalogueInputControl("GainLabel", CompensatedAnalogueInputParameterId.MicGainLabel)]
		public ValueDisplayStringViewModel GainLabel
		{
			get => _gainLabel;
			private set => _gainLabel = value;
		}

		/// <summary>
		/// The only member that the line view model lacks, and the reason this class also
		/// implements IHasPhantomPower.
		/// </summary>
		[CompensatedAnalogueInputControl("PhantomPower", CompensatedAnalogueInputParameterId.PhantomPower)]
		public LedSwitchAssignerControlViewModel PhantomPower
		{
			get => _phantomPower;
			private set => _phantomPower = value;
		}
	}
}
